// Stand-in for the AdinCube SDK (global namespace), not the real SDK: interstitials are cached a frame after the app key is set (and again after each close), rewarded ads a frame after Fetch; shows close a few frames later. A test may make the next load fail or the next rewarded ad close without its reward.
using System;
using UnityEngine;

public static class AdinCube
{
	static bool interstitialReady, rewardedReady;

	// Stand-in only: the knobs a test sets; each is consumed by the next load or rewarded show.
	public static bool FailNextLoad, SkipNextReward;

	static AdinCube()
	{
		EngineLoop.OnReset += () => interstitialReady = rewardedReady = FailNextLoad = SkipNextReward = false;
	}

	static bool Consume(ref bool knob)
	{
		bool was = knob;
		knob = false;
		return was;
	}

	public static void SetAndroidAppKey(string appKey)
	{
		Interstitial.Init();
	}

	public static void SetIOSAppKey(string appKey)
	{
	}

	public static class Interstitial
	{
		public static void Init()
		{
			if (Consume(ref FailNextLoad))
				return;
			EngineLoop.Later(1, () =>
			{
				interstitialReady = true;
				AdinCubeInterstitialEventManager.Raise(0);
			});
		}

		public static bool IsReady()
		{
			return interstitialReady;
		}

		public static void Show()
		{
			interstitialReady = false;
			EngineLoop.Later(1, () => AdinCubeInterstitialEventManager.Raise(1));
			EngineLoop.Later(3, () =>
			{
				AdinCubeInterstitialEventManager.Raise(2);
				Init();
			});
		}
	}

	public static class Rewarded
	{
		public static void Fetch()
		{
			if (Consume(ref FailNextLoad))
			{
				EngineLoop.Later(1, () => AdinCubeRewardedEventManager.RaiseFetchError("no fill"));
				return;
			}
			EngineLoop.Later(1, () =>
			{
				rewardedReady = true;
				AdinCubeRewardedEventManager.Raise(0);
			});
		}

		public static bool IsReady()
		{
			return rewardedReady;
		}

		public static void Show()
		{
			rewardedReady = false;
			EngineLoop.Later(1, () => AdinCubeRewardedEventManager.Raise(1));
			if (!Consume(ref SkipNextReward))
				EngineLoop.Later(2, () => AdinCubeRewardedEventManager.Raise(2));
			EngineLoop.Later(3, () => AdinCubeRewardedEventManager.Raise(3));
		}
	}
}

public static class AdinCubeInterstitialEventManager
{
	public static event Action OnAdCached, OnAdShown, OnAdHidden;

	static AdinCubeInterstitialEventManager()
	{
		EngineLoop.OnReset += () => OnAdCached = OnAdShown = OnAdHidden = null;
	}

	internal static void Raise(int step)
	{
		(step == 0 ? OnAdCached : step == 1 ? OnAdShown : OnAdHidden)?.Invoke();
	}
}

public static class AdinCubeRewardedEventManager
{
	public static event Action OnAdFetched, OnAdShown, OnAdCompleted, OnAdHidden;
	public static event Action<string> OnError, OnFetchError;

	static AdinCubeRewardedEventManager()
	{
		EngineLoop.OnReset += () =>
		{
			OnAdFetched = OnAdShown = OnAdCompleted = OnAdHidden = null;
			OnError = OnFetchError = null;
		};
	}

	internal static void Raise(int step)
	{
		(step == 0 ? OnAdFetched : step == 1 ? OnAdShown : step == 2 ? OnAdCompleted : OnAdHidden)?.Invoke();
	}

	internal static void RaiseFetchError(string error)
	{
		OnFetchError?.Invoke(error);
	}
}
