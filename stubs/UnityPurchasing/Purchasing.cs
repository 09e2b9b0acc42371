// Stand-in for Unity IAP (UnityEngine.Purchasing), not the real SDK: a store that answers a frame later and pays only when a test says so.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
	public interface IPurchasingModule
	{
	}
}

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable,
		NonConsumable,
		Subscription
	}

	public enum PurchaseProcessingResult
	{
		Complete
	}

	public enum PurchaseFailureReason
	{
		UserCancelled = 4
	}

	public enum InitializationFailureReason
	{
		NoProductsAvailable = 1
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IExtensionProvider
	{
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance()
		{
			return new StandardPurchasingModule();
		}
	}

	public class IDs
	{
		internal readonly Dictionary<string, string> byStore = new Dictionary<string, string>();

		public void Add(string id, params string[] stores)
		{
			foreach (string store in stores)
				byStore[store] = id;
		}
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		/// <summary>
		/// The module is ignored here, and products always take their GooglePlay ids (StoreName).
		/// In Unity IAP, the modules passed here decide which store, and so which store-specific
		/// ids, are used.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule first)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			string storeId;
			if (storeIDs == null || !storeIDs.byStore.TryGetValue(StandInStore.StoreName, out storeId))
				storeId = id;
			products.Add(new ProductDefinition(id, storeId, type));
			return this;
		}
	}

	public class ProductDefinition
	{
		internal ProductDefinition(string id, string storeSpecificId, ProductType type)
		{
			this.id = id;
			this.storeSpecificId = storeSpecificId;
			this.type = type;
		}

		public string id { get; }
		public string storeSpecificId { get; }
		public ProductType type { get; }
	}

	public class ProductMetadata
	{
		internal ProductMetadata(decimal price)
		{
			localizedPrice = price;
			// Always a "$" string, with isoCurrencyCode fixed at "USD", whatever the product. In
			// Unity IAP, both come from the store for the user's region.
			localizedPriceString = "$" + price.ToString("0.00", CultureInfo.InvariantCulture);
		}

		public string localizedPriceString { get; }
		public decimal localizedPrice { get; }
		public string isoCurrencyCode { get { return "USD"; } }
	}

	public class Product
	{
		internal Product(ProductDefinition definition, ProductMetadata metadata)
		{
			this.definition = definition;
			this.metadata = metadata;
		}

		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; }
		public bool hasReceipt { get { return receipt != null; } }
		public string receipt { get; internal set; }
		public string transactionID { get; internal set; }
	}

	public class ProductCollection
	{
		internal ProductCollection(Product[] all)
		{
			this.all = all;
		}

		public Product[] all { get; }
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product purchasedProduct)
		{
			this.purchasedProduct = purchasedProduct;
		}

		public Product purchasedProduct { get; }
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			List<Product> products = new List<Product>();
			foreach (ProductDefinition definition in builder.products)
				products.Add(new Product(definition, new ProductMetadata(StandInStore.PriceOf(definition.id))));
			EngineLoop.Later(1, () =>
			{
				if (products.Count == 0)
					listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				else
					listener.OnInitialized(new StandInStore.Controller(listener, products.ToArray()), new StandInStore.Extensions());
			});
		}
	}

	// Stand-in only: the knobs a test sets on the store.
	public static class StandInStore
	{
		internal const string StoreName = "GooglePlay";

		// The next purchase is paid (ProcessPurchase) instead of failing as cancelled; consumed by it.
		public static bool PayNextPurchase;

		// Price per product id (default 0.99), read when the store initializes.
		public static readonly Dictionary<string, decimal> Prices = new Dictionary<string, decimal>();

		private static int transactions;

		static StandInStore()
		{
			EngineLoop.OnReset += () =>
			{
				PayNextPurchase = false;
				Prices.Clear();
				transactions = 0;
			};
		}

		internal static decimal PriceOf(string id)
		{
			decimal price;
			return Prices.TryGetValue(id, out price) ? price : 0.99m;
		}

		internal class Extensions : IExtensionProvider
		{
		}

		internal class Controller : IStoreController
		{
			private readonly IStoreListener listener;

			internal Controller(IStoreListener listener, Product[] all)
			{
				this.listener = listener;
				products = new ProductCollection(all);
			}

			public ProductCollection products { get; }

			public void InitiatePurchase(Product product)
			{
				bool pay = PayNextPurchase;
				PayNextPurchase = false;
				EngineLoop.Later(1, () =>
				{
					if (!pay)
					{
						listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
						return;
					}
					transactions++;
					product.transactionID = "stand-in." + transactions;
					product.receipt = "{\"Store\":\"" + StoreName + "\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"\"}";
					listener.ProcessPurchase(new PurchaseEventArgs(product));
				});
			}
		}
	}
}
