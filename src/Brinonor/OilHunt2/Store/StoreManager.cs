/*
 * Connects the app to Unity IAP: Init loads StoreConfig, starts UnityPurchasing and waits for an
 * initialize callback or a timeout, and Setup reads a saved purchase flag. InitiatePurchase allows
 * one purchase at a time, tracked by isPurchasing and currentPurchase, and both the success and
 * failure callbacks clear these. A processed purchase turns ads off, saves the purchase flag,
 * credits continue tokens for consumables, reports analytics and raises OnPurchaseSuccess; a
 * failure raises OnPurchaseError and logs an analytics error.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UniRx;
using GameAnalyticsSDK;
using UnityToolbag.TextSource;
using Brinonor.OilHunt2.Ads;

namespace Brinonor.OilHunt2.Store
{
    public class StoreManager : ISubSystem, IStoreListener
    {
        /// <summary>
        /// Save key read in Setup and written after each processed purchase, both times with the
        /// persistent flag set.
        /// </summary>
        private const string HAS_PURCHASED_FLAG = "HasPurchased";

        public bool HasPurchased { get; protected set; }

        /// <summary>
        /// Blocks a second purchase before the first resolves; ProcessPurchase and OnPurchaseFailed
        /// both clear it.
        /// </summary>
        private bool isPurchasing = false;
        private string currentPurchase;

        public bool IsInitialized { get; protected set; }
        public StoreConfig Config { get; protected set; }

        public event System.Action<string> OnPurchaseSuccess;
        public event System.Action<string, string> OnPurchaseError;

        /// <summary>
        /// Set by either initialize callback, or directly when there is nothing to wait for, so the
        /// wait loop in Init can end.
        /// </summary>
        private bool initializeRecieved = false;

        private IStoreController controller;
        private IExtensionProvider extensions;


        public StoreManager()
        {
        }

        public IObservable<Unit> Initialize()
        {
            return Observable.FromCoroutine(Init);
        }

        private IEnumerator Init(UniRx.CancellationToken cancel)
        {
            HasPurchased = false;
            IsInitialized = false;
            initializeRecieved = false;

            // With systems disabled the store stays uninitialized, so InitiatePurchase shows the
            // unavailable message and BuyProduct returns false.
            if (AppManager.Instance.DisableSystems)
            {
                initializeRecieved = true;
                yield break;
            }

            // Load the store config and call Initialize
            Config = StoreConfig.Instance;
            // Used only if no config loads, and then the loop below ends at once because
            // initializeRecieved is already true.
            float timeout = 20f;
            if (Config != null)
            {
                UnityPurchasing.Initialize(this, StoreConfig.Instance.ToConfigurationBuilder());
                timeout = Config.timeout;
            }
            else
            {
                Debug.LogError("Could not load store config");
                initializeRecieved = true;
            }

            // Counts scaled time; with a timeout of 20 the wait ends after about 20 seconds of
            // game time without marking the store initialized, and a later callback can still do
            // so.
            while (!initializeRecieved)
            {
                yield return null;
                timeout -= Time.deltaTime;
                if (timeout <= 0)
                    yield break;
            }
        }

        public void Setup(AppManager app)
        {
            HasPurchased = app.SaveManager.GetValue<bool>(HAS_PURCHASED_FLAG, false, true);
        }

        #region API
        /// <summary>
        /// Starts a purchase process, keep in mind that many ecommerce platforms does NOT allow you to purchase mulitple packages concurrently.
        /// I.e. they need to be done one after the other and you can't have multiple purchases processing concurrent.
        /// </summary>
        /// <param name="product">Product to purchase</param>
        /// <returns>true if purchase was initiated, false if we couldn't purchase due to platform not being ready.</returns>
        public bool BuyProduct(Product product)
        {
            // Goes straight to the controller, without the isPurchasing check and unavailable
            // message that InitiatePurchase applies.
            if (controller == null)
                return false;

            controller.InitiatePurchase(product);
            return true;
        }



        /// <summary>
        /// Not necessary for this app, need if we have non-consumables to recover at startup if they cleared up their data etc.
        /// </summary>
        /// <returns></returns>
        public bool RestorePurchase()
        {
            if (controller == null || extensions == null)
                return false;

            return false;
        }
        #endregion

        #region Store Interface

        public IStoreController Controller { get { return controller; } }

        public Product[] Products
        {
            get
            {
                // Gives an empty array rather than null before initialization succeeds, so callers
                // can loop over it without a check.
                if (controller == null)
                    return new Product[0];
                else
                    return controller.products.all;
            }
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // Store Management has loaded up all the required handling structures
            IsInitialized = true;
            initializeRecieved = true;
            this.controller = controller;
            this.extensions = extensions;
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            IsInitialized = false;
            initializeRecieved = true;
            Debug.LogErrorFormat("Store initialize error: {0}", error.ToString());
        }

        public void InitiatePurchase(Product product)
        {
            if (!IsInitialized)
            {
                string message = "Store unavailable";
                if( Config != null )
                {
                    // The modal text comes from TextSource under the config key, with the default
                    // message as fallback.
                    message = TextSource.Instance.GetText(Config.textStoreUnavailable, message);
                }
                AppManager.Instance.Modal.ShowModal(message, null, true);
                return;
            }

            if (isPurchasing)
            {
                Debug.LogWarningFormat("Trying to initiate a purchase for {0} while a purchase of {1} has not yet resolved", product.definition.id, currentPurchase);
                return;
            }

            isPurchasing = true;
            currentPurchase = product.definition.storeSpecificId;
            controller.InitiatePurchase(product);
        }

        /// <summary>
        /// Unity IAP calls this for each completed purchase; returning Complete marks the purchase
        /// as fully handled.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            Debug.LogFormat("Processed purchase: {0}", e.purchasedProduct.definition.id);
            ClearPurchase();
            var app = AppManager.Instance;
            // Every processed purchase, consumable or not, switches ads to the NoAds tier.
            app.Ads.AdTierSet(AdTier.NoAds);

            HasPurchased = true;
            app.SaveManager.SetValue<bool>(HAS_PURCHASED_FLAG, HasPurchased, true);

            StoreConfig store = StoreConfig.Instance;

            // Only consumables with a matching StoreConfig item add tokens and send a business
            // event; e.g. an item with consumableCount 5 adds 5 continue tokens.
            if (e.purchasedProduct.definition.type == ProductType.Consumable
                && store != null)
            {
                var item = store.GetStoreItem(e.purchasedProduct.definition.id);
                if (item != null)
                {
                    app.PlayerData.continueTokenCount.Value += item.consumableCount;
                    
                    string flow = "Store";
                    // The flow is GameEnd when the purchase happens while the scene named Game is
                    // active, otherwise Store.
                    if (SceneManager.GetActiveScene().name.Equals("Game"))
                        flow = "GameEnd";
                    string receipt = e.purchasedProduct.hasReceipt ? e.purchasedProduct.receipt : string.Empty;
                    string currencyId = Application.platform == RuntimePlatform.Android ? item.idGoogle : item.idApple; // Using IAP api id instead of store price return string (return: "€3,99")

                    app.AnalyticsBusiness(e.purchasedProduct.metadata.isoCurrencyCode, item.consumableCount, item.id, currencyId, flow, receipt, e.purchasedProduct.transactionID);
                }
            }
            
            // Saves after the token credit, so the new count is stored.
            app.DataSave();

            if (OnPurchaseSuccess != null)
                OnPurchaseSuccess(e.purchasedProduct.definition.id);

            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
        {
            Debug.LogFormat("Failed purchase: {0}, reason: {1}", i.definition.id, p);
            if (OnPurchaseError != null)
            {
                OnPurchaseError(i.definition.id, p.ToString());
            }

            ClearPurchase();
            PurchaseFailAnalytics(i.definition.storeSpecificId, p.ToString());
        }

        private void ClearPurchase()
        {
            isPurchasing = false;
            currentPurchase = string.Empty;
        }

        private void PurchaseFailAnalytics(string storeId, string reason)
        {
            var message = string.Format("PurchaseFail|{0}|{1}", storeId, reason);
            AppManager.Instance.AnalyticsError(GAErrorSeverity.Info, message);
        }
        #endregion
    }
}
