/*
 * Covers losing a level and the continue screen that follows. Play writes the player's values
 * through SaveManager before booting, so the edit callback can change stored fields such as
 * hasFirstLoss or oilFloodCount; it then sets UsePlayerLevel and IsAnimating and loads Game
 * directly. Lose digs the first cave, runs to x 2.5 and digs again there. The tests then drive the
 * reward panel, token and ad continues, the timer running out, the oil flood refill, and the
 * interstitial with its offer.
 */
using System;
using System.Linq;
using Brinonor.OilHunt2;
using Brinonor.OilHunt2.Ads;
using DarkTonic.MasterAudio;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityToolbag;
using Xunit;

namespace Tests
{
	public class LosingTests : GameTest
	{
		AppManager app;

		static UIContinue Continue { get { return GameUI.Instance.Continue; } }

		static PlayerCatcher Player
		{
			// Looked up again on every read, so it still finds the player after Restart reloads
			// the level.
			get { return EngineLoop.SceneRoots().Select(g => g.GetComponent<PlayerCatcher>()).First(p => p != null); }
		}

		/// <summary>Starts the player's level as the menu's Play does, with the tutorial done and, unless edit says otherwise, the first loss behind.</summary>
		void Play(Action<PlayerValues> edit = null)
		{
			SaveManager save = new SaveManager();
			PlayerValues values = save.LoadData();
			// Set before edit runs, so a test can still turn it back off, as the first-loss test
			// does.
			values.hasFirstLoss = true;
			edit?.Invoke(values);
			// Written to storage before Boot runs, together with TutorialComplete.
			save.SaveData(values);
			save.SetValue("TutorialComplete", true);
			app = Boot();
			app.SetParameter("UsePlayerLevel", true);
			app.SetParameter("IsAnimating", true);
			SceneManager.LoadScene("Game");
			Frames(300);
		}

		static bool Active(string path)
		{
			GameObject go = path.FindByScenePath();
			// A missing object counts as inactive instead of throwing. activeInHierarchy also
			// requires every parent to be active.
			return go != null && go.activeInHierarchy;
		}

		/// <summary>Digs the first cave (more than the middle oil range's minimum), runs on and digs where no cave is.</summary>
		static void Lose()
		{
			Click("Canvas/Cave Run/Pipe");
			Frames(480);
			Input.TouchDown(new Vector2(1000, 960));
			for (int i = 0; i < 300 && Player.transform.position.x < 2.5f; i++)
			{
				EngineLoop.Frame();
			}
			Input.ReleaseAll();
			Frames(60);
			Click("Canvas/Cave Run/Pipe");
		}

		[Fact]
		public void FirstLossGivesCapsThenATokenContinueResumesPlay()
		{
			Play(v => v.hasFirstLoss = false);
			// The expected count is the current tokens plus the configured firstLossCaps; for
			// example, 2 tokens and 3 caps give 5. After one token continue, the save must hold 4.
			int tokens = app.PlayerData.continueTokenCount.Value + GameSettings.Instance.party.firstLossCaps;
			Lose();
			Frames(120);

			Assert.True(app.RewardPanel.IsShowing);
			Assert.Equal("Out of oil!", "App Manager/Canvas/Reward/Main".FindByScenePath().GetComponent<TextMeshProUGUI>().text);
			Assert.Equal(tokens, app.PlayerData.continueTokenCount.Value);
			Assert.False(Continue.IsShowing);

			Click("App Manager/Canvas/Reward/Close");
			Frames(2);
			Assert.True(Active("Canvas/Continue/Ad") && Active("Canvas/Continue/Skip"));
			// Token is clicked twice, but only one token may be spent, because the saved count
			// checked below is tokens - 1.
			Click("Canvas/Continue/Token");
			Click("Canvas/Continue/Token");
			Frames(2);

			Assert.False(Continue.IsShowing);
			Assert.Equal(tokens - 1, new SaveManager().LoadData().continueTokens);
			Assert.True(new SaveManager().LoadData().hasFirstLoss);
			Input.TouchDown(new Vector2(1000, 960));
			for (int i = 0; i < 300 && Player.transform.position.x < 5.5f; i++)
			{
				EngineLoop.Frame();
			}
			Input.ReleaseAll();
			Frames(60);
			Click("Canvas/Cave Run/Pipe");
			Frames(480);
			// The second dig, made after continuing, adds to the first: 20 + 20 = 40 collected,
			// which shows play resumed in the same level.
			Assert.Equal(40f, ((GameManagerV2)GameManagerBase.Instance).PlayerOilCollected.Value, 3);
		}

		[Fact]
		public void AdContinueResumesOnlyWhenRewarded()
		{
			Play();
			int tokens = app.PlayerData.continueTokenCount.Value;
			Lose();
			Frames(120);
			// The first ad is rewarded and closes the continue screen. Another missed dig brings
			// the screen back.
			Click("Canvas/Continue/Ad");
			Frames(30);

			Assert.False(Continue.IsShowing);
			Click("Canvas/Cave Run/Pipe");
			Frames(120);
			Assert.True(Continue.IsShowing);

			// With the next reward skipped, the ad closes the screen without a continue: game over
			// shows, the token count is unchanged, and AdRewardUseCount stays at 1 from the first
			// ad.
			AdinCube.SkipNextReward = true;
			Click("Canvas/Continue/Ad");
			Frames(90);

			Assert.False(Continue.IsShowing);
			Assert.True(GameUI.Instance.GameOver.IsShowing);
			Assert.Equal(tokens, app.PlayerData.continueTokenCount.Value);
			Assert.Equal(1, app.GetParameter<int>("AdRewardUseCount"));
		}

		[Fact]
		public void UnansweredContinueLosesTheLevelAndGameOverGoesToTheMenu()
		{
			Play();
			Lose();
			Frames(120);
			Assert.True(Continue.IsShowing);
			// Runs continueTimer × 60 frames, cast to int; for example, a timer of 5 gives 300
			// frames.
			Frames((int)(GameSettings.Instance.party.continueTimer * 60));

			Assert.False(Continue.IsShowing);
			Assert.True(GameUI.Instance.GameOver.IsShowing);
			Assert.False(Active("Canvas/Pause"));
			Assert.True(app.GetParameter<bool>("DidPlayerLose"));

			Click("Canvas/Game Over/Buttons/Menu");
			for (int i = 0; i < 1200 && SceneManager.GetActiveScene().name != "StartMenu"; i++)
			{
				EngineLoop.Frame();
			}
			Assert.Equal("StartMenu", SceneManager.GetActiveScene().name);
			Assert.Equal(0, app.PlayerData.levelsWon.Value);
			Frames(2); // the entrance after a loss, with no level won, keeps the gauge empty
			Assert.Equal(0f, "World/Oil Gauge".FindByScenePath().GetComponent<SpriteFill>().FillAmount);
		}

		[Fact]
		public void ContinueWhereTheFloodCounterRunsOutRefillsEveryCave()
		{
			// With oilFloodCount at 1, the token continue brings the oil flood. Each of the 3
			// caves must then hold 20 / 0.8 = 25, and the counter moves to oilFloodSequence[1].
			Play(v => v.oilFloodCount = 1);
			Lose();
			Frames(120);
			Click("Canvas/Continue/Token");
			Frames(2);
			Assert.True(Active("Canvas/Continue/Oil Flood"));
			Frames(120);

			OilCaveData[] caves = EngineLoop.SceneRoots().SelectMany(g => g.GetComponentsInChildren<OilCaveData>()).ToArray();
			Assert.Equal(3, caves.Length);
			Assert.All(caves, c => Assert.Equal(20f / 0.8f, c.Amount, 3));
			Assert.Contains("Oil_Flood", MasterAudio.Played);
			Assert.Equal(GameSettings.Instance.party.oilFloodSequence[1], app.PlayerData.oilFloodCount.Value);
		}

		[Fact]
		public void SkippedRewardBringsTheInterstitialWithTimeStoppedAndOnItsIntervalTheOffer()
		{
			SaveManager save = new SaveManager();
			// Stored one below interstitialInterval before boot, for example 2 for an interval of
			// 3, so the counter starts one step short of the interval.
			save.SetValue("InterstitialCounter", AdSettings.Instance.interstitialInterval - 1, true);
			Play();
			Lose();
			Frames(120);
			Click("Canvas/Continue/Skip");
			Frames(2);
			Click("Canvas/Game Over/Buttons/Restart");
			Frames(10);
			Lose();
			bool stopped = false;
			for (int i = 0; i < 120; i++)
			{
				EngineLoop.Frame();
				// Sampled on each frame rather than once at the end, because timeScale need not
				// still be 0 after 120 frames.
				stopped |= Time.timeScale == 0;
			}

			Assert.True(stopped);
			Assert.Contains(UnityEngine.Analytics.Analytics.Events, e => e.name == "AdView" && (string)e.data["AdType"] == "Interstitial");
			Assert.True(Active("Canvas/Game Over/Offer"));
			Assert.False(Continue.IsShowing);

			// A short tap, touch then release, must dismiss the game over view and bring back the
			// continue screen, this time without the Ad button.
			Input.TouchDown(new Vector2(500, 500));
			Frames(1);
			Input.ReleaseAll();
			Frames(5);
			Assert.False(GameUI.Instance.GameOver.IsShowing);
			Assert.True(Continue.IsShowing);
			Assert.False(Active("Canvas/Continue/Ad"));
		}
	}
}
