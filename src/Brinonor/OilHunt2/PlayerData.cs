using System;
using UniRx;
using Brinonor.OilHunt2.Save;

namespace Brinonor.OilHunt2
{
	/// <summary>
	/// The player's live values. A fresh instance holds the same defaults as a first load of the
	/// save.
	/// </summary>
	public class PlayerData
	{
		public IntReactiveProperty levelsWon = new IntReactiveProperty(0);
		public IntReactiveProperty continueTokenCount = new IntReactiveProperty(25252525);
		public IntReactiveProperty oilFloodCount = new IntReactiveProperty();

		public BoolReactiveProperty sounds = new BoolReactiveProperty(true);
		public BoolReactiveProperty notifications = new BoolReactiveProperty(true);
		public BoolReactiveProperty forceTouch = new BoolReactiveProperty(false);

		public ButtonSide buttonSide = ButtonSide.NoSide;
		public int quests;
		public int oilFloodIndex;
		public bool firstBoot = true;
		public bool hasFirstLoss;

		public PlayerData()
		{
			oilFloodCount.Value = FloodSequence[0];
		}

		int[] FloodSequence
		{
			get { return GameSettings.Instance.party.oilFloodSequence; }
		}

		public PlayerValues Values
		{
			get
			{
				return new PlayerValues()
				{
					firstBoot = firstBoot,
					levels = levelsWon.Value,
					quests = quests,
					oilFloodCount = oilFloodCount.Value,
					oilFloodIndex = oilFloodIndex,
					continueTokens = continueTokenCount.Value,
					buttonSide = buttonSide.ToString(),
					sounds = sounds.Value,
					notifications = notifications.Value,
					forceTouch = forceTouch.Value,
					hasFirstLoss = hasFirstLoss,
				};
			}
			set
			{
				firstBoot = value.firstBoot;
				levelsWon.Value = value.levels;
				quests = value.quests;
				oilFloodCount.Value = value.oilFloodCount;
				oilFloodIndex = value.oilFloodIndex;
				continueTokenCount.Value = value.continueTokens;
				// An unknown name falls back to NoSide.
				Enum.TryParse<ButtonSide>(value.buttonSide, out buttonSide);
				sounds.Value = value.sounds;
				notifications.Value = value.notifications;
				forceTouch.Value = value.forceTouch;
				hasFirstLoss = value.hasFirstLoss;
			}
		}

		/// <summary>
		/// Resets only what the progress file holds; firstBoot, tokens and options survive.
		/// </summary>
		public void ResetPlayerValues()
		{
			levelsWon.Value = 0;
			quests = 0;
			oilFloodCount.Value = FloodSequence[0];
			oilFloodIndex = 0;
			hasFirstLoss = false;
		}

		/// <summary>
		/// The level to play next; once every level is won, a random one from the worlds' ends.
		/// </summary>
		public LevelData GetPlayLevel()
		{
			OverworldSettings world = OverworldSettings.Instance;
			if (levelsWon.Value >= world.LevelCount)
			{
				return world.GetRandomEndLevel();
			}
			return world.GetLevelDataForPlayerLevel(levelsWon.Value);
		}

		public void MarkLevelWin()
		{
			levelsWon.Value += 1;
		}

		/// <summary>
		/// Counts down to the next flood. On reaching 0 the counter moves to the next entry of the
		/// flood sequence (staying on the last one) and true is returned.
		/// </summary>
		public bool DecrementOilFloodCounter()
		{
			oilFloodCount.Value -= 1;
			if (oilFloodCount.Value > 0)
			{
				return false;
			}

			oilFloodIndex = Math.Min(oilFloodIndex + 1, FloodSequence.Length - 1);
			oilFloodCount.Value = FloodSequence[oilFloodIndex];
			return true;
		}
	}
}
