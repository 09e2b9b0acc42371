/*
 * Purchase button for a single product that sets itself up in Start. It reads the product at a
 * fixed index of the store's product list, shows its price with the same font fallback as the pack
 * items, and starts the purchase when clicked.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityToolbag.TextSource;

namespace Brinonor.OilHunt2.Store
{
  public class UIStoreNoAdsItem : MonoBehaviour
  {
    [SerializeField]
    protected string productId;
    [SerializeField]
    protected TextMeshProUGUI labelPrice;
    [SerializeField]
    protected Button buttonPurchase;
    protected Product product;

    private void Start()
    {
      this.SetProduct();
    }

    public void SetProduct()
    {
      // The button is re-enabled first and disabled only while the store is not initialized. With
      // no AppManager it stays enabled but holds no product, so HandlePurchase does nothing.
      this.buttonPurchase.interactable = true;
      AppManager instance = AppManager.Instance;
      if (instance == null)
        return;
      StoreManager store = instance.Store;
      if (!store.IsInitialized)
      {
        this.buttonPurchase.interactable = false;
      }
      else
      {
        this.product = store.Products[3];
        ProductMetadata metadata = this.product.metadata;
        string priceString = metadata.localizedPriceString;
        if (!this.labelPrice.font.HasCharacters(priceString))
          priceString = TextSource.Instance.GetCultureFormattedPrice(metadata.localizedPrice, metadata.isoCurrencyCode);
        this.labelPrice.text = priceString;
      }
    }

    public void HandlePurchase()
    {
      if (this.product == null)
        return;
      AppManager.Instance.Store.InitiatePurchase(this.product);
    }
  }
}
