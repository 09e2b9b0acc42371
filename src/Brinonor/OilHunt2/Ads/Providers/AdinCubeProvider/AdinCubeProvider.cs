/*
 * Puts two ad SDKs behind IAdProvider: AdinCube serves interstitial and rewarded ads, and a Google
 * Mobile Ads InterstitialAd serves the boot ad. Initialize must finish first; until Status is
 * Ready, LoadAd and ShowAd emit Failed. SDK callbacks write into the adStatus dictionary, and the
 * load and show coroutines poll it each frame to learn when an ad turns Ready or Closed. The
 * rewarded-completion callback sets hasReward, which is read after a rewarded ad closes to choose
 * between Rewarded and Closed.
 */
using UniRx;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GoogleMobileAds.Api;

namespace Brinonor.OilHunt2.Ads.Providers.AdinCubeProvider
{
    public class AdinCubeProvider : IAdProvider
    {
        AdinCubeSettings settings;

        private InterstitialAd bootAd;

        /// <summary>
        /// Seeded with NotReady for all three types, so AdStatus reports NotReady rather than
        /// Failed before any load.
        /// </summary>
        private readonly Dictionary<AdType, AdStatus> adStatus;

        /// <summary>
        /// Only the rewarded completion callback sets this; it is cleared at initialization and
        /// again just before each ad is shown.
        /// </summary>
        bool hasReward;

        public AdinCubeProvider()
        {
            adStatus = new Dictionary<AdType, AdStatus>()
                {
                    {AdType.BootAd, Brinonor.OilHunt2.Ads.AdStatus.NotReady },
                    {AdType.Interstitial, Brinonor.OilHunt2.Ads.AdStatus.NotReady },
                    {AdType.Continue, Brinonor.OilHunt2.Ads.AdStatus.NotReady }
                };
        }


        public UniRx.IObservable<Unit> Initialize()
        {
            return Observable.FromCoroutine(InitAdinCube);
        }

        private IEnumerator InitAdinCube(UniRx.CancellationToken cancel)
        {
            hasReward = false;
            Status = ProviderStatus.Initializing;
            // The AdinCubeSettings asset must be in a Resources folder, because its keys are read
            // right after.
            settings = Resources.Load<AdinCubeSettings>("AdinCubeSettings");

            string AdinCubeKey = settings.AdinCubeKey;
            // The same key goes to both platforms; AdinCubeSettings has already picked the iOS or
            // Android key set for the running platform.
            AdinCube.SetAndroidAppKey(AdinCubeKey);
            AdinCube.SetIOSAppKey(AdinCubeKey);

            AdinCubeInterstitialEventManager.OnAdCached += HandleInterstitialCached;
            AdinCubeInterstitialEventManager.OnAdHidden += HandleInterstitialClosed;
            AdinCubeInterstitialEventManager.OnAdShown += HandleInterstitialShown;
            AdinCubeRewardedEventManager.OnAdFetched += HandleRewardCached;
            AdinCubeRewardedEventManager.OnAdCompleted += HandleRewardCompleted;
            AdinCubeRewardedEventManager.OnAdHidden += HandleRewardClosed;
            AdinCubeRewardedEventManager.OnAdShown += HandleRewardShown;
            AdinCubeRewardedEventManager.OnError += HandleRewardError;

            MobileAds.Initialize(settings.AdMobKey);

            // Becomes Ready in the same frame, since no step in this coroutine waits.
            Status = ProviderStatus.Ready;
            yield break;
        }
        ~AdinCubeProvider()
        {
            // Handlers were attached only when initialization reached Ready, so only in that case
            // are they detached.
            if (Status != ProviderStatus.Ready)
                return;

            AdinCubeInterstitialEventManager.OnAdCached -= HandleInterstitialCached;
            AdinCubeInterstitialEventManager.OnAdHidden -= HandleInterstitialClosed;
            AdinCubeInterstitialEventManager.OnAdShown -= HandleInterstitialShown;
            AdinCubeRewardedEventManager.OnAdFetched -= HandleRewardCached;
            AdinCubeRewardedEventManager.OnAdCompleted -= HandleRewardCompleted;
            AdinCubeRewardedEventManager.OnAdHidden -= HandleRewardClosed;
            AdinCubeRewardedEventManager.OnAdShown -= HandleRewardShown;
            AdinCubeRewardedEventManager.OnError -= HandleRewardError;
        }

        private void HandleRewardCached()
        {
            adStatus[AdType.Continue] = Brinonor.OilHunt2.Ads.AdStatus.Ready;
        }
        private void HandleRewardShown()
        {
            adStatus[AdType.Continue] = Brinonor.OilHunt2.Ads.AdStatus.Showing;
        }
        private void HandleRewardClosed()
        {
            Debug.LogFormat("AdinCube - reward closed, time {0}", Time.time);
            adStatus[AdType.Continue] = Brinonor.OilHunt2.Ads.AdStatus.Closed;
        }
        private void HandleRewardCompleted()
        {
            Debug.LogFormat("AdinCube - reward completed, time {0}", Time.time);
            // Only raises the flag; the Continue status still turns Closed through
            // HandleRewardClosed, and ShowAdCR waits up to one second for this flag if the close
            // comes first.
            hasReward = true;
        }
        private void HandleRewardError(string errorcode)
        {
            Debug.LogWarningFormat("AdinCube - rewarded failed, error code {1}, time {0}", Time.time, errorcode);
            // Treating an error as Closed lets a ShowAdCR that waits on the Continue ad stop
            // waiting.
            adStatus[AdType.Continue] = Brinonor.OilHunt2.Ads.AdStatus.Closed;
        }

        private void HandleInterstitialCached()
        {
            adStatus[AdType.Interstitial] = Brinonor.OilHunt2.Ads.AdStatus.Ready;
        }
        private void HandleInterstitialShown()
        {
            adStatus[AdType.Interstitial] = Brinonor.OilHunt2.Ads.AdStatus.Showing;
        }
        private void HandleInterstitialClosed()
        {
            adStatus[AdType.Interstitial] = Brinonor.OilHunt2.Ads.AdStatus.Closed;
        }
        private void HandleBootCached(object sender, EventArgs eventArgs)
        {
            // Each boot handler detaches itself after firing once; LoadAdCR attaches fresh
            // handlers to each new boot ad.
            if (bootAd != null)
            {
                bootAd.OnAdLoaded -= HandleBootCached;
            }
            adStatus[AdType.BootAd] = Brinonor.OilHunt2.Ads.AdStatus.Ready;
        }
        private void HandleBootClosed(object sender, EventArgs eventArgs)
        {
            if (bootAd != null)
            {
                bootAd.OnAdClosed -= HandleBootClosed;
            }
            adStatus[AdType.BootAd] = Brinonor.OilHunt2.Ads.AdStatus.Closed;
        }


        public ProviderStatus Status { get; private set; }

        public UniRx.IObservable<AdStatus> LoadAd(AdType adType)
        {
            return Observable.FromCoroutine<AdStatus>((observer) => LoadAdCR(adType, observer));
        }
        /// <summary>
        /// Starts the load, polls adStatus each frame until a callback moves it off Preloading or
        /// loadTimeout seconds run out, then emits that status once; e.g. with loadTimeout 20 and
        /// no callback, Failed is emitted after about 20 seconds.
        /// </summary>
        private IEnumerator LoadAdCR(AdType adType, UniRx.IObserver<AdStatus> observer)
        {
            if (Status != ProviderStatus.Ready)
            {
                yield return null;
                observer.OnNext(Brinonor.OilHunt2.Ads.AdStatus.Failed);
                observer.OnCompleted();
                yield break;
            }
			// Set before the load starts, so the wait loop sees Preloading even if the last state
			// was Ready or Closed; a callback fired during the load call overwrites it.
			adStatus[adType] = Brinonor.OilHunt2.Ads.AdStatus.Preloading;
			switch (adType)
			{
				case AdType.BootAd:
					// The old boot ad is detached and destroyed before its replacement, so its
					// callbacks can no longer change the boot status.
					if (bootAd != null)
					{
						bootAd.OnAdLoaded -= HandleBootCached;
						bootAd.OnAdClosed -= HandleBootClosed;
						bootAd.Destroy();
					}
					bootAd = new InterstitialAd(settings.BootAd);
					bootAd.OnAdLoaded += HandleBootCached;
					bootAd.OnAdClosed += HandleBootClosed;
					bootAd.LoadAd(new AdRequest.Builder().Build());
					break;
				case AdType.Interstitial:
					AdinCube.Interstitial.Init();
					break;
				case AdType.Continue:
					AdinCube.Rewarded.Fetch();
					break;
				default:
					Debug.LogErrorFormat("Cannot load ad for {0}", adType);
					observer.OnNext(Brinonor.OilHunt2.Ads.AdStatus.Failed);
					observer.OnCompleted();
					yield break;
			}

			// Counts unscaled time, so the countdown continues while the time scale is 0.
			float timeout = settings.loadTimeout;
			while (timeout > 0 && adStatus[adType] == Brinonor.OilHunt2.Ads.AdStatus.Preloading)
			{
				yield return null;
				timeout -= Time.unscaledDeltaTime;
			}
			// If the countdown reaches zero in the same frame a callback arrives, Failed still
			// replaces that status.
			if (timeout <= 0)
			{
				adStatus[adType] = Brinonor.OilHunt2.Ads.AdStatus.Failed;
			}

			observer.OnNext(adStatus[adType]);
			observer.OnCompleted();
        }

        public AdStatus AdStatus(AdType adType)
        {
            AdStatus result;
            if( adStatus.TryGetValue(adType, out result) )
            {
                return result;
            }
            else
            {
                return Brinonor.OilHunt2.Ads.AdStatus.Failed;
            }
        }

        public UniRx.IObservable<AdResult> ShowAd(AdType adType)
        {
            return Observable.FromCoroutine<AdResult>((observer) => ShowAdCR(adType, observer));
        }

        /// <summary>
        /// Waits until the ad is ready, shows it, waits for a Closed status, then emits one result:
        /// Rewarded only for a Continue ad whose completion fired, otherwise Closed, or Failed on
        /// the early exits.
        /// </summary>
        private IEnumerator ShowAdCR(AdType adType, UniRx.IObserver<AdResult> observer)
        {
            if (Status != ProviderStatus.Ready)
            {
                yield return null;
                observer.OnNext(AdResult.Failed);
                observer.OnCompleted();
                yield break;
            }
            Func<bool> checkFunc = null;
            Action showFunc = null;

			switch (adType)
			{
				case AdType.BootAd:
					if (bootAd == null)
					{
						// With no boot ad yet, one is loaded first and this waits for that load
						// before taking its IsLoaded and Show delegates.
						yield return Observable.FromCoroutine<AdStatus>((obs) => LoadAdCR(AdType.BootAd, obs)).ToYieldInstruction();
					}
					checkFunc = bootAd.IsLoaded;
					showFunc = bootAd.Show;
					break;
				case AdType.Interstitial:
					checkFunc = AdinCube.Interstitial.IsReady;
					showFunc = AdinCube.Interstitial.Show;
					break;
				case AdType.Continue:
					checkFunc = AdinCube.Rewarded.IsReady;
					showFunc = AdinCube.Rewarded.Show;
					break;
				default:
					Debug.LogErrorFormat("Cannot show ad: {0}", adType);
					observer.OnNext(AdResult.Failed);
					observer.OnCompleted();
					yield break;
			}
			float timeout = settings.loadTimeout;
			while (!checkFunc())
            {
                yield return null;
                timeout -= Time.unscaledDeltaTime;
                if (timeout <= 0)
                {
					Debug.LogErrorFormat("Timed out loading ad: {0}", adType);
					observer.OnNext(AdResult.Failed);
					observer.OnCompleted();
					yield break;
                }
            }

            // Cleared so that a reward left over from an earlier ad cannot turn this show into
            // Rewarded.
            hasReward = false;
            Debug.LogFormat("Showing ad: {0}", adType);
            showFunc();
			adStatus[adType] = Brinonor.OilHunt2.Ads.AdStatus.Showing;
			// Only the SDK close or error callbacks set Closed, so this loop has no time limit and
			// runs until one fires.
			while (adStatus[adType] != Brinonor.OilHunt2.Ads.AdStatus.Closed)
			{
				yield return null;
			}

            Debug.LogFormat("AdinCube - ad {0} closed", adType);
            // The rewarded close can come before the completion callback, so this waits up to one
            // more second of unscaled time for hasReward.
            if (adType == AdType.Continue && !hasReward) 
            {
                Debug.LogFormat("AdinCube - continue no reward, waiting");
                timeout = 1f;
                while (!hasReward && timeout > 0)
                {
                    yield return null;
                    timeout -= Time.unscaledDeltaTime;
                    if (timeout <= 0)
                        Debug.LogWarningFormat("Continue ad closed, but reward not recieved");

                }
            }
            AdResult result = AdResult.Closed;
            if (adType == AdType.Continue && hasReward)
                result = AdResult.Rewarded;

            Debug.LogFormat("AdinCube.ShowAd completed, result {0}", result);
            observer.OnNext(result);
            observer.OnCompleted();    
        }
    }
}
