/*
 * Holds ad tuning values in a ScriptableObject asset and hands out one shared copy through a
 * static accessor that loads it on first use.
 */
using UnityEngine;
using UnityToolbag;

namespace Brinonor.OilHunt2.Ads
{
    public class AdSettings : ScriptableObject
    {
        private static AdSettings _instance;

        [SerializeField]
        public bool allowInterstitials;
        [Tooltip("Times player is allowed to skip continue ad screen before going back to interstitial ads")]
        public int skipContinueAdCount;
        [Tooltip("Oil collect range that triggers mid logic")]
        [SerializeField]
        [Header("Ad Logic")]
        [MinMaxRange(0,1)]
        public MinMaxF oilRangeMid;

        [Tooltip("Times interstitial is shown before a remove ad offer is made")]
        public int interstitialInterval = 3;
        [Tooltip("Time between showing interstitials")]
        [SerializeField]
        public float interstitialTimeout = 80f;
        [Tooltip("Maximum times the reward continue can be used in one game session")]
        public int maxContinueCount = 2;

        public static AdSettings Instance
        {
            get
            {
                // Loads the asset named AdSettings from a Resources folder on first read; if no
                // such asset exists the load gives null, so every later read tries the load again.
                if (_instance == null)
                {
                    _instance = Resources.Load<AdSettings>("AdSettings");
                }
                return _instance;
            }
        }

		/// <summary>
		/// Read-only view of the serialized field, so callers cannot change the asset's value
		/// through this property.
		/// </summary>
		public bool AllowInterstitials { get { return allowInterstitials; } }

		public float InterstitialTimeout { get { return interstitialTimeout; } }
	}
}
