/*
 * Checks saving and player data without loading a scene. Values round-trip through SaveManager
 * across an engine reset, GetValue writes a missing key's default when asked, the oil flood
 * counter walks its sequence, and the level to play follows levelsWon.
 */
using System.Collections.Generic;
using Brinonor.OilHunt2;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class SaveTests : GameTest
	{
		[Fact]
		public void PlayerValuesSurviveANewSaveSystem()
		{
			PlayerValues values = new PlayerValues()
			{
				firstBoot = false, sounds = false, notifications = false, forceTouch = true, hasFirstLoss = true,
				levels = 4, quests = 2, oilFloodCount = 1, oilFloodIndex = 2, continueTokens = 7, buttonSide = "Right",
			};
			PlayerData data = new PlayerData();
			data.Values = values;
			new SaveManager().SaveData(data.Values);

			// Resetting between the save and the load means the loaded values cannot come from the
			// engine state that did the saving.
			EngineLoop.Reset();
			PlayerData loaded = new PlayerData();
			loaded.Values = new SaveManager().LoadData();

			Assert.Equivalent(values, loaded.Values);
			Assert.Equal(4, loaded.levelsWon.Value);
		}

		[Fact]
		public void MissingKeyIsWrittenWithItsDefaultOnFirstRead()
		{
			SaveManager save = new SaveManager();

			// With the third argument true, the missing key is written with default 2, so a new
			// SaveManager reading it with default 0 still gets 2. With false, the same key yields
			// the default 0.
			Assert.Equal(2, save.GetValue<int>("AdTier", 2, true));
			Assert.Equal(2, new SaveManager().GetValue<int>("AdTier", 0, true));
			Assert.Equal(0, save.GetValue<int>("AdTier", 0, false));
		}

		[Fact]
		public void OilFloodCounterWalksTheSequenceAndStaysOnTheLast()
		{
			PlayerData data = new PlayerData();
			// Starts at 3. Three calls end in true at 5, five more end in true at 8, and from 8
			// the eighth call returns true, stays at 8, and keeps oilFloodIndex at 2.
			Assert.Equal(3, data.oilFloodCount.Value);

			Assert.False(data.DecrementOilFloodCounter());
			Assert.False(data.DecrementOilFloodCounter());
			Assert.True(data.DecrementOilFloodCounter());
			Assert.Equal(5, data.oilFloodCount.Value);

			for (int i = 0; i < 4; i++)
			{
				Assert.False(data.DecrementOilFloodCounter());
			}
			Assert.True(data.DecrementOilFloodCounter());
			Assert.Equal(8, data.oilFloodCount.Value);

			for (int i = 0; i < 7; i++)
			{
				data.DecrementOilFloodCounter();
			}
			Assert.True(data.DecrementOilFloodCounter());
			Assert.Equal(8, data.oilFloodCount.Value);
			Assert.Equal(2, data.Values.oilFloodIndex);
		}

		[Fact]
		public void PlayLevelFollowsLevelsWonThenPicksAnEndLevel()
		{
			PlayerData data = new PlayerData();
			data.levelsWon.Value = 2;
			// 2 wins give Level_1_3, and one more win gives Level_2_1.
			Assert.Equal("Level_1_3", data.GetPlayLevel().name);

			data.MarkLevelWin();
			Assert.Equal(3, data.levelsWon.Value);
			Assert.Equal("Level_2_1", data.GetPlayLevel().name);

			// With 6 wins the level is chosen among several, so 20 draws must yield more than one
			// distinct level.
			data.levelsWon.Value = 6;
			HashSet<LevelData> endLevels = new HashSet<LevelData>();
			for (int i = 0; i < 20; i++)
			{
				endLevels.Add(data.GetPlayLevel());
			}
			Assert.True(endLevels.Count > 1);
		}
	}
}
