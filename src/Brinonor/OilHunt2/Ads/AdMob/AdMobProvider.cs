using System.Collections;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using UniRx;
using UnityEngine;

namespace Brinonor.OilHunt2.Ads.AdMob
{
	public class AdMobProvider : IAdProvider
	{
		private InterstitialAd adBoot;
		private InterstitialAd adInterstitial;
	
		private AdMobSettings settings;
		private AdMobSettings.AdIds adUnitIds;
		private bool didReward;
		
		/// <summary>
		/// Every AdType passed in must be seeded here, because the indexer reads throw on a missing
		/// key.
		/// </summary>
		private readonly Dictionary<AdType, AdStatus> adsStatus = new Dictionary<AdType, AdStatus>()
		{
			{AdType.BootAd,Ads.AdStatus.NotReady},
			{AdType.Interstitial,Ads.AdStatus.NotReady},
			{AdType.Continue,Ads.AdStatus.NotReady}
		};
		
		
		/// <summary>
		/// Initialize the ad provider returning an observable that will trigger
		/// when completed successfully or failed.
		/// The provider has a field that states its current status
		/// Use the observable to get a response if the call succeeds or not.
		/// </summary>
		public IObservable<Unit> Initialize()
		{
			return Observable.FromCoroutine(InitProvider);
		}

		private IEnumerator InitProvider()
		{
			Debug.Log("Init admob provider");

			settings = AdMobSettings.Instance;
			// The observable still completes normally on failure, so callers must read Status to
			// tell success from failure.
			if (settings == null)
			{
				Debug.Log("Could not load ad mob settings");
				Status = ProviderStatus.Failed;
				yield break;
			}

			Status = ProviderStatus.Initializing;
			
			adUnitIds = settings.AdId;
			Debug.LogFormat("Boot: {0}\nInterstitial: {1}\nRewarded: {2}",adUnitIds.bootAd,adUnitIds.interstitialAd,adUnitIds.rewardedAd);
			
			SetupAdEvents();

			Debug.Log("AdMob init complete");
			Status = ProviderStatus.Ready;
			
		}


		//Setup the event callbacks
		void SetupAdEvents()
		{
		
			//Setup the rewards ad events
			var rewardBasedVideoAd = RewardBasedVideoAd.Instance;
			// The rewarded ad is a single shared instance, so each call here adds another set of
			// handlers to it.
			rewardBasedVideoAd.OnAdLoaded += (sender, args) => HandleAdLoaded(AdType.Continue);
			rewardBasedVideoAd.OnAdFailedToLoad += (sender, args) => HandleAdFailedLoad(AdType.Continue,args.Message);
			rewardBasedVideoAd.OnAdOpening += (sender, args) => HandleAdOpened(AdType.Continue);
			// Either opening or started marks the rewarded ad as Showing.
			rewardBasedVideoAd.OnAdStarted += (sender, args) => HandleAdOpened(AdType.Continue);
			rewardBasedVideoAd.OnAdClosed += (sender, args) => HandleAdClosed(AdType.Continue);
			rewardBasedVideoAd.OnAdRewarded += (sender, reward) => didReward = true;
		}

		
		
		//Build the interstitial
		InterstitialAd SetupInterstitial(AdType type)
		{
			var isBoot = type == AdType.BootAd;
			var ad = isBoot?adBoot:adInterstitial;
			// The old instance may carry either handler set, so both are removed. Removing a
			// delegate that was never added does nothing. Once detached and destroyed, the replaced
			// ad can no longer change adsStatus.
			if(ad != null)
			{
				ad.OnAdLoaded -= HandleLoadedBoot;
				ad.OnAdFailedToLoad -= HandleLoadFailBoot;
				ad.OnAdOpening -= HandleOpenedBoot;
				ad.OnAdClosed -= HandleClosedBoot;
				
				ad.OnAdLoaded -= HandleLoadedInterst;
				ad.OnAdFailedToLoad -= HandleLoadFailInterst;
				ad.OnAdOpening -= HandleOpenedInterst;
				ad.OnAdClosed -= HandleClosedInterst;
				ad.Destroy();
			}
			
			var unitId = isBoot?adUnitIds.bootAd:adUnitIds.interstitialAd;
			Debug.LogFormat("Building interstitial ad for unit: {0}",unitId);
			ad = new InterstitialAd(unitId);

			if (isBoot)
			{
				ad.OnAdLoaded += HandleLoadedBoot;
				ad.OnAdFailedToLoad += HandleLoadFailBoot;
				ad.OnAdOpening += HandleOpenedBoot;
				ad.OnAdClosed += HandleClosedBoot;
				adBoot = ad;
			}
			else
			{
				ad.OnAdLoaded += HandleLoadedInterst;
				ad.OnAdFailedToLoad += HandleLoadFailInterst;
				ad.OnAdOpening += HandleOpenedInterst;
				ad.OnAdClosed += HandleClosedInterst;
				adInterstitial = ad;
			}

			return ad;
		}

		#region Callback Events

		void HandleLoadedBoot(object sender, System.EventArgs e)
		{
			HandleAdLoaded(AdType.BootAd);
		}

		void HandleLoadFailBoot(object sender, AdFailedToLoadEventArgs e)
		{
			HandleAdFailedLoad(AdType.BootAd,e.Message);

		}

		void HandleOpenedBoot(object sender, System.EventArgs e){

			HandleAdOpened(AdType.BootAd);
		}

		void HandleClosedBoot(object sender, System.EventArgs e){

			HandleAdClosed(AdType.BootAd);
		}

		void HandleLoadedInterst(object sender, System.EventArgs e)
		{
			HandleAdLoaded(AdType.Interstitial);
		}

		void HandleLoadFailInterst(object sender, AdFailedToLoadEventArgs e)
		{
			HandleAdFailedLoad(AdType.Interstitial,e.Message);

		}

		void HandleOpenedInterst(object sender, System.EventArgs e){

			HandleAdOpened(AdType.Interstitial);
		}

		void HandleClosedInterst(object sender, System.EventArgs e){

			HandleAdClosed(AdType.Interstitial);
		}

		#endregion

		#region Inner state changes

		//Update the ads internal state for loading complete
		void HandleAdLoaded(AdType adType)
		{
			var status = adsStatus[adType];
			// A late load event must not reset a Showing or Closed ad to Ready. ShowAdTask polls
			// once per frame for Closed, and a Ready written over Closed before that poll would
			// keep it waiting.
			if (status == Ads.AdStatus.Showing || status == Ads.AdStatus.Closed) return;//Sometimes reward ads load again after completing
			Debug.LogFormat("Ad {0} Loaded",adType);
			adsStatus[adType] = Ads.AdStatus.Ready;
		}

		//Update the loader for error
		void HandleAdFailedLoad(AdType adType,string failMessage)
		{
			Debug.LogFormat("Ad {0} Failed Load: {1}",adType,failMessage);
			adsStatus[adType] = Ads.AdStatus.Failed;
		}

		//Update the loader for opening a time
		void HandleAdOpened(AdType adType)
		{
			Debug.LogFormat("Ad {0} Ad Opened",adType);
			adsStatus[adType] = Ads.AdStatus.Showing;
		}

		//Update the internal state when the ad is closed
		void HandleAdClosed(AdType adType)
		{
			Debug.LogFormat("Ad {0} Closed",adType);
			adsStatus[adType] = Ads.AdStatus.Closed;
		}

		#endregion
		
		
		public ProviderStatus Status { get; private set; }

		// Returns an ad request with custom ad targeting.
		AdRequest BuildAdRequest()
		{
			// No targeting or extras are added to the request.
			return new AdRequest.Builder().Build();
		}

		
		/// <summary>
		/// Returns an observable that will complete when the task is complete. 
		/// Use the observable returned to handle a successful completion of the task
		/// or failure to load the ad after the specified timeout in the settings has elapsed
		/// 
		/// As a side effect, this call will specifically set the status of the ad type in the 
		/// internal adsStatus dict.
		/// 
		/// You can just manually check the status of the ad later with the ad status
		/// method.
		/// </summary>
		public IObservable<AdStatus> LoadAd(AdType adType)
		{
			Debug.LogFormat("Load ad task: {0}, status: {1}",adType,adsStatus[adType]);
			return Observable.FromCoroutine<AdStatus>(observer => LoadAdTask(observer,adType));
		}

		/// <summary>
		/// Load ad behaviour
		/// </summary>
		IEnumerator LoadAdTask(IObserver<AdStatus> observer,AdType adType)
		{
		
			if (adsStatus[adType] == Ads.AdStatus.Preloading)
			{
				Debug.LogFormat("Already loading, waiting it out");

				while (adsStatus[adType] == Ads.AdStatus.Preloading)
				{
					yield return null;
				}
				// Callers that arrive mid-load share the running request and report whatever state
				// its callbacks left.
				observer.OnNext(adsStatus[adType]);
				observer.OnCompleted();
				yield break;
			}
			
			// A loaded ad is reused, and no second request is sent.
			if (adsStatus[adType] == Ads.AdStatus.Ready)
			{
				Debug.Log("Ad is ready");
				observer.OnNext(Ads.AdStatus.Ready);
				observer.OnCompleted();
				yield break;
			}
			
			//Set that we are now preloading and wait until the status changes
			//The event handlers will change the status on ad status change callbacks
			
			adsStatus[adType] = Ads.AdStatus.Preloading;

			//Fire off the request depending on the type of
			//ad we are loading
			
			if (adType == AdType.BootAd || adType == AdType.Interstitial)
			{
				var interstitial = SetupInterstitial(adType);
				Debug.LogFormat("Requesting load {0}",adType);
				interstitial.LoadAd(BuildAdRequest());
			}
			else if(adType == AdType.Continue)
			{
				Debug.LogFormat("Requesting reward load");
				RewardBasedVideoAd.Instance.LoadAd(BuildAdRequest(),adUnitIds.rewardedAd);
			}
			else
			{
				Debug.LogErrorFormat("Called load ad on invalid type: {0}",adType);
				observer.OnNext(Ads.AdStatus.Failed);
				observer.OnCompleted();
				yield break;
			}

			var timeout = settings.fallbackTimeout;
			// The countdown uses Time.unscaledDeltaTime, so it runs down while Time.timeScale is 0.
			// With the default 10 seconds at 60 fps this is about 600 frames.
			while (adsStatus[adType] == Ads.AdStatus.Preloading)
			{
				yield return null;
				timeout -= Time.unscaledDeltaTime;
				if (timeout <= 0)
				{
					// Marking Failed on timeout lets the next LoadAd send a fresh request instead
					// of waiting on this one.
					adsStatus[adType] = Ads.AdStatus.Failed;
					observer.OnNext(Ads.AdStatus.Failed);
					observer.OnCompleted();
					Debug.LogFormat("Timed out loading ad: {0}",adType);
					yield break;
				}
			}
			

			observer.OnNext(adsStatus[adType]);
			observer.OnCompleted();


		}

		/// <summary>
		/// Just returns the current status of the ad type
		/// </summary>
		public AdStatus AdStatus(AdType adType)
		{
			// Only the three seeded types are valid; any other throws KeyNotFoundException.
			return adsStatus[adType];
		}

		
		/// <summary>
		/// Returns an observable, that will complete when the ad task is complete.
		/// Use the observable to find out if the task succeeds or not.
		/// </summary>
		public IObservable<AdResult> ShowAd(AdType adType)
		{
						
			return Observable.FromCoroutine<AdResult>(observer => ShowAdTask(observer,adType));
		}

		
		/// <summary>
		/// Actual behaviour for showing an ad
		/// </summary>
		public IEnumerator ShowAdTask(IObserver<AdResult> observer,AdType adType)
		{

			// The frame number only tags log lines, and tasks started in the same frame share a
			// tag.
			var taskHash = Time.frameCount.ToString();
			
			Debug.LogFormat("Show ad task: {0}, status: {1} - [{2}]",adType,adsStatus[adType],taskHash);
			
			var timeout = 0f;
			// Unlike LoadAdTask, a timeout here leaves the status at Preloading.
			if (adsStatus[adType] == Ads.AdStatus.Preloading)
			{
				Debug.LogFormat("Show ad request while preloading - {0}",adType);
				//Wait for the preloading to finish and then continue
				//with showing the ad or fail
				timeout = settings.fallbackTimeout;
				while (adsStatus[adType] == Ads.AdStatus.Preloading)
				{
					yield return null;
					timeout -= Time.unscaledDeltaTime;
					if (timeout <= 0)
					{
						Debug.LogWarningFormat("Ad show {0} - timed out",adType);
						observer.OnNext(AdResult.Failed);
						observer.OnCompleted();
						yield break;
					}
				}
				
				
			}

			// Any state but Ready fails, including Closed, so each ad must be loaded again after
			// it is shown.
			if (adsStatus[adType] != Ads.AdStatus.Ready)
			{
				Debug.LogWarningFormat("Ad not ready - {0}",adType);
				observer.OnNext(AdResult.Failed);
				observer.OnCompleted();
				yield break;
			}

			//Ad should now be ready to show
			//We wait for timeout here to make sure that slow loading devices
			//do not raise an error

			var canShow = false;
			
			if (adType == AdType.Continue)
			{
				// didReward is shared and is set only by the reward callback. Clearing it here
				// stops an earlier show's reward from counting.
				didReward = false;
			}
					
			// This timeout is separate from the preload wait above, so one call can wait about
			// twice fallbackTimeout before showing.
			timeout = settings.fallbackTimeout;
			switch (adType)
			{
				case AdType.BootAd:
					// adBoot is set whenever BootAd is Ready, because only its own handlers mark
					// BootAd loaded.
					while (!adBoot.IsLoaded() && timeout > 0)
					{
						yield return null;
						timeout -= Time.unscaledDeltaTime;
					}
					
					if (adBoot.IsLoaded())
					{
						Debug.Log("Showing boot ad");
						adBoot.Show();
						canShow = true;
					}
					break;
				
				case AdType.Interstitial:
					while (!adInterstitial.IsLoaded() && timeout > 0)
					{
						yield return null;
						timeout -= Time.unscaledDeltaTime;
					}
					
					if (adInterstitial.IsLoaded())
					{
						Debug.Log("Showing interstitial ad");
						adInterstitial.Show();
						canShow = true;
					}
					break;
				
				case AdType.Continue:
					while (!RewardBasedVideoAd.Instance.IsLoaded() && timeout > 0)
					{
						yield return null;
						timeout -= Time.unscaledDeltaTime;
					}
					
					if (RewardBasedVideoAd.Instance.IsLoaded())
					{
						Debug.LogFormat("Showing rewarded ad [{0}]",taskHash);
						RewardBasedVideoAd.Instance.Show();
						canShow = true;
					}
					break;
			}
			


			if (!canShow)
			{
				Debug.LogErrorFormat("Could not load ad for showing - {0} [{1}]",adType,taskHash);
				observer.OnNext(AdResult.Failed);
				observer.OnCompleted();
				yield break;
			}
			
			Debug.LogFormat("Showing ad - {0}, status is {1} [{2}]", adType, adsStatus[adType],taskHash);
			
			//Now we wait for the ad to be shown and then closed
			while (adsStatus[adType] != Ads.AdStatus.Closed)
			{
				yield return null;
			}
			
			Debug.LogFormat("Ad is now closed - {0} [{1}]",adType,taskHash);
			
			// Boot and interstitial ads always end as Closed once shown.
			var result = AdResult.Closed;

			if (adType == AdType.Continue)
			{
				// The reward callback may arrive after close, so the task waits up to
				// rewardTimeout (1 s by default) for it.
				if (!didReward)
				{
					var rewardWait = settings.rewardTimeout;
					while (rewardWait > 0 && !didReward)
					{
						yield return null;
						rewardWait -= Time.unscaledDeltaTime;
					}	
				}
				
				if(didReward)
				{
					result = AdResult.Rewarded;
				}
			}
			
			
			
			
			
			observer.OnNext(result);
			observer.OnCompleted();	
			
			Debug.LogFormat("Sent result: {0} [{1}]",result,taskHash);		
		}



	}
}
