/*
 * Derives quest progress from the player's count of won levels. Setup builds a table of
 * OverworldSettings quests in their listed order, where each quest's requirement is the running
 * total of completeCount. It then rechecks the table on every change of levelsWon. CheckQuests
 * updates each entry in place, selects the first uncompleted quest as NextQuest, and sets
 * QuestAchieved when the count lands exactly on the previous next-quest requirement. It also
 * snapshots that quest's state as PrevQuestInfo. Lookups return false, -1 or null for unknown ids.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;

namespace Brinonor.OilHunt2
{
	public class QuestManager
	{
		private int lastPlayerLevel;
		private int currentPlayerLevel;

		readonly List<string> questIds = new List<string>();
		readonly Dictionary<string, QuestInfo> questInfo = new Dictionary<string, QuestInfo>();

		public OverworldSettings.QuestData NextQuest { get; protected set; }
		public int NextQuestRequirement { get; protected set; }
		public QuestInfo PrevQuestInfo { get; protected set; }
		public OverworldSettings.QuestData QuestAchieved { get; protected set; }
		public bool AllComplete { get; protected set; }
		public int MaxLevelRequirement { get; protected set; }
		public List<string> QuestIds { get { return questIds; } }


		public class QuestInfo
		{
			public bool isCompleted;
			public int questNumber;
			public int levelRequirement;
			public int levelCount;
			public int playerCount;
			public string worldId;
			public OverworldSettings.QuestData data;

			public QuestInfo()
			{
			}

			public QuestInfo(QuestInfo other)
			{
				this.questNumber = other.questNumber;
				this.isCompleted = other.isCompleted;
				this.levelRequirement = other.levelRequirement;
				this.levelCount = other.levelCount;
				this.playerCount = other.playerCount;
				this.worldId = other.worldId;
				this.data = other.data;
			}
		}

		/// <summary>
		/// currentPlayerLevel is seeded before the first check, so the next call shifts it into
		/// lastPlayerLevel.
		/// </summary>
		public void Setup(AppManager app)
		{
			this.currentPlayerLevel = app.PlayerData.levelsWon.Value;
			BuildQuestInfo();
			CheckQuests(currentPlayerLevel);
			app.PlayerData.levelsWon
				.TakeUntilDestroy(app.gameObject)
				.Subscribe(this.CheckQuests);
		}

		void BuildQuestInfo()
		{
			this.questInfo.Clear();
			this.questIds.Clear();

			var settings = OverworldSettings.Instance;
			int levelTotal = 0;
			int questNumber = 1;
			foreach (var questData in settings.quests)
			{
				// The world is looked up with the level total from before this quest, i.e. the
				// quest's first level. For completeCounts 3 and 4, the requirements are 3 and 7,
				// and the second quest's world comes from level 3.
				var world = settings.GetWorldForLevel(levelTotal, 0);
				levelTotal += questData.completeCount;
				
				this.questInfo.Add(questData.id, new QuestInfo
				{
					questNumber = questNumber,
					isCompleted = false,
					levelRequirement = levelTotal,
					levelCount = questData.completeCount,
					worldId = world.id,
					data = questData
				});

				this.questIds.Add(questData.id);
				questNumber++;
			}

			MaxLevelRequirement = levelTotal;
		}

		void CheckQuests(int playerLevel)
		{
			// A copy is needed because the QuestInfo objects are classes updated in place below; a
			// plain reference would show the new state.
			if (lastPlayerLevel != playerLevel)
			{
				if (this.NextQuest != null)
					this.PrevQuestInfo = new QuestInfo(this.questInfo[NextQuest.id]);
			}
			lastPlayerLevel = currentPlayerLevel;
			currentPlayerLevel = playerLevel;

			// NextQuestRequirement is still the value from the previous call here. With
			// requirement 7, a change from 6 to 7 sets QuestAchieved, while a jump from 6 to 8
			// does not.
			if (this.NextQuestRequirement == playerLevel && this.NextQuest != null)
			{
				this.QuestAchieved = this.NextQuest;
				Debug.LogFormat("Quest achieved: {0}", this.QuestAchieved.id);	
			}
			else
			{
				this.QuestAchieved = null;
			}

			bool nextQuestFound = true;
			bool complete = true;

			foreach (var i in questIds)
			{
				var questInfo = this.questInfo[i];
				questInfo.isCompleted = playerLevel >= questInfo.levelRequirement;
				// Subtracting the levels before the quest gives progress within it. With
				// requirement 7 and count 4, level 5 gives 5 - 3 = 2 of 4.
				questInfo.playerCount = playerLevel - (questInfo.levelRequirement - questInfo.levelCount);
				// Clamp keeps earlier quests at their count and later ones at 0.
				questInfo.playerCount = Mathf.Clamp(questInfo.playerCount, 0, questInfo.levelCount);

				// nextQuestFound is true for the first quest or after a completed one. Because
				// requirements only grow, this picks the first uncompleted quest.
				if (!questInfo.isCompleted && nextQuestFound)
				{
					this.NextQuest = questInfo.data;
					this.NextQuestRequirement = questInfo.levelRequirement;
				}

				this.questInfo[i] = questInfo;
				nextQuestFound = questInfo.isCompleted;
				// AllComplete is true only if every quest passed its requirement; an empty quest
				// list counts as complete.
				complete &= questInfo.isCompleted;
			}

			this.AllComplete = complete;

		}

		public bool IsQuestWon(string id)
		{
			if (!this.questInfo.ContainsKey(id))
				return false;

			return this.questInfo[id].isCompleted;
		}

		/// <summary>
		/// -1 marks an unknown id, since real requirements are never negative.
		/// </summary>
		public int GetQuestLevel(string id)
		{
			if (!this.questInfo.ContainsKey(id))
				return -1;

			return questInfo[id].levelRequirement;
		}

		public QuestInfo GetQuestInfo(string id)
		{
			if (!this.questInfo.ContainsKey(id))
				return null;

			return this.questInfo[id];
		}

	}
}
