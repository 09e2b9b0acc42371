/*
 * Stores the ad configuration as an asset: the timeouts, the per-platform app keys and the house
 * ad ids. Instance loads it once and caches it.
 */
using UnityEngine;

namespace Brinonor.OilHunt2.Ads.AdInCube
{
	/// <summary>
	/// Asset loaded from Resources. Timeouts are in seconds, since callers reduce them by
	/// Time.unscaledDeltaTime.
	/// </summary>
	public class AdInCubeSettings: ScriptableObject
	{
		/// <summary>
		/// fallbackTimeout bounds each preload and readiness wait. rewardTimeout bounds the extra
		/// wait for the reward after a rewarded ad closes.
		/// </summary>
		public float				fallbackTimeout = 10.0f;
		public float				rewardTimeout = 1.0f;

		public string				AppKeyAndroid;
		public string				AppKeyIOS;
		public ExtraAdIds			extraIds;

		private static AdInCubeSettings	_instance;

		[System.Serializable]
		public struct ExtraAdIds
		{
			public string			houseAdAndroid;
			public string			houseAdIOS;
		}

		// Singleton
		public static AdInCubeSettings	Instance
		{
			get
			{
				// If no asset is found, _instance stays null and every later access tries to load
				// it again.
				if( _instance == null )
				{
					_instance = Resources.Load<AdInCubeSettings>( "AdInCubeSettings" );
				}

				return _instance;
			}
		}

		public string	HouseAdId
		{
			get
			{
				// Every platform other than iPhone, the editor included, gets the Android id.
				return Application.platform == RuntimePlatform.IPhonePlayer ? extraIds.houseAdIOS : extraIds.houseAdAndroid;
			}
		}
	}
}
