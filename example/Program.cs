using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using UnityToolbag;

namespace Example
{
	/// <summary>
	/// The start: does the engine's part. Registers the prefabs and scenes, loads the first scene,
	/// then runs the commands read from standard input, one a line.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			Builders.Register();
			SceneManager.LoadScene(args.Length > 0 ? args[0] : "Boot");
			EngineLoop.Frame();

			string line;
			while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null)
			{
				Run(line.Trim());
			}
			return 0;
		}

		static void Run(string line)
		{
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				return;
			}

			switch (words[0])
			{
			case "frames":
				int count = int.Parse(words[1], CultureInfo.InvariantCulture);
				for (int i = 0; i < count && !EngineLoop.QuitRequested; i++)
				{
					EngineLoop.Frame();
				}
				break;
			case "touch":
				Input.TouchDown(new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture)));
				break;
			case "release":
				Input.ReleaseAll();
				break;
			case "click":
				Button button = line.Substring(6).Trim().FindByScenePath()?.GetComponent<Button>();
				if (button == null)
				{
					Console.WriteLine("No button at " + line.Substring(6).Trim());
				}
				else
				{
					button.Click();
				}
				break;
			case "set":
				Set(line.Substring(4, Math.Max(line.LastIndexOf(' ') - 4, 0)).Trim(), words[words.Length - 1]);
				break;
			case "key":
				Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
				break;
			case "screen":
				PrintScreen();
				break;
			case "quit":
				Application.Quit();
				break;
			default:
				Console.WriteLine("Unknown command: " + words[0]);
				break;
			}
		}

		/// <summary>What a finger does: sets the Slider's value or the input field's text, so that its change event runs.</summary>
		static void Set(string path, string value)
		{
			GameObject target = path.FindByScenePath();
			float number;
			if (target?.GetComponent<Slider>() != null && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
			{
				target.GetComponent<Slider>().value = number;
			}
			else if (target?.GetComponent<InputField>() != null)
			{
				target.GetComponent<InputField>().text = value;
			}
			else if (target?.GetComponent<TMP_InputField>() != null)
			{
				target.GetComponent<TMP_InputField>().text = value;
			}
			else
			{
				Console.WriteLine("No slider or field for " + value + " at " + path);
			}
		}

		static void PrintScreen()
		{
			foreach (GameObject root in EngineLoop.SceneRoots().ToList())
			{
				foreach (TMP_Text text in root.GetComponentsInChildren<TMP_Text>(false))
				{
					Console.WriteLine("text   " + Builders.PathOf(text.transform) + ": " + text.text);
				}
				foreach (Text text in root.GetComponentsInChildren<Text>(false))
				{
					Console.WriteLine("text   " + Builders.PathOf(text.transform) + ": " + text.text);
				}
				foreach (Slider slider in root.GetComponentsInChildren<Slider>(false))
				{
					Console.WriteLine("slider " + Builders.PathOf(slider.transform) + ": " + slider.value.ToString(CultureInfo.InvariantCulture));
				}
				foreach (InputField field in root.GetComponentsInChildren<InputField>(false))
				{
					Console.WriteLine("field  " + Builders.PathOf(field.transform) + ": " + field.text);
				}
				foreach (TMP_InputField field in root.GetComponentsInChildren<TMP_InputField>(false))
				{
					Console.WriteLine("field  " + Builders.PathOf(field.transform) + ": " + field.text);
				}
				foreach (Button button in root.GetComponentsInChildren<Button>(false))
				{
					Console.WriteLine("button " + Builders.PathOf(button.transform));
				}
			}
		}
	}
}
