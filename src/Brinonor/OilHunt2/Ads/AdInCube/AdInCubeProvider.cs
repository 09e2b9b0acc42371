/*
 * Wraps an ad SDK for interstitial and rewarded ads, plus a Google Mobile Ads interstitial used as
 * the boot ad, behind IAdProvider, and exposes loading and showing as UniRx observables built from
 * coroutines. Initialize must run first: it loads the settings, sets the app keys and hooks the
 * SDK events, and the later coroutines read settings.fallbackTimeout. The adsStatus dictionary is
 * the shared state. Coroutines set an entry to Preloading and poll it every frame, while the event
 * handlers move it to Ready, Failed, Showing or Closed. Each load or show observable emits exactly
 * one value and then completes.
 */
using System;
using Collections = System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

using GoogleMobileAds.Api;

namespace Brinonor.OilHunt2.Ads.AdInCube
{
	public class AdInCubeProvider: IAdProvider
	{
		/// <summary>
		/// Holds one entry per supported ad type. ShowAdTask fails any type without an entry, and
		/// AdStatus reports NotReady for it.
		/// </summary>
		private readonly Dictionary<AdType, AdStatus>	adsStatus;
		private AdInCubeSettings 						settings;
		private InterstitialAd							bootAd;

		/// <summary>
		/// Set only by the rewarded-completion event. It is cleared at the start of each Continue
		/// show and read after the ad closes.
		/// </summary>
		private bool 									didReward;

		public AdInCubeProvider()
		{
			this.adsStatus = new Dictionary<AdType, AdStatus>()
			{
				{ AdType.BootAd, Ads.AdStatus.NotReady },
				{ AdType.Interstitial, Ads.AdStatus.NotReady },
				{ AdType.Continue, Ads.AdStatus.NotReady },
			};
		}

		// IAdProvider implementation

		public UniRx.IObservable<Unit> Initialize()
		{
			// FromCoroutine runs InitProvider on subscription and completes when it ends, whether
			// Status ended as Ready or Failed.
			return Observable.FromCoroutine( this.InitProvider );
		}

		private Collections.IEnumerator InitProvider()
		{
			this.settings = AdInCubeSettings.Instance;

			// With no settings asset, no app keys are set and no handlers are hooked, so no SDK
			// event can change adsStatus.
			if( this.settings == null )
			{
				Debug.LogWarning( "Could not load AdInCube settings" );

				this.Status = ProviderStatus.Failed;
				yield break;
			}

			AdinCube.SetAndroidAppKey( settings.AppKeyAndroid );
			AdinCube.SetIOSAppKey( settings.AppKeyIOS );

			// These static SDK events are the only thing that moves the Interstitial and Continue
			// entries out of Preloading. No load-failure event is hooked for interstitials, so
			// only the timeout in LoadAdTask ends a failed interstitial load.
			AdinCubeInterstitialEventManager.OnAdCached += this.HandleInterstitialLoaded;
			AdinCubeInterstitialEventManager.OnAdShown += this.HandleInterstitialShow;
			AdinCubeInterstitialEventManager.OnAdHidden += this.HandleInterstitialClosed;

			AdinCubeRewardedEventManager.OnAdFetched += this.HandleRewardLoaded;
			AdinCubeRewardedEventManager.OnFetchError += this.HandleRewardLoadFailed;
			AdinCubeRewardedEventManager.OnAdShown += this.HandleRewardShown;
			AdinCubeRewardedEventManager.OnAdCompleted += this.HandleRewardGiven;
			AdinCubeRewardedEventManager.OnAdHidden += this.HandleRewardClosed;

			this.Status = ProviderStatus.Ready;
		}

		// IAdProvider implementation

		public ProviderStatus					Status
		{
			get;
			protected set;
		}

		public UniRx.IObservable<AdStatus>			LoadAd( AdType adType )
		{
			return Observable.FromCoroutine<AdStatus>( observer => this.LoadAdTask( observer, adType ) );
		}

		private Collections.IEnumerator			LoadAdTask( UniRx.IObserver<AdStatus> observer, AdType adType )
		{
			// Check for already preloading
			if( this.adsStatus[ adType ] == Ads.AdStatus.Preloading )
			{
				// A second load of a type that is already preloading waits here with no timeout,
				// then reports whatever status the first load ended with.
				while( this.adsStatus[ adType ] == Ads.AdStatus.Preloading )
				{
					yield return null;
				}

				// I will have status after the preloading
				observer.OnNext( this.adsStatus[ adType ] );
				observer.OnCompleted();

				yield break;
			}

			// Check if loaded before
			if( this.adsStatus[ adType ] == Ads.AdStatus.Ready )
			{
				observer.OnNext( Ads.AdStatus.Ready );
				observer.OnCompleted();
				yield break;
			}

			// Any status other than Preloading or Ready (NotReady, Failed, Closed) falls through
			// to here, so a failed or already shown ad is fetched again.
			this.adsStatus[ adType ] = Ads.AdStatus.Preloading;

			// Nothing loaded before, load the requested one
			switch( adType )
			{
				case AdType.BootAd:
					// LoadBootAd sets Preloading itself and replaces any previous boot ad.
					this.LoadBootAd();
					break;

				case AdType.Interstitial:
					this.adsStatus[ adType ] = Ads.AdStatus.Preloading;
					AdinCube.Interstitial.Init();
					break;

				case AdType.Continue:
					this.adsStatus[ adType ] = Ads.AdStatus.Preloading;
					AdinCube.Rewarded.Fetch();
					break;

				default:
					Debug.LogErrorFormat( "Called load ad on invalid type: {0}", adType );

					observer.OnNext( Ads.AdStatus.Failed );
					observer.OnCompleted();
					yield break;
			}

			// Wait for the loading
			float timeout = this.settings.fallbackTimeout;

			// The wait ends when a handler changes the status or the timeout runs out.
			// unscaledDeltaTime counts real time even while Time.timeScale is 0. For example, a 10
			// s timeout at 60 fps expires after about 600 frames.
			while( this.adsStatus[ adType ] == Ads.AdStatus.Preloading )
			{
				yield return null;

				timeout -= Time.unscaledDeltaTime;

				if( timeout <= 0f )
				{
					// Marking Failed lets the next LoadAd call start a fresh fetch.
					this.adsStatus[ adType ] = Ads.AdStatus.Failed;
					Debug.LogFormat( "Timed out loading ad: {0}", adType );
					break;
				}
			}

			observer.OnNext( this.adsStatus[ adType ] );
			observer.OnCompleted();
		}

		/// <summary>
		/// Reads the current status without starting a load.
		/// </summary>
		public AdStatus						AdStatus( AdType adType )
		{
			AdStatus status;

			if( this.adsStatus.TryGetValue( adType, out status ) == true )
			{
				return status;
			}

			return Ads.AdStatus.NotReady;
		}

		public UniRx.IObservable<AdResult>		ShowAd( AdType adType )
		{
			return Observable.FromCoroutine<AdResult>( observer => ShowAdTask( observer, adType ) );
		}

		/// <summary>
		/// Runs in steps. It waits out any preload, requires Ready, waits for the SDK's own
		/// readiness check and shows the ad. It then waits for Closed, and for Continue it also
		/// waits for the reward event. Each timed wait gets a full fallbackTimeout.
		/// </summary>
		public Collections.IEnumerator		ShowAdTask( UniRx.IObserver<AdResult> observer, AdType adType )
		{
			AdStatus status;

			if( this.adsStatus.TryGetValue( adType, out status ) == false )
			{
				Debug.LogErrorFormat( "Could not show ad, type: {0}", adType );

				observer.OnNext( AdResult.Failed );
				observer.OnCompleted();

				yield break;
			}

			Debug.LogFormat( "AdinCube Show ad task - {0}, status: {1}", adType, this.adsStatus[ adType ] );

			float timeout = 0f;

			// Still preloading?
			if( this.adsStatus[ adType ] == Ads.AdStatus.Preloading )
			{
				// Unlike the matching wait in LoadAdTask, this one gives up after fallbackTimeout.
				timeout = this.settings.fallbackTimeout;

				while( this.adsStatus[ adType ] == Ads.AdStatus.Preloading )
				{
					yield return null;
					timeout -= Time.unscaledDeltaTime;

					if( timeout <= 0f )
					{
						Debug.LogWarningFormat( "Ad show {0} - timed out", adType );

						observer.OnNext( AdResult.Failed );
						observer.OnCompleted();
						yield break;
					}
				}
			}

			// Not ready?
			if( this.adsStatus[ adType ] != Ads.AdStatus.Ready )
			{
				Debug.LogWarningFormat( "Ad not ready - {0}", "" );

				observer.OnNext( AdResult.Failed );
				observer.OnCompleted();
				yield break;
			}

			// Show the ad
			bool canShow = false;
			timeout = this.settings.fallbackTimeout;

			switch( adType )
			{
				case AdType.BootAd:
					// Wait for ad to load, show it then
					while( this.bootAd.IsLoaded() == false && timeout > 0f )
					{
						yield return null;
						timeout -= Time.unscaledDeltaTime;
					}

					if( this.bootAd.IsLoaded() == true )
					{
						this.bootAd.Show();
						canShow = true;
					}

					break;

				case AdType.Interstitial:
					// Wait for ad to load, show it then
					while( AdinCube.Interstitial.IsReady() == false && timeout > 0f )
					{
						yield return null;
						timeout -= Time.unscaledDeltaTime;
					}

					if( AdinCube.Interstitial.IsReady() == true )
					{
						AdinCube.Interstitial.Show();
						canShow = true;
					}

					break;

				case AdType.Continue:
					// Cleared before showing, so a reward from an earlier show is not counted.
					this.didReward = false;

					// Wait for ad to load, show it then
					while( AdinCube.Rewarded.IsReady() == false && timeout > 0f )
					{
						yield return null;
						timeout -= Time.unscaledDeltaTime;
					}

					if( AdinCube.Rewarded.IsReady() == true )
					{
						AdinCube.Rewarded.Show();
						canShow = true;
					}

					break;
			}

			// canShow is still false only when the SDK or the boot ad did not report ready within
			// the timeout.
			if( canShow == false )
			{
				Debug.LogErrorFormat( "Could not show ad - {0}, status: {1}", adType, this.adsStatus[ adType ] );

				observer.OnNext( AdResult.Failed );
				observer.OnCompleted();
				yield break;
			}

			// Wait for ad to be closed
			while( this.adsStatus[ adType ] != Ads.AdStatus.Closed )
			{
				yield return null;
			}

			// Final result
			AdResult result = AdResult.Closed;

			if( adType == AdType.Continue )
			{
				// If the completion event has not fired by the time Closed is seen, it waits up to
				// rewardTimeout more. With the default 1.0 s, a reward arriving 0.4 s after close
				// yields Rewarded, and none within 1.0 s yields Closed.
				if( this.didReward == false )
				{
					timeout = this.settings.rewardTimeout;

					while( timeout > 0f && this.didReward == false )
					{
						yield return null;
						timeout -= Time.unscaledDeltaTime;
					}
				}

				if( this.didReward == true )
				{
					result = AdResult.Rewarded;
				}
			}

			observer.OnNext( result );
			observer.OnCompleted();
		}

		// Private methods

		private void		LoadBootAd()
		{
			// A new InterstitialAd is built on every boot load. Handlers are attached before
			// LoadAd so an early callback is not missed. The previous one is unhooked and destroyed.
			if( this.bootAd != null )
			{
				this.bootAd.OnAdLoaded -= this.HandleLoadedBoot;
				this.bootAd.OnAdFailedToLoad -= this.HandleLoadFailBoot;
				this.bootAd.OnAdOpening -= this.HandleOpenedBoot;
				this.bootAd.OnAdClosed -= this.HandleClosedBoot;
				this.bootAd.Destroy();
			}

			// HouseAdId picks the iOS or Android id for the running platform.
			this.bootAd	= new InterstitialAd( this.settings.HouseAdId );
			this.bootAd.OnAdLoaded += this.HandleLoadedBoot;
			this.bootAd.OnAdFailedToLoad += this.HandleLoadFailBoot;
			this.bootAd.OnAdOpening += this.HandleOpenedBoot;
			this.bootAd.OnAdClosed += this.HandleClosedBoot;
			// Preloading is set before LoadAd, so a load callback that follows overwrites it
			// rather than being overwritten.
			this.adsStatus[ AdType.BootAd ] = Ads.AdStatus.Preloading;
			this.bootAd.LoadAd( new AdRequest.Builder().Build() );
		}

		private void		HandleLoadedBoot( object sender, EventArgs e )
		{
			this.adsStatus[ AdType.BootAd ] = Ads.AdStatus.Ready;
		}

		private void		HandleLoadFailBoot( object sender, AdFailedToLoadEventArgs e )
		{
			this.adsStatus[ AdType.BootAd ] = Ads.AdStatus.Failed;
		}

		private void		HandleOpenedBoot( object sender, EventArgs e )
		{
			this.adsStatus[ AdType.BootAd ] = Ads.AdStatus.Showing;
		}

		private void		HandleClosedBoot( object sender, EventArgs e )
		{
			this.adsStatus[ AdType.BootAd ] = Ads.AdStatus.Closed;
			// The reference is dropped after close. The status is now Closed, so ShowAdTask stops
			// at its Ready check before calling IsLoaded on the null field.
			this.bootAd = null;
		}

		private void		HandleInterstitialLoaded()
		{
			this.adsStatus[ AdType.Interstitial ] = Ads.AdStatus.Ready;
		}

		private void		HandleInterstitialShow()
		{
			this.adsStatus[ AdType.Interstitial ] = Ads.AdStatus.Showing;
		}

		private void		HandleInterstitialClosed()
		{
			this.adsStatus[ AdType.Interstitial ] = Ads.AdStatus.Closed;
		}

		private void		HandleRewardLoaded()
		{
			this.adsStatus[ AdType.Continue ] = Ads.AdStatus.Ready;
		}

		/// <summary>
		/// The error code is ignored. Any fetch error marks Failed, which ends the preload wait in
		/// LoadAdTask.
		/// </summary>
		private void		HandleRewardLoadFailed( string errorCode )
		{
			this.adsStatus[ AdType.Continue ] = Ads.AdStatus.Failed;
		}

		private void		HandleRewardShown()
		{
			this.adsStatus[ AdType.Continue ] = Ads.AdStatus.Showing;
		}

		private void		HandleRewardGiven()
		{
			this.didReward = true;
		}

		private void		HandleRewardClosed()
		{
			this.adsStatus[ AdType.Continue ] = Ads.AdStatus.Closed;
		}
	}
}
