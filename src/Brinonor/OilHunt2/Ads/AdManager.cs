/*
 * Decides when ads may be shown and tracks the ad state that persists between sessions, on top of
 * an IAdProvider picked at construction. The dummy provider is used when AppManager disables
 * systems; otherwise the AdinCube provider is used. Initialize must finish before Setup, which
 * reads AdSettings and the saved tier and counters. CanShowUserAds and ShowAd both read those
 * settings, so they need Setup to have run. ShowAd changes counters and tier, mutes audio while
 * the ad runs, and restores the volume and logs analytics when the result arrives.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using Brinonor.OilHunt2.Store;
using Brinonor.OilHunt2.Ads.Providers.AdinCubeProvider;
using GameAnalyticsSDK;

namespace Brinonor.OilHunt2.Ads
{
	public class AdManager : ISubSystem
	{

		/// <summary>
		/// Save keys for the tier and the two counters. AppManager.StartApp reads the tier with the
		/// literal "AdTier", so that key must stay the same in both places.
		/// </summary>
		private const string KEY_TIER = "AdTier";
		private const string KEY_SKIP_COUNT = "SkipCounter";
		private const string KEY_INTERSTITIAL_COUNT = "InterstitialCounter";

		public static AdManager Instance { get; protected set; }

		public AdTier PlayerTier { get { return playerTier; } }
		public float LastAdShowTime { get; protected set; }

		public AdSettings Settings { get { return settings; } }

		private readonly IAdProvider adProvider;

		private AdSettings settings;

		private int skipCounter;
		private int interstitialCounter;

		private AdTier playerTier;


		/// <summary>
		/// The constructor reads AppManager.Instance.DisableSystems, so an AppManager instance must
		/// already exist.
		/// </summary>
		public AdManager()
		{
			Instance = this;

			Debug.Log("Ad manager init");

			if (AppManager.Instance.DisableSystems)
			{
				Debug.Log("Init dummy ads");
				adProvider = new DummyAds();
			}
			else
			{
				Debug.Log("Init AdinCube ads");
				adProvider = new Brinonor.OilHunt2.Ads.Providers.AdinCubeProvider.AdinCubeProvider();
			}
		}

		public UniRx.IObservable<UniRx.Unit> Initialize()
		{
			return adProvider.Initialize();
		}

		public void Setup(AppManager app)
		{
			settings = AdSettings.Instance;

			// Moving the last show time back by one timeout lets the first interstitial pass the
			// time check at once. For example, with a timeout of 60 at time 5, LastAdShowTime
			// becomes -55, so timeSinceLast is 60, which is at least 60.
			LastAdShowTime = Time.time - settings.InterstitialTimeout;

			// overrides skip count
			if (app.Store.HasPurchased)
			{
				AdTierSet(AdTier.NoAds);
			}
			else
			{
				AdDataLoad();
			}
		}

		public ProviderStatus Status { get { return adProvider.Status; } }
		public bool ShowRemoveOffer { get; protected set; }

		public bool IsReady { get { return adProvider.Status == ProviderStatus.Ready; } }

		/// <summary>
		/// Checks run in this order: the provider is ready, interstitials are allowed, the ad is
		/// Ready or Preloading, then the tier. The NoAds tier allows only Continue. Otherwise boot
		/// and continue ads always pass, and interstitials also need the timeout to have passed
		/// since the last counted show.
		/// </summary>
		public bool CanShowUserAds(AdType adType)
		{
			if (adProvider.Status != ProviderStatus.Ready)
			{
				return false;
			}

			if (adType == AdType.Interstitial && !settings.AllowInterstitials)
			{
				return false;
			}

			AdStatus adSts = adProvider.AdStatus(adType);
			bool validAdStatus = (adSts == Brinonor.OilHunt2.Ads.AdStatus.Ready || adSts == Brinonor.OilHunt2.Ads.AdStatus.Preloading);
			Debug.LogFormat("Can show user {2} ads? current ad status: {0}, valid: {1}", adSts, validAdStatus, adType);

			if (!validAdStatus)
			{
				return false;
			}

			if (playerTier == AdTier.NoAds)
			{
				// rewarded video / video
				return (adType == AdType.Continue);
			}

			if (adType == AdType.BootAd)
			{
				return true;
			}

			if (adType == AdType.Continue)
			{
				return true;
			}

			float timeSinceLast = Time.time - LastAdShowTime;
			bool timeCheck = (timeSinceLast >= settings.InterstitialTimeout);

			Debug.LogFormat("Time since interstitial {0}, can show: {1}", timeSinceLast, timeCheck);

			return timeCheck;
		}

		/// <summary>
		/// Starts a load and ignores its result. The subscription lasts only as long as the
		/// AppManager object.
		/// </summary>
		public void LoadAdSubscribe(AdType adType)
		{
			LoadAd(adType)
				.TakeUntilDestroy(AppManager.Instance)
				.Subscribe();
		}

		public UniRx.IObservable<AdStatus> LoadAd(AdType adType)
		{
			return adProvider.LoadAd(adType);
		}

		public AdStatus AdStatus(AdType adType)
		{
			return adProvider.AdStatus(adType);
		}

		public UniRx.IObservable<AdResult> ShowAd(AdType adType)
		{
			var appMgr = AppManager.Instance;

			switch (adType)
			{
				case AdType.Continue:
					{
						// Watching a continue ad resets the skip count and moves the tier back to
						// ShowContinueAds. AdTierSet ignores this when the tier is NoAds.
						skipCounter = 0;
						appMgr.SaveManager.SetValue<int>(KEY_SKIP_COUNT, skipCounter, true);

						// force show ads
						AdTierSet(AdTier.ShowContinueAds);
					}
					break;

				case AdType.Interstitial:
					{
						// With an interval of 3, the third interstitial resets the counter to 0
						// and turns on the remove offer, but only if the store is initialized.
						// Every other interstitial turns the offer off.
						interstitialCounter++;
						ShowRemoveOffer = false;

						if (interstitialCounter >= settings.interstitialInterval)
						{
							interstitialCounter = 0;
							ShowRemoveOffer = appMgr.Store.IsInitialized;
						}

						appMgr.SaveManager.SetValue<int>(KEY_INTERSTITIAL_COUNT, interstitialCounter, true);
					}
					break;
			}

			// make this a shared observable, so that observers can tap into it without triggering the clean-up code below
			var showResult = adProvider.ShowAd(adType).Share();

			// All audio is muted while the ad plays. The first result then sets the volume from
			// the player's sound setting rather than from its value before the ad.
			AudioListener.volume = 0.0f;

			showResult
				.TakeUntilDestroy(appMgr)
				.Subscribe(result =>
				{
					AudioListener.volume = (appMgr.PlayerData.sounds.Value ? 1 : 0);

					bool reset = (adType == AdType.Interstitial || adType == AdType.Continue);
					// Only interstitial and continue results that did not fail restart the
					// interstitial timeout. Boot ads never restart it.
					if (reset && result != AdResult.Failed)
					{
						LastAdShowTime = Time.time;
					}					

					if (adType != AdType.BootAd)
					{
						appMgr.AnalyticsEventData(
							"AdView",
							new Dictionary<string, object>
							{
								{ "AdType", adType.ToString() },
								{ "Result", result.ToString() },
							});
					}
				});


			return showResult;
		}

		/// <summary>
		/// Moves the last show time back the same way as Setup, so the next interstitial passes the
		/// time check at once.
		/// </summary>
		public void ResetLastAdShowTime()
		{
			LastAdShowTime = Time.time - settings.InterstitialTimeout;
		}		

		/// <summary>
		/// Once the tier is NoAds it never changes again. Each accepted change saves the tier,
		/// saves all player data and updates the analytics dimension.
		/// </summary>
		public void AdTierSet(AdTier tier)
		{
			if (playerTier == AdTier.NoAds)
			{
				return;
			}

			playerTier = tier;

			AppManager app = AppManager.Instance;
			app.SaveManager.SetValue<int>(KEY_TIER, (int)playerTier, true);
			app.DataSave();
			app.AnalyticsDimension(playerTier.ToString());

			Debug.LogFormat("Ad tier set to: {0}", tier);
		}

		private void AdDataLoad()
		{
			AppManager app = AppManager.Instance;

			// With no saved values, the tier defaults to ShowAds and both counters start at zero.
			playerTier = (AdTier)app.SaveManager.GetValue<int>(KEY_TIER, (int)AdTier.ShowAds, true);
			skipCounter = app.SaveManager.GetValue<int>(KEY_SKIP_COUNT, 0, true);
			interstitialCounter = app.SaveManager.GetValue<int>(KEY_INTERSTITIAL_COUNT, 0, true);
		}

		/// <summary>
		/// Skips count only in the ShowContinueAds tier. With skipContinueAdCount at 2, the second
		/// skip drops the tier to ShowAds, and later calls return early until a continue ad is
		/// shown again.
		/// </summary>
		public void AdTierSkipContinue()
		{
			if (playerTier != AdTier.ShowContinueAds)
			{
				return;
			}

			// increment skip counter
			skipCounter++;
			AppManager app = AppManager.Instance;
			app.SaveManager.SetValue<int>(KEY_SKIP_COUNT, skipCounter, true);

			if (skipCounter >= settings.skipContinueAdCount)
			{
				// stop showing ads
				AdTierSet(AdTier.ShowAds);
			}
		}
	}
}
