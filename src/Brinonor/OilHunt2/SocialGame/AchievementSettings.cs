/*
 * Asset that maps quest ids to achievement ids, loaded on first use from a Resources asset named
 * AchievementSettings and cached in a static field.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Brinonor.OilHunt2.SocialGame
{
	public class AchievementSettings : ScriptableObject
	{
		private static AchievementSettings _instance;

		public List<QuestAchievement> achievements = new List<QuestAchievement>();

		public static AchievementSettings Instance
		{
			get
			{
				// While the load returns null, each access tries it again.
				if (_instance == null)
				{
					_instance = Resources.Load<AchievementSettings>("AchievementSettings");
				}
				return _instance;
			}
		}

		/// <summary>
		/// Quest id to achievement id.
		/// </summary>
		public Dictionary<string, string> GetQuestAchievementTable()
		{
			Dictionary<string, string> table = new Dictionary<string, string>();
			foreach (QuestAchievement a in achievements)
			{
				// The indexer overwrites, so when two entries share a quest id the later one wins.
				table[a.questId] = a.achievementId;
			}
			return table;
		}

		[System.Serializable]
		public class QuestAchievement
		{
			public string questId;
			public string achievementId;
		}
	}
}
