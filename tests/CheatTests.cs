/*
 * Opens the cheat panels with multi-finger touches and checks what their controls change. In the
 * start menu, fingers at the bottom-left and top-right corners open Cheats/Start; its level field
 * is capped at 5, saved, and it decides whether the harbour shows. After Play reaches the Game
 * scene, fingers on all four corners open the game cheats. These set the collected oil from a
 * slider or a ratio and can win the level, which ends back in StartMenu.
 */
using Brinonor.OilHunt2;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityToolbag;
using Xunit;

namespace Tests
{
	public class CheatTests : GameTest
	{
		/// <summary>Puts a finger down at each point for a frame, then lifts them all.</summary>
		static void Touch(params Vector2[] points)
		{
			foreach (Vector2 point in points)
			{
				Input.TouchDown(point);
			}
			Frames(1);
			Input.ReleaseAll();
		}

		static T Find<T>(string path)
		{
			return path.FindByScenePath().GetComponent<T>();
		}

		[Fact]
		public void CornerGestureOpensMenuCheatsWhoseLevelIsClampedSavedAndShown()
		{
			new SaveManager().SetValue("TutorialComplete", true);
			AppManager app = Boot();
			Frames(2);
			GameObject root = "Cheats/Start".FindByScenePath();
			// Bottom-left plus the screen centre leaves the panel closed; bottom-left plus
			// top-right opens it, so the second finger has to be in the far corner.
			Touch(new Vector2(10, 10), new Vector2(540, 960));
			Assert.False(root.activeSelf);
			Touch(new Vector2(10, 10), new Vector2(1070, 1910));
			Assert.True(root.activeSelf);

			TMP_InputField level = Find<TMP_InputField>("Cheats/Start/Level");
			Assert.Equal("0", level.text);
			// 99 is clamped to 5, which the field shows and the save holds, and the harbour
			// appears. One level less (4) hides the harbour again.
			level.text = "99";
			Click("Cheats/Start/Set Level");
			Assert.Equal("5", level.text);
			Assert.Equal(5, new SaveManager().LoadData().levels);
			Assert.True("World/Harbour".FindByScenePath().activeSelf);
			Click("Cheats/Start/Level -1");
			Assert.Equal(4, app.PlayerData.levelsWon.Value);
			Assert.False("World/Harbour".FindByScenePath().activeSelf);
		}

		[Fact]
		public void GameCheatsSetTheOilAndEndTheLevel()
		{
			new SaveManager().SetValue("TutorialComplete", true);
			AppManager app = Boot();
			Frames(2);
			Click("Canvas/Buttons/Play");
			for (int i = 0; i < 1200 && SceneManager.GetActiveScene().name != "Game"; i++)
			{
				EngineLoop.Frame();
			}
			// The game cheats are opened only after the scene change and 300 further frames.
			Frames(300);
			GameManagerV2 game = (GameManagerV2)GameManagerBase.Instance;
			Touch(new Vector2(0, 0), new Vector2(1080, 0), new Vector2(0, 1920), new Vector2(1080, 1920));

			Find<Slider>("Cheats/Game/Oil").value = 0.5f;
			// Collected oil follows the slider as a fraction of LevelOilGoal: 0.5 of a goal of 200
			// gives 100. The comparison is to 3 decimals.
			Assert.Equal(0.5f * game.LevelOilGoal, game.PlayerOilCollected.Value, 3);
			Find<InputField>("Cheats/Game/Oil Ratio").text = "0.25";
			Assert.Equal(0.25f * game.LevelOilGoal, game.PlayerOilCollected.Value, 3);

			Click("Cheats/Game/Win");
			Assert.Equal(1, app.PlayerData.levelsWon.Value);
			// A win counts one level, and the game returns to StartMenu within 1800 frames.
			for (int i = 0; i < 1800 && SceneManager.GetActiveScene().name != "StartMenu"; i++)
			{
				EngineLoop.Frame();
			}
			Assert.Equal("StartMenu", SceneManager.GetActiveScene().name);
		}
	}
}
