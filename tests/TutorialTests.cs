/*
 * Drives the game through its tutorial using simulated clicks, touches and single engine frames,
 * asserting on active scenes, visible objects, played sounds and saved values. PlayLevel and
 * WaitFor chain the menu-to-level-to-menu path that all three tests share. The tests cover a first
 * run that is won, a lost level that keeps the tutorial pending, and a replay started from the
 * popup menu, which must not count a won level.
 */
using System.Linq;
using Brinonor.OilHunt2;
using Brinonor.OilHunt2.Tutorial;
using DarkTonic.MasterAudio;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityToolbag;
using Xunit;

namespace Tests
{
	public class TutorialTests : GameTest
	{
		const string Dialogue = "Tutorial(Clone)/Canvas/Dialogue";

		/// <summary>
		/// A path that resolves to no object counts as inactive, so callers can test for absence
		/// without a null check.
		/// </summary>
		static bool Active(string path)
		{
			GameObject go = path.FindByScenePath();
			return go != null && go.activeInHierarchy;
		}

		/// <summary>
		/// Gives up after 2400 frames; the assert then fails with both scene names instead of
		/// hanging.
		/// </summary>
		static void WaitFor(string scene)
		{
			for (int i = 0; i < 2400 && SceneManager.GetActiveScene().name != scene; i++)
			{
				EngineLoop.Frame();
			}
			Assert.Equal(scene, SceneManager.GetActiveScene().name);
		}

		/// <summary>The menu's Play, then in the level: digs the first cave, runs right past x and digs again.</summary>
		static void PlayLevel(float x)
		{
			Click("Canvas/Buttons/Play");
			Assert.False(Active(Dialogue));
			WaitFor("Game");
			Frames(300);
			Click("Canvas/Cave Run/Pipe");
			Frames(480);
			// First throws if no scene root carries a PlayerCatcher.
			PlayerCatcher player = EngineLoop.SceneRoots().Select(g => g.GetComponent<PlayerCatcher>()).First(p => p != null);
			// Holds a touch until the player passes x or 300 frames elapse; the tests use 5.5 for
			// a won level and 2.5 for a lost one.
			Input.TouchDown(new Vector2(1000, 960));
			for (int i = 0; i < 300 && player.transform.position.x < x; i++)
			{
				EngineLoop.Frame();
			}
			Input.ReleaseAll();
			Frames(60);
			Click("Canvas/Cave Run/Pipe");
		}

		/// <summary>The bubble asks to play and the play button is the only one, ready to press.</summary>
		static void AssertMenuStep()
		{
			Assert.True(Active(Dialogue));
			Assert.StartsWith("The island is out of oil!", Text(Dialogue + "/Bubble/Label"));
			// Play must be visible and the button group must also accept input.
			Assert.True(Active("Canvas/Buttons/Play") && StartMenu.Instance.UI.ButtonGroup.interactable);
			Assert.False(Active("Canvas/Buttons/Settings") || Active("Canvas/Buttons/Store") || Active("Canvas/Buttons/Popup"));
		}

		[Fact]
		public void FirstStartRunsTheTutorialUntilTheLevelIsWon()
		{
			AppManager app = Boot();
			Frames(2);
			Assert.True(app.InTutorial && TutorialSystem.IsRunning);
			AssertMenuStep();

			PlayLevel(5.5f);
			Assert.Equal("Drill into the caves and catch enough oil to fill the balloon", Text("Tutorial(Clone)/Canvas/Notification/Label"));
			// Steps up to 1200 frames until the completion sound is recorded.
			for (int i = 0; i < 1200 && !MasterAudio.Played.Contains("Tutorial_Complete"); i++)
			{
				EngineLoop.Frame();
			}
			// The level has ended won and counted, the tutorial not yet.
			Assert.True(TutorialSystem.IsRunning);
			Assert.Equal(1, app.PlayerData.levelsWon.Value);

			WaitFor("StartMenu");
			Frames(400);
			Assert.False(app.InTutorial || TutorialSystem.IsRunning);
			Assert.Null("Tutorial(Clone)".FindByScenePath());
			Assert.True(new SaveManager().GetValue("TutorialComplete", false));
			Assert.Equal(1, new SaveManager().LoadData().levels);
			Assert.True(Active("Canvas/Buttons/Settings"));

			// Resetting the engine and booting again simulates a fresh start that keeps the saved
			// data, so the tutorial must not restart.
			EngineLoop.Reset();
			Example.Builders.Register();
			app = Boot();
			Frames(2);
			Assert.False(app.InTutorial);
			Assert.Null("Tutorial(Clone)".FindByScenePath());
		}

		[Fact]
		public void LostLevelKeepsTheTutorialRunning()
		{
			AppManager app = Boot();
			Frames(2);
			PlayLevel(2.5f);
			Frames(120);
			// Closing the reward and skipping the continue offer leads to the game-over screen.
			Click("App Manager/Canvas/Reward/Close");
			Frames(2);
			Click("Canvas/Continue/Skip");
			Frames(30);
			Assert.Contains("Tutorial_Incomplete", MasterAudio.Played);

			Click("Canvas/Game Over/Buttons/Menu");
			WaitFor("StartMenu");
			Frames(2);
			// The balloon lands first.
			Assert.False(Active("Canvas/Buttons/Play") || Active(Dialogue));
			Frames(60);
			Assert.True(app.InTutorial && TutorialSystem.IsRunning);
			AssertMenuStep();
			Assert.False(new SaveManager().GetValue("TutorialComplete", false));
		}

		[Fact]
		public void TutorialButtonStartsItAgainAndAWonReplayCountsNoLevel()
		{
			// Marking the tutorial complete first makes the boot skip it, so only the popup button
			// can start it.
			new SaveManager().SetValue("TutorialComplete", true);
			AppManager app = Boot();
			Frames(2);
			Assert.False(app.InTutorial);
			Click("Canvas/Buttons/Popup/Open");
			Frames(30);
			Click("Canvas/Buttons/Popup/Menu/Tutorial");
			Frames(2);
			Assert.True(app.InTutorial);
			AssertMenuStep();

			PlayLevel(5.5f);
			WaitFor("StartMenu");
			Assert.False(app.InTutorial || TutorialSystem.IsRunning);
			// A won replay leaves the level count at zero, both in memory and in the save.
			Assert.Equal(0, app.PlayerData.levelsWon.Value);
			Assert.Equal(0, new SaveManager().LoadData().levels);
		}
	}
}
