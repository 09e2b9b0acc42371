/*
 * Plays the Game scene end to end from the start menu. Play boots, presses the menu's Play button,
 * waits for the Game scene and then 300 more frames, and keeps the app and the player's catcher in
 * fields for the tests to use. RunRightPast holds a touch until the player passes a given x. The
 * tests cover a level won by two digs, a dig where no cave is, the pause menu and the debug end.
 */
using System.Linq;
using Brinonor.OilHunt2;
using DarkTonic.MasterAudio;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityToolbag;
using Xunit;

namespace Tests
{
	public class LevelTests : GameTest
	{
		AppManager app;
		PlayerCatcher player;

		/// <summary>Starts the player's level with the menu's Play, and waits out the arrival.</summary>
		GameManagerV2 Play()
		{
			app = Boot();
			Frames(2);
			Click("Canvas/Buttons/Play");
			// Capped at 1200 frames. Unlike Boot, nothing asserts the scene here, so a failure
			// shows up in the lookups that follow.
			for (int i = 0; i < 1200 && SceneManager.GetActiveScene().name != "Game"; i++)
			{
				EngineLoop.Frame();
			}
			Frames(300);
			// Takes the first scene root that carries a PlayerCatcher. First throws if there is
			// none, which fails the test.
			player = EngineLoop.SceneRoots().Select(g => g.GetComponent<PlayerCatcher>()).First(p => p != null);
			return (GameManagerV2)GameManagerBase.Instance;
		}

		/// <summary>Runs right with a finger on the right of the screen until past x, then lets go.</summary>
		void RunRightPast(float x)
		{
			Input.TouchDown(new Vector2(1000, 960));
			// Stops after 300 frames even if x is never reached, so callers that depend on the
			// position assert it themselves. The touch is then released and 60 more frames run
			// before the caller digs.
			for (int i = 0; i < 300 && player.transform.position.x < x; i++)
			{
				EngineLoop.Frame();
			}
			Input.ReleaseAll();
			Frames(60);
		}

		[Fact]
		public void WonLevelCountsAndFliesBackToTheMenu()
		{
			GameManagerV2 game = Play();
			int won = app.PlayerData.levelsWon.Value;
			Assert.Equal(0f, player.transform.position.y, 3);

			Click("Canvas/Cave Run/Pipe");
			// First dig: after 480 frames the collected oil must be 20 to three decimals and still
			// below the level goal, so the level is not yet won.
			Frames(480);
			Assert.Equal(20f, game.PlayerOilCollected.Value, 3);
			Assert.True(game.PlayerOilCollected.Value < game.LevelOilGoal);

			RunRightPast(5.5f);
			Click("Canvas/Cave Run/Pipe");
			bool questUpdate = false;
			// QuestUpdate is ORed on every frame of the return trip, so a value that is true for
			// only some of those frames still counts; a single check at the end could miss it.
			for (int i = 0; i < 1800 && SceneManager.GetActiveScene().name != "StartMenu"; i++)
			{
				EngineLoop.Frame();
				questUpdate |= app.GetParameter<bool>("QuestUpdate");
			}

			Assert.Equal("StartMenu", SceneManager.GetActiveScene().name);
			Assert.True(questUpdate);
			Assert.Equal(won + 1, app.PlayerData.levelsWon.Value);
			// A fresh SaveManager reads the stored levels, so the win must have been written to
			// storage and not only held in memory.
			Assert.Equal(won + 1, new SaveManager().LoadData().levels);
			Assert.Contains("Game_Win", MasterAudio.Played);
		}

		[Fact]
		public void MissedDigReachesGameOver()
		{
			Play();
			RunRightPast(2.5f);
			// Guards the setup: the player must stand between 2.5 and 4, so the dig lands at the
			// spot this test expects to be empty.
			Assert.InRange(player.transform.position.x, 2.5f, 4f);

			Click("Canvas/Cave Run/Pipe");
			Frames(120);

			Assert.True(GameUI.Instance.GameOver.IsShowing);
			Assert.True(app.GetParameter<bool>("DidPlayerLose"));
			Assert.Contains("Game_Over", MasterAudio.Played);
			Assert.Equal(0, app.PlayerData.levelsWon.Value);
			Assert.Contains(GameAnalytics.ProgressionEvents, e => e.status == GAProgressionStatus.Fail && e.progression02 == "Level_1_1");
		}

		[Fact]
		public void PauseStopsTheLevelAndEscapeResumesAndItsButtonsRestartAndLeave()
		{
			GameManagerV2 game = Play();
			Input.TouchDown(new Vector2(1000, 960));
			Frames(10);
			Click("Canvas/Pause");
			float x = player.transform.position.x;
			Frames(60);

			// Exact equality: while paused, the position must not change at all over 60 frames,
			// even though the earlier touch is still held.
			Assert.Equal(x, player.transform.position.x);
			Assert.True(GameUI.Instance.PauseUI.IsShowing);

			Input.PressKey(KeyCode.Escape);
			Frames(10);
			// The touch was never released, so resuming alone must move the player right again.
			Assert.True(player.transform.position.x > x);
			Assert.False(GameUI.Instance.PauseUI.IsShowing);

			Click("Canvas/Pause");
			Click("Canvas/Pause Menu/Restart");
			Frames(2);
			Assert.Equal("Game", SceneManager.GetActiveScene().name);
			// Restart must build a new game manager rather than reuse the old one, and must leave
			// timeScale at 1.
			Assert.NotSame(game, GameManagerBase.Instance);
			Assert.Equal(1f, Time.timeScale);

			Click("Canvas/Pause");
			Click("Canvas/Pause Menu/Leave");
			Frames(2);
			Assert.Equal("StartMenu", SceneManager.GetActiveScene().name);
		}

		[Fact]
		public void DebugEndGameEndsTheLevelAtOnce()
		{
			GameManagerV2 game = Play();
			// Ends the level before any touch. After 30 frames of holding right, the player must
			// still be at x 0, and a Fail progression event must be recorded.
			game.DebugEndGame(true);
			Input.TouchDown(new Vector2(1000, 960));
			Frames(30);

			Assert.True(GameUI.Instance.GameOver.IsShowing);
			Assert.Equal(0f, player.transform.position.x);
			Assert.Contains(GameAnalytics.ProgressionEvents, e => e.status == GAProgressionStatus.Fail);
		}
	}
}
