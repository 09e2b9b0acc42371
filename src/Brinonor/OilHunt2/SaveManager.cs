/*
 * Forwards each save operation to one ISaveAdapter made in the constructor, so callers depend only
 * on this class; IsReady reports the adapter's readiness after Initialize.
 */
using UnityEngine;
using UniRx;
using Brinonor.OilHunt2.Save;

namespace Brinonor.OilHunt2
{
    public class SaveManager
    {
        private readonly ISaveAdapter save;

        public SaveManager()
        {
            // Can switch the save system to any other implentation here.
            save = new EasySaveAdapter();
        }

        public IObservable<Unit> Initialize()
        {
            return save.Initialize();
        }
        
        public bool IsReady { get { return save.IsReady; } }

        public PlayerValues LoadData()
        {
            return save.Values;
        }

        public void SaveData(PlayerValues data)
        {
            // Replaces the adapter's whole value set; whether it is written to storage at this
            // point is up to the adapter.
            save.Values = data;
        }

        public void SetValue<T>(string key, T dataValue, bool persistent = false)
        {
            // The persistent flag passes through unchanged; StoreManager sets it to true for its
            // purchase flag.
            save.SetValue(key, dataValue, persistent);
        }

        public T GetValue<T>(string key, T defaultValue, bool persistent = false)
        {
            return save.GetValue<T>(key, defaultValue, persistent);
        }

        public void ResetData()
        {
            save.Reset();
        }
    }
}
