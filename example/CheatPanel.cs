using Brinonor.OilHunt2.Cheats;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Example.Builders;

namespace Example
{
	/// <summary>
	/// The cheat panel of the StartMenu and Game scenes: the menu's root and the game's root, hidden
	/// until fingers touch the screen's corners.
	/// </summary>
	public static class CheatPanel
	{
		public static void Build()
		{
			CheatListener cheats = new GameObject("Cheats", typeof(Canvas), typeof(CheatListener)).GetComponent<CheatListener>();
			GameObject start = Child(cheats.transform, "Start");
			Set(cheats, "rootStart", start);
			Set(cheats, "lvlInput", Child(start.transform, "Level", typeof(TMP_InputField)).GetComponent<TMP_InputField>());
			CheatButton(start, "Level -1", () => cheats.AddPlayerLevel(-1));
			CheatButton(start, "Level +1", () => cheats.AddPlayerLevel(1));
			CheatButton(start, "Set Level", cheats.SetPlayerLevel);
			CheatButton(start, "Clear Save", cheats.ClearPersistentSave);
			CheatButton(start, "Close", cheats.CloseCheats);

			GameObject game = Child(cheats.transform, "Game");
			Set(cheats, "rootGame", game);
			Set(cheats, "levelSlider", Child(game.transform, "Oil", typeof(Slider)).GetComponent<Slider>());
			Set(cheats, "levelInput", Child(game.transform, "Oil Ratio", typeof(InputField)).GetComponent<InputField>());
			CheatButton(game, "Win", () => cheats.DebugGameEnd(false));
			CheatButton(game, "Lose", () => cheats.DebugGameEnd(true));
			CheatButton(game, "Close", cheats.CloseCheats);
		}

		static void CheatButton(GameObject root, string name, UnityAction onClick)
		{
			Child(root.transform, name, typeof(Button)).GetComponent<Button>().onClick.AddListener(onClick);
		}
	}
}
