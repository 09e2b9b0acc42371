/*
 * One purchasable pack in the store panel. It receives a product and its catalogue entry, shows
 * the price and the consumable count, and starts a purchase for that product when clicked.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityToolbag.TextSource;

namespace Brinonor.OilHunt2.Store
{
  public class UIStoreItem : MonoBehaviour
  {
    [SerializeField]
    protected string productId;
    [SerializeField]
    protected TextMeshProUGUI labelPrice;
    [SerializeField]
    protected TextMeshProUGUI labelContentCount;
    [SerializeField]
    protected TextMeshProUGUI labelName;
    [SerializeField]
    protected Button buttonPurchase;
    protected Product product;

    public void SetProduct(Product productData, StoreConfig.StoreItem storeItem)
    {
      this.product = productData;
      ProductMetadata metadata = this.product.metadata;
      string priceString = metadata.localizedPriceString;
      // If the label's font lacks a glyph used in the store's localized price string, the price is
      // rebuilt from the numeric price and ISO currency code through TextSource.
      if (!this.labelPrice.font.HasCharacters(priceString))
        priceString = TextSource.Instance.GetCultureFormattedPrice(metadata.localizedPrice, metadata.isoCurrencyCode);
      this.labelPrice.text = priceString;
      this.labelContentCount.text = storeItem.consumableCount.ToString();
    }

    public void HandlePurchase()
    {
      // Clicks that arrive before SetProduct has run are ignored.
      if (this.product == null)
        return;
      AppManager.Instance.Store.InitiatePurchase(this.product);
    }
  }
}
