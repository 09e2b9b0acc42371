// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api), not the real SDK: every ad loads a frame after the request, and shows and closes over the next frames.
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
		public static void Initialize(string appId)
		{
		}
	}

	public class InterstitialAd
	{
		bool loaded;

		public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

		public InterstitialAd(string adUnitId)
		{
		}

		public void LoadAd(AdRequest request)
		{
			EngineLoop.Later(1, () =>
			{
				loaded = true;
				OnAdLoaded?.Invoke(this, EventArgs.Empty);
			});
		}

		public bool IsLoaded()
		{
			return loaded;
		}

		public void Show()
		{
			loaded = false;
			EngineLoop.Later(1, () => OnAdOpening?.Invoke(this, EventArgs.Empty));
			EngineLoop.Later(3, () => OnAdClosed?.Invoke(this, EventArgs.Empty));
		}
	}

	public class RewardBasedVideoAd
	{
		static RewardBasedVideoAd instance;
		bool loaded;

		public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdStarted, OnAdClosed;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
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
			EngineLoop.Later(1, () =>
			{
				loaded = true;
				OnAdLoaded?.Invoke(this, EventArgs.Empty);
			});
		}

		public bool IsLoaded()
		{
			return loaded;
		}

		public void Show()
		{
			loaded = false;
			EngineLoop.Later(1, () => OnAdOpening?.Invoke(this, EventArgs.Empty));
			EngineLoop.Later(2, () => OnAdStarted?.Invoke(this, EventArgs.Empty));
			EngineLoop.Later(3, () => OnAdRewarded?.Invoke(this, new Reward()));
			EngineLoop.Later(4, () => OnAdClosed?.Invoke(this, EventArgs.Empty));
		}
	}
}
