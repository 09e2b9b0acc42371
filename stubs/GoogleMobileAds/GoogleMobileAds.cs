// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api), not the real SDK: every ad loads a frame after the request, and shows and closes over the next frames. A test may make the next load fail or the next rewarded ad close without its reward.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	public class Reward : EventArgs
	{
	}

	public static class MobileAds
	{
		// Stand-in only: the knobs a test sets; each is consumed by the next load or rewarded show.
		public static bool FailNextLoad, SkipNextReward;

		static MobileAds()
		{
			EngineLoop.OnReset += () => FailNextLoad = SkipNextReward = false;
		}

		public static void Initialize(string appId)
		{
		}

		internal static bool Consume(ref bool knob)
		{
			bool was = knob;
			knob = false;
			return was;
		}
	}

	// Stand-in only: the loading, showing and closing both kinds of ad share.
	public abstract class AdBase
	{
		bool loaded;

		public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

		protected void Load()
		{
			bool fail = MobileAds.Consume(ref MobileAds.FailNextLoad);
			EngineLoop.Later(1, () =>
			{
				if (fail)
				{
					OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" });
					return;
				}
				loaded = true;
				OnAdLoaded?.Invoke(this, EventArgs.Empty);
			});
		}

		public bool IsLoaded()
		{
			return loaded;
		}

		// Releases the ad: it is no longer loaded.
		public void Destroy()
		{
			loaded = false;
		}

		// Opens a frame later and closes by itself after closeAfter frames.
		protected void Open(int closeAfter)
		{
			loaded = false;
			EngineLoop.Later(1, () => OnAdOpening?.Invoke(this, EventArgs.Empty));
			EngineLoop.Later(closeAfter, () => OnAdClosed?.Invoke(this, EventArgs.Empty));
		}
	}

	public class InterstitialAd : AdBase
	{
		public InterstitialAd(string adUnitId)
		{
		}

		public void LoadAd(AdRequest request)
		{
			Load();
		}

		public void Show()
		{
			Open(3);
		}
	}

	public class RewardBasedVideoAd : AdBase
	{
		static RewardBasedVideoAd instance;

		public event EventHandler<EventArgs> OnAdStarted;
		public event EventHandler<Reward> OnAdRewarded;

		static RewardBasedVideoAd()
		{
			EngineLoop.OnReset += () => instance = null;
		}

		public static RewardBasedVideoAd Instance
		{
			get { return instance ?? (instance = new RewardBasedVideoAd()); }
		}

		public void LoadAd(AdRequest request, string adUnitId)
		{
			Load();
		}

		public void Show()
		{
			EngineLoop.Later(2, () => OnAdStarted?.Invoke(this, EventArgs.Empty));
			if (!MobileAds.Consume(ref MobileAds.SkipNextReward))
				EngineLoop.Later(3, () => OnAdRewarded?.Invoke(this, new Reward()));
			Open(4);
		}
	}
}
