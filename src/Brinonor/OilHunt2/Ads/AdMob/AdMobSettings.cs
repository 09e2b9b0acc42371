/*
 * Holds the per-platform ad unit ids and timeout values, loaded on first access from a Resources
 * asset and cached statically.
 */
using UnityEngine;

namespace Brinonor.OilHunt2.Ads.AdMob
{
	public class AdMobSettings : ScriptableObject
	{
		[System.Serializable]
		public struct AdIds
		{
			public string bootAd;
			public string interstitialAd;
			public string rewardedAd;
			public string appId;
		}
		
		private static AdMobSettings _instance;
		
		public static AdMobSettings Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = Resources.Load<AdMobSettings>("AdMobSettings");
				}
				return _instance;
			}
		}

		public AdIds AdId
		{
			get
			{
				// Only the iPhone player gets AdIdIOS; every other platform, the editor included,
				// gets AdIdAndroid.
				return Application.platform == RuntimePlatform.IPhonePlayer ? AdIdIOS : AdIdAndroid;
			}
		}

		public AdIds AdIdAndroid;
		public AdIds AdIdIOS;
	
		/// <summary>
		/// Seconds of unscaled time that ad load and show waits allow before failing.
		/// </summary>
		public float fallbackTimeout = 10f;
		/// <summary>
		/// Seconds a closed rewarded ad waits for the reward event to arrive.
		/// </summary>
		public float rewardTimeout = 1f;
	}
}
