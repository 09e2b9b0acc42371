/*
 * Gives each test class a shared base that sets the GAME_DATA variable to a fresh temporary
 * folder, sends console output into a string writer, resets the engine loop and registers the
 * example builders before each test. Dispose resets the engine again, restores the console and
 * deletes the folder. The helpers step the loop frame by frame and click buttons or read texts by
 * scene path. Boot loads the Boot scene and steps until StartMenu is active.
 */
using System;
using System.IO;
using Brinonor.OilHunt2;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityToolbag;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// Each test starts from a reset engine, the example's builders and a fresh save folder.
	/// </summary>
	public abstract class GameTest : IDisposable
	{
		/// <summary>
		/// Each instance gets a new GUID in N format (32 hex digits, no dashes), and xUnit builds
		/// one instance per test, so every test has its own folder.
		/// </summary>
		protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		protected readonly StringWriter log = new StringWriter();
		/// <summary>
		/// Holds the original console writer so Dispose can put it back after the constructor
		/// redirects output into log.
		/// </summary>
		readonly TextWriter console = Console.Out;

		protected GameTest()
		{
			Environment.SetEnvironmentVariable("GAME_DATA", dataDir);
			Console.SetOut(log);
			EngineLoop.Reset();
			Example.Builders.Register();
		}

		public void Dispose()
		{
			EngineLoop.Reset();
			Console.SetOut(console);
			// Nothing here creates the folder, so it may not exist if the test saved nothing, and
			// Directory.Delete throws on a missing path. The recursive flag removes any files
			// inside.
			if (Directory.Exists(dataDir))
			{
				Directory.Delete(dataDir, true);
			}
		}

		protected static void Frames(int count)
		{
			for (int i = 0; i < count; i++)
			{
				EngineLoop.Frame();
			}
		}

		protected static void Click(string path)
		{
			path.FindByScenePath().GetComponent<Button>().Click();
		}

		protected static string Text(string path)
		{
			return path.FindByScenePath().GetComponent<TextMeshProUGUI>().text;
		}

		/// <summary>Loads the Boot scene and runs frames until the start menu is active.</summary>
		protected static AppManager Boot()
		{
			SceneManager.LoadScene("Boot");
			// Runs at most 600 frames. If the start menu never becomes active, the loop ends and
			// the Assert.Equal below fails with the actual scene name instead of hanging.
			for (int i = 0; i < 600 && SceneManager.GetActiveScene().name != "StartMenu"; i++)
			{
				EngineLoop.Frame();
			}
			Assert.Equal("StartMenu", SceneManager.GetActiveScene().name);
			return AppManager.Instance;
		}
	}
}
