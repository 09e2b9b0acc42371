/*
 * Store panel that fills three fixed pack slots from the store manager's products once the store
 * is initialized. While the panel has focus, it hides a configured set of objects and shows the
 * token counter. A close callback can be passed when opening; it runs once when the panel is
 * hidden and is then dropped.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Brinonor.OilHunt2.Store
{
  public class UIStoreInterface : UIPanel
  {
    [SerializeField]
    protected UIStoreItem itemSmall;

    [SerializeField]
    protected UIStoreItem itemMedium;

    [SerializeField]
    protected UIStoreItem itemLarge;

    [SerializeField]
    protected GameObject[] hideObjects;

    private Action closeCalback;

    public override void Focus(bool isFocused)
    {
      foreach (GameObject hideObject in this.hideObjects)
      {
        if (hideObject != null)
          hideObject.SetActive(!isFocused);
      }
      if (UITokenCounter.Instance == null)
        return;
      UITokenCounter.Instance.Show(isFocused);
    }

    protected override void Setup()
    {
      // When the store is not initialized, the slots are left unfilled.
      StoreManager store = AppManager.Instance.Store;
      if (!store.IsInitialized)
        return;
      this.SetupStoreEntries(store);
    }

    public void ShowPanel(bool show, Action onClose)
    {
      this.closeCalback = onClose;
      this.ShowPanel(show);
    }

    /// <summary>
    /// The callback is cleared after it runs, so a later hide with no new callback invokes nothing.
    /// </summary>
    public override void ShowPanel(bool show)
    {
      base.ShowPanel(show);
      if (!show)
      {
        if (this.closeCalback != null)
          this.closeCalback();
        this.closeCalback = null;
      }
    }

    private void SetupStoreEntries(StoreManager store)
    {
      StoreConfig instance = StoreConfig.Instance;
      foreach (Product product in store.Products)
      {
        StoreConfig.StoreItem storeItem = instance.GetStoreItem(product.definition.id);
        // Only consumable products get a slot. PackLarge and PackMedium go to their own slots and
        // any other consumable id goes to the small slot, so when several such ids exist the last
        // one listed wins.
        if (storeItem.productType == ProductType.Consumable)
        {
          UIStoreItem uiStoreItem = null;
          switch (storeItem.id)
          {
            case "PackLarge":
              uiStoreItem = this.itemLarge;
              break;
            case "PackMedium":
              uiStoreItem = this.itemMedium;
              break;
            default:
              uiStoreItem = this.itemSmall;
              break;
          }
          uiStoreItem.SetProduct(product, storeItem);
        }
      }
    }
  }
}
