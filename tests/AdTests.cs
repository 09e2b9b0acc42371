/*
 * Exercises the ad system in two ways. One is through the ad tester scene: it loads
 * "GameDataAdTest", waits for AppManager to finish initializing, clicks the tester's buttons and
 * compares the console label's text. The other is by calling AdManager and the two ad providers
 * directly. Results come back as UniRx observables, so Await steps EngineLoop one frame at a time
 * until the first value arrives, and answers that come a frame or more later are still caught.
 * Tests that need dummy ads or a later boot change the App Manager prefab or the saved data before
 * the tester opens or the app boots.
 */
using System;
using System.Text.RegularExpressions;
using Brinonor.OilHunt2;
using Brinonor.OilHunt2.Ads;
using Brinonor.OilHunt2.Ads.AdInCube;
using Brinonor.OilHunt2.Ads.AdMob;
using GoogleMobileAds.Api;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityToolbag;
using Xunit;

namespace Tests
{
	public class AdTests : GameTest
	{
		/// <summary>Opens the ad tester screen and runs frames until the app it starts is initialized.</summary>
		static AppManager OpenTester()
		{
			SceneManager.LoadScene("GameDataAdTest");
			// The loop gives up after 300 frames. If the app never initializes, the assert below
			// fails; if no AppManager was created at all, reading IsInitialized throws first.
			for (int i = 0; i < 300 && (AppManager.Instance == null || !AppManager.Instance.IsInitialized); i++)
			{
				EngineLoop.Frame();
			}
			Assert.True(AppManager.Instance.IsInitialized);
			return AppManager.Instance;
		}

		/// <summary>
		/// Hides GameTest's Click with one that finds the Button by scene path and clicks it, then
		/// runs 30 frames. Those frames let the tester's load, show and result lines reach the
		/// label before the next step.
		/// </summary>
		new static void Click(string path)
		{
			path.FindByScenePath().GetComponent<Button>().Click();
			Frames(30);
		}

		static string Label()
		{
			// Replaces every bracketed number, as in "Showing ad [12]", with "[n]", so the
			// expected text does not depend on the number printed there.
			return Regex.Replace("Canvas/Console".FindByScenePath().GetComponent<Text>().text, @"\[\d+\]", "[n]");
		}

		/// <summary>Runs frames until the observable gives its first value.</summary>
		static T Await<T>(UniRx.IObservable<T> source)
		{
			bool done = false;
			T value = default(T);
			// The subscription is never disposed. The loop ends on the first value, and if none
			// has come after 1200 frames, done is still false and the assert fails.
			source.Subscribe(v => { value = v; done = true; });
			for (int i = 0; i < 1200 && !done; i++)
			{
				EngineLoop.Frame();
			}
			Assert.True(done);
			return value;
		}

		[Fact]
		public void TesterScreenLogsEachTestOnItsLabel()
		{
			OpenTester();

			Click("Canvas/House");
			Click("Canvas/Interstitial");
			Click("Canvas/Continue");

			// Three clicks give three blocks, each opened by "======". BootAd and Interstitial end
			// with Closed, while Continue, the rewarded type, ends with Rewarded.
			Assert.Equal(
				"======\nTesting ad: BootAd\nAd loaded, status: Ready\nShowing ad [n]\nAd result: Closed\n" +
				"======\nTesting ad: Interstitial\nAd loaded, status: Ready\nShowing ad [n]\nAd result: Closed\n" +
				"======\nTesting ad: Continue\nAd loaded, status: Ready\nShowing ad [n]\nAd result: Rewarded",
				Label());
			// Once the last ad has finished, the listener volume is back at 1.
			Assert.Equal(1f, AudioListener.volume);
		}

		[Fact]
		public void DummyAdsAnswerTheirCloseAndRewardButtons()
		{
			// Set on the prefab before the tester creates the app from it. The test then expects
			// the ads to show on the dummy ad under the app's canvas.
			Example.Builders.Set(EngineLoop.Prefabs["App Manager"].GetComponent<AppManager>(), "disableSystems", true);
			OpenTester();
			UIDummyAd dummy = "App Manager/Canvas/Dummy Ad".FindByScenePath().GetComponent<UIDummyAd>();

			// The Continue ad stays up until Reward is clicked. Interstitial then shows the dummy
			// again, and Close ends that ad.
			Click("Canvas/Continue");
			Assert.True(dummy.IsShowing);
			Click("App Manager/Canvas/Dummy Ad/Reward");
			Click("Canvas/Interstitial");
			Click("App Manager/Canvas/Dummy Ad/Close");

			// Only the tail of the label is checked, from the Continue result onward.
			Assert.EndsWith("Ad result: Rewarded\n======\nTesting ad: Interstitial\nAd loaded, status: Ready\nShowing ad [n]\nAd result: Closed", Label());
			Assert.False(dummy.IsShowing);
		}

		[Fact]
		public void BootAdAtBootEndsWithTheSoundBackOn()
		{
			// Saving firstBoot as false turns the next Boot into a later boot, which shows the
			// boot ad.
			SaveManager save = new SaveManager();
			PlayerValues values = save.LoadData();
			values.firstBoot = false;
			save.SaveData(values);

			Boot();
			Frames(30);

			Assert.Contains("AdinCube.ShowAd completed, result Closed", log.ToString());
			// After the boot ad closes, the sound is on again.
			Assert.Equal(1f, AudioListener.volume);
		}

		[Fact]
		public void ContinueAdMutesSoundAndSetsTheTierThatSkipsDrop()
		{
			AdManager ads = OpenTester().Ads;
			Assert.Equal(AdStatus.Ready, Await(ads.LoadAd(AdType.Continue)));

			UniRx.IObservable<AdResult> shown = ads.ShowAd(AdType.Continue);
			// This is checked right after ShowAd returns, before any frame runs, so the mute has
			// to happen inside ShowAd itself.
			Assert.Equal(0f, AudioListener.volume);
			Assert.Equal(AdResult.Rewarded, Await(shown));

			Assert.Equal(1f, AudioListener.volume);
			// LastAdShowTime is compared with Time.time read after the result arrives.
			Assert.Equal(Time.time, ads.LastAdShowTime);
			Assert.Equal(AdTier.ShowContinueAds, ads.PlayerTier);
			Assert.Contains(UnityEngine.Analytics.Analytics.Events, e => e.name == "AdView" && (string)e.data["AdType"] == "Continue" && (string)e.data["Result"] == "Rewarded");

			// After a rewarded continue, one skip keeps ShowContinueAds and a second skip drops
			// the tier to ShowAds, so the drop takes two skips.
			ads.AdTierSkipContinue();
			Assert.Equal(AdTier.ShowContinueAds, ads.PlayerTier);
			ads.AdTierSkipContinue();
			Assert.Equal(AdTier.ShowAds, ads.PlayerTier);
		}

		[Fact]
		public void NoAdsTierAllowsOnlyContinueAndIsFinal()
		{
			AppManager app = OpenTester();
			AdManager ads = app.Ads;
			foreach (AdType type in new[] { AdType.BootAd, AdType.Interstitial, AdType.Continue })
			{
				Assert.Equal(AdStatus.Ready, Await(ads.LoadAd(type)));
				Assert.True(ads.CanShowUserAds(type));
			}

			// Neither setting ShowAds after NoAds nor showing a Continue ad moves the tier off
			// NoAds. The tier is also saved under "AdTier".
			ads.AdTierSet(AdTier.NoAds);
			ads.AdTierSet(AdTier.ShowAds);
			Await(ads.ShowAd(AdType.Continue));

			Assert.Equal(AdTier.NoAds, ads.PlayerTier);
			// The -1 default makes a missing key fail the check instead of matching.
			Assert.Equal((int)AdTier.NoAds, app.SaveManager.GetValue<int>("AdTier", -1, true));
			Assert.False(ads.CanShowUserAds(AdType.BootAd));
			Assert.False(ads.CanShowUserAds(AdType.Interstitial));
			Assert.Equal(AdStatus.Ready, Await(ads.LoadAd(AdType.Continue)));
			Assert.True(ads.CanShowUserAds(AdType.Continue));
		}

		[Fact]
		public void InterstitialsWaitForTheTimeoutAndEveryThirdBringsTheOffer()
		{
			AppManager app = OpenTester();
			AdManager ads = app.Ads;
			Assert.True(app.Store.IsInitialized);

			// Over interstitialInterval shows, only the last one sets ShowRemoveOffer, and it does
			// so right after ShowAd. With an interval of 3, for example, the offer appears on the
			// third show only.
			for (int i = 1; i <= ads.Settings.interstitialInterval; i++)
			{
				Assert.True(ads.CanShowUserAds(AdType.Interstitial));
				UniRx.IObservable<AdResult> shown = ads.ShowAd(AdType.Interstitial);
				Assert.Equal(i == ads.Settings.interstitialInterval, ads.ShowRemoveOffer);
				Assert.Equal(AdResult.Closed, Await(shown));
				// Two frames after a show, the next interstitial is already loaded, but the
				// timeout since the last show still blocks it. Waiting the timeout times 60
				// frames, plus one, clears it before the next round.
				Frames(2);
				Assert.Equal(AdStatus.Ready, ads.AdStatus(AdType.Interstitial));
				Assert.False(ads.CanShowUserAds(AdType.Interstitial));
				Frames((int)(ads.Settings.InterstitialTimeout * 60) + 1);
			}
			// After a full interval, the saved counter is back at 0.
			Assert.Equal(0, app.SaveManager.GetValue<int>("InterstitialCounter", -1, true));
		}

		[Fact]
		public void AdInCubeProviderLoadsAndShowsEachAd()
		{
			// Each provider's stub has its own flags, one making its next Continue unrewarded and
			// one making its next load fail.
			CheckProvider(new AdInCubeProvider(), () => AdinCube.SkipNextReward = true, () => AdinCube.FailNextLoad = true);
		}

		[Fact]
		public void AdMobProviderLoadsAndShowsEachAd()
		{
			CheckProvider(new AdMobProvider(), () => MobileAds.SkipNextReward = true, () => MobileAds.FailNextLoad = true);
		}

		/// <summary>Each ad loads and shows, Continue with its reward; then one without its reward while the game is paused, then a failed load.</summary>
		static void CheckProvider(IAdProvider provider, Action skipReward, Action failLoad)
		{
			Await(provider.Initialize());
			Assert.Equal(ProviderStatus.Ready, provider.Status);
			foreach (AdType type in new[] { AdType.BootAd, AdType.Interstitial, AdType.Continue })
			{
				Assert.Equal(AdStatus.Ready, Await(provider.LoadAd(type)));
				Assert.Equal(type == AdType.Continue ? AdResult.Rewarded : AdResult.Closed, Await(provider.ShowAd(type)));
			}

			// With timeScale at 0, the awaited load and show results must still arrive while
			// frames are stepped.
			Time.timeScale = 0;
			skipReward();
			Assert.Equal(AdStatus.Ready, Await(provider.LoadAd(AdType.Continue)));
			Assert.Equal(AdResult.Closed, Await(provider.ShowAd(AdType.Continue)));

			// Set only after the unrewarded round, so the failure hits the next load alone.
			failLoad();
			Assert.Equal(AdStatus.Failed, Await(provider.LoadAd(AdType.Continue)));
		}
	}
}
