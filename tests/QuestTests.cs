/*
 * Checks quest progress, achievements and reminders. Boot(levels) writes levelsWon, 5 continue
 * tokens and the finished tutorial into the save before calling the base Boot. WinLevel then
 * presses Play, waits for Game, ends the level at once as a win with DebugEndGame(false), and
 * waits for StartMenu. The tests read the outcome from Social's achievements, the notification
 * Manager's scheduled list, the rating prompts started and the captured log.
 */
using System.Linq;
using Brinonor.OilHunt2;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityToolbag;
using UTNotifications;
using Xunit;

namespace Tests
{
	public class QuestTests : GameTest
	{
		/// <summary>Boots with that many levels won, 5 tokens and the tutorial done.</summary>
		static AppManager Boot(int levels)
		{
			SaveManager save = new SaveManager();
			PlayerValues values = save.LoadData();
			values.levels = levels;
			values.continueTokens = 5;
			save.SaveData(values);
			save.SetValue("TutorialComplete", true);
			AppManager app = Boot();
			Frames(10);
			return app;
		}

		/// <summary>Plays the next level from the menu's Play, ends it as a win and waits for the menu.</summary>
		static AppManager WinLevel(int levels)
		{
			AppManager app = Boot(levels);
			Click("Canvas/Buttons/Play");
			for (int i = 0; i < 1200 && SceneManager.GetActiveScene().name != "Game"; i++)
			{
				EngineLoop.Frame();
			}
			Frames(300);
			// false is the win case, unlike DebugEndGame(true) in LevelTests, which leads to game
			// over.
			GameManagerBase.Instance.DebugEndGame(false);
			// Allows up to 1800 frames for the return to the menu, then 2 more once StartMenu is
			// active.
			for (int i = 0; i < 1800 && SceneManager.GetActiveScene().name != "StartMenu"; i++)
			{
				EngineLoop.Frame();
			}
			Frames(2);
			return app;
		}

		[Fact]
		public void WonLevelAchievesTheQuestRewardsAndReportsItThenShowsTheNextQuest()
		{
			Social.SignInResult = true;
			Social.Achievements["achievement_lighthouse"] = false;
			// Starting from 1 win, this win makes 2, which achieves the Lighthouse quest and adds
			// one token: 5 + 1 = 6, both in memory and in the save.
			AppManager app = WinLevel(1);

			Assert.Equal(2, app.PlayerData.levelsWon.Value);
			Assert.Equal("Lighthouse", app.Quests.QuestAchieved.id);
			Assert.True("World/Lighthouse".FindByScenePath().activeSelf);
			Assert.False("World/Harbour".FindByScenePath().activeSelf);
			Assert.Equal(6, app.PlayerData.continueTokenCount.Value);
			Assert.Equal(6, new SaveManager().LoadData().continueTokens);
			// Just after the menu loads, the quest view still shows the previous quest at 1/2. The
			// reward panel and the next quest's text appear only after the 600 frames below.
			Assert.Equal("Win 1 more levels in the Beach to unlock the Lighthouse", Text("Canvas/Quests/In Progress/Next Unlock"));
			Assert.Equal("1/2", Text("Canvas/Quests/In Progress/Counter"));
			Assert.False(app.RewardPanel.IsShowing);
			// Within 10 frames, the achievement must be reported and a notification with id 2
			// naming the Harbour scheduled, while the reward panel is still hidden.
			Frames(10);
			Assert.True(Social.Achievements["achievement_lighthouse"]);
			Assert.Contains("the Harbour", Manager.Instance.Notifications.Single(n => n.id == 2).text);

			Frames(600);
			Assert.True(app.RewardPanel.IsShowing);
			Assert.Equal("You restored the Lighthouse, the light shines again!", Text("App Manager/Canvas/Reward/Main"));
			Assert.Equal("+1 caps", Text("App Manager/Canvas/Reward/Count"));
			Assert.Equal("Quest 2: 0 of 3 levels won to unlock the Harbour", Text("Canvas/Quests/In Progress/Next Unlock"));
			Assert.Equal("the Beach", Text("Canvas/Quests/In Progress/Area"));
			Assert.Equal("0/3", Text("Canvas/Quests/In Progress/Counter"));
			Assert.Equal("2", Text("Canvas/Quests/In Progress/Mission"));
			// No rating prompt is started at this quest.
			Assert.Empty(MobileNativeRateUs.Started);
		}

		[Fact]
		public void LastQuestAsksForARatingAndShowsTheCompletedView()
		{
			Social.SignInResult = true;
			// Starting from 4 wins, this win completes the Harbour, which must trigger the rating
			// prompt and the completed quest view.
			AppManager app = WinLevel(4);
			Frames(600);

			MobileNativeRateUs rating = MobileNativeRateUs.Started.Single();
			Assert.Equal("Enjoying the game?", rating.title);
			Assert.Equal("Please leave a rating in the store.", rating.message);
			// The prompt's outcome is read from the console output captured in log.
			Assert.Contains("User response to prompt: DECLINED", log.ToString());
			Assert.Equal("You completed the Harbour!", Text("App Manager/Canvas/Reward/Main"));
			Assert.True("Canvas/Quests/Complete".FindByScenePath().activeSelf);
			Assert.False("Canvas/Quests/In Progress".FindByScenePath().activeSelf);
			// The platform lists no such achievement: the report is tried reportRetryLimit more times.
			Assert.Contains("Try: 3, Id: achievement_harbour", log.ToString());
			Assert.DoesNotContain("Try: 4", log.ToString());

			// Back on the menu with no quest update to step through: the completed view at once.
			SceneManager.LoadScene("StartMenu");
			Frames(2);
			Assert.True("Canvas/Quests/Complete".FindByScenePath().activeSelf);
			Assert.False("Canvas/Quests/In Progress".FindByScenePath().activeSelf);
		}

		[Fact]
		public void AchievementsButtonSignsInReportsWonQuestsAndOpensTheView()
		{
			Social.Achievements["achievement_lighthouse"] = false;
			Social.Achievements["achievement_harbour"] = false;
			AppManager app = Boot(2);
			// Still signed out after boot. Setting SignInResult before pressing the button lets
			// the sign-in succeed.
			Assert.False(app.Social.IsAuthenticated);

			Social.SignInResult = true;
			Click("Canvas/Buttons/Popup/Open");
			Frames(30);
			Click("Canvas/Buttons/Popup/Menu/Achievements");
			Frames(10);

			Assert.True(app.Social.IsAuthenticated);
			Assert.Equal(1, Social.AchievementsShown);
			// With 2 levels won, only the Lighthouse is reported; the Harbour stays false.
			Assert.True(Social.Achievements["achievement_lighthouse"]);
			Assert.False(Social.Achievements["achievement_harbour"]);
		}

		[Fact]
		public void ReminderIsScheduledFromTheSecondLevelAndTheToggleCancelsIt()
		{
			AppManager app = Boot(2);
			// With 2 levels won there must be exactly one reminder, id 2, repeating every 24 ×
			// 3600 = 86400 seconds.
			Manager.Scheduled reminder = Manager.Instance.Notifications.Single();
			Assert.Equal(2, reminder.id);
			Assert.Equal("The oil is waiting", reminder.title);
			Assert.Contains("the Harbour", reminder.text);
			Assert.Equal(24 * 3600, reminder.intervalSeconds);

			Manager.Instance.Badge = 3;
			// Losing focus must clear the badge from 3 to 0.
			EngineLoop.Focus(false);
			Assert.Equal(0, Manager.Instance.Badge);

			// The Notifications slider is set to 0 right after Settings opens. Its change event
			// runs on assignment, so the empty list and the saved flag are checked without
			// stepping a frame.
			Click("Canvas/Buttons/Settings");
			"Canvas/Settings/Notifications".FindByScenePath().GetComponent<Slider>().value = 0f;
			Assert.Empty(Manager.Instance.Notifications);
			Assert.False(new SaveManager().LoadData().notifications);
		}
	}
}
