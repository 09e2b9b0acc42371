/*
 * Follows the boot path through GameTest's Boot and checks the results in the log, the analytics
 * stubs and the save. A first boot reaches the menu without loading the boot ad and sends the
 * FirstBoot event. A boot with firstBoot saved as false loads the ad. Disabled systems send no
 * analytics, and DataReset clears progress but keeps continue tokens.
 */
using System.Linq;
using Brinonor.OilHunt2;
using GameAnalyticsSDK;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class BootTests : GameTest
	{
		[Fact]
		public void FirstBootReachesTheMenuWithoutBootAd()
		{
			AppManager app = Boot();

			Assert.Contains("From boot True", log.ToString());
			Assert.False(app.PlayerData.firstBoot);
			// Read through a new SaveManager, so firstBoot must have been saved as false, not only
			// set in memory.
			Assert.False(new SaveManager().LoadData().firstBoot);
			Assert.Contains(GameAnalytics.DesignEvents, e => e.eventName == "GameLoad.FirstBoot");
			Assert.DoesNotContain("Ad load returned", log.ToString());
		}

		[Fact]
		public void LaterBootShowsTheBootAd()
		{
			SaveManager save = new SaveManager();
			PlayerValues values = save.LoadData();
			values.firstBoot = false;
			save.SaveData(values);

			Boot();

			Assert.Contains("Ad load returned Ready", log.ToString());
			Assert.DoesNotContain(GameAnalytics.DesignEvents, e => e.eventName == "GameLoad.FirstBoot");
		}

		[Fact]
		public void DisabledSystemsSendNoAnalytics()
		{
			// Set on the prefab before Boot creates the app from it.
			Example.Builders.Set(EngineLoop.Prefabs["App Manager"].GetComponent<AppManager>(), "disableSystems", true);

			Boot();

			Assert.Empty(GameAnalytics.DesignEvents);
			Assert.Empty(GameAnalytics.CustomDimensions01);
		}

		[Fact]
		public void DataResetKeepsPersistentValuesAndClearsProgress()
		{
			AppManager app = Boot();
			app.PlayerData.levelsWon.Value = 4;
			app.PlayerData.continueTokenCount.Value = 9;
			app.PlayerData.hasFirstLoss = true;
			app.DataSave();

			// DataReset clears levels and hasFirstLoss, but the 9 continue tokens and firstBoot
			// false remain, both in the save and in PlayerData.
			app.DataReset();

			PlayerValues saved = new SaveManager().LoadData();
			Assert.Equal(0, saved.levels);
			Assert.False(saved.hasFirstLoss);
			Assert.Equal(9, saved.continueTokens);
			Assert.False(saved.firstBoot);
			Assert.Equal(0, app.PlayerData.levelsWon.Value);
			Assert.Equal(9, app.PlayerData.continueTokenCount.Value);
		}
	}
}
