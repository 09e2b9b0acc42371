/*
 * Holds the in-app purchase settings as a ScriptableObject loaded from Resources: text ids for
 * store messages, a timeout value and a catalogue of products. The store UI looks entries up in
 * the catalogue by id. The catalogue is also turned into a Unity IAP ConfigurationBuilder, with
 * each entry's Google Play and Apple ids registered as store-specific ids.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityToolbag;
using TextSource = UnityToolbag.TextSource;

namespace Brinonor.OilHunt2.Store
{
  public class StoreConfig : ScriptableObject
  {
    private static StoreConfig _instance;

    [TextSource.TextSourceId]
    public string textPreloadTitle;

    [TextSource.TextSourceId]
    public string textPreloadMessage;

    [TextSource.TextSourceId]
    public string textOfflineTitle;

    [TextSource.TextSourceId]
    public string textOfflineMsg;

    [TextSource.TextSourceId]
    public string textOfflineConfirm;

    [TextSource.TextSourceId]
    public string textStoreUnavailable;

    public float timeout;

    [Reorderable]
    public StoreItem[] catalogue;

    public static StoreConfig Instance
    {
      get
      {
        // Loads the asset named StoreConfig from a Resources folder on first use and caches it. If
        // no such asset is found, the result stays null and the load is tried again on the next
        // access.
        if (StoreConfig._instance == null)
          StoreConfig._instance = Resources.Load<StoreConfig>("StoreConfig");
        return StoreConfig._instance;
      }
    }

    /// <summary>
    /// Searches the catalogue in order and returns the first entry whose id equals the given id, or
    /// null when none matches.
    /// </summary>
    public StoreConfig.StoreItem GetStoreItem(string id)
    {
      foreach (StoreConfig.StoreItem storeItem in this.catalogue)
      {
        if (storeItem.id.Equals(id))
          return storeItem;
      }
      return null;
    }

    public ConfigurationBuilder ToConfigurationBuilder()
    {
      ConfigurationBuilder configurationBuilder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
      foreach (StoreConfig.StoreItem storeItem in this.catalogue)
      {
        // Entries with an empty id are skipped. An entry that has neither a Google nor an Apple id
        // is still added, under its generic id only.
        if (!string.IsNullOrEmpty(storeItem.id))
        {
          IDs storeIDs = new IDs();
          if (!string.IsNullOrEmpty(storeItem.idGoogle))
            storeIDs.Add(storeItem.idGoogle, "GooglePlay");
          if (!string.IsNullOrEmpty(storeItem.idApple))
            storeIDs.Add(storeItem.idApple, "AppleAppStore");
          configurationBuilder.AddProduct(storeItem.id, storeItem.productType, storeIDs);
        }
      }
      return configurationBuilder;
    }

    [System.Serializable]
    public class StoreItem
    {
      public string id;
      public ProductType productType;
      public int consumableCount;
      public string idGoogle;
      public string idApple;
    }
  }
}
