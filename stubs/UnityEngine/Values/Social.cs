// Stand-in for UnityEngine (Social and UnityEngine.SocialPlatforms), not the real engine: the sign-in platform answers a frame later.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface IAchievement
	{
		string id { get; }
		bool completed { get; }
	}

	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine
{
	public static class Social
	{
		class LocalUser : ILocalUser
		{
			public void Authenticate(Action<bool> callback)
			{
				bool result = SignInResult;
				EngineLoop.Later(1, () => callback(result));
			}
		}

		class Achievement : IAchievement
		{
			public string id { get; set; }
			public bool completed { get; set; }
		}

		static readonly LocalUser user = new LocalUser();

		static Social()
		{
			EngineLoop.OnReset += () =>
			{
				SignInResult = false;
				Achievements.Clear();
				AchievementsShown = 0;
			};
		}

		// Stand-in only: what Authenticate answers (false, not signed in, unless a test sets it).
		public static bool SignInResult { get; set; }

		// Stand-in only: the achievements the platform holds for the game, by id, and whether each is complete
		// (none unless a test adds them). A report of an id not listed fails.
		public static readonly Dictionary<string, bool> Achievements = new Dictionary<string, bool>();

		// Stand-in only: how often the achievements view was opened.
		public static int AchievementsShown { get; private set; }

		public static ILocalUser localUser { get { return user; } }

		public static void LoadAchievements(Action<IAchievement[]> callback)
		{
			IAchievement[] list = Achievements.Select(a => (IAchievement)new Achievement { id = a.Key, completed = a.Value }).ToArray();
			EngineLoop.Later(1, () => callback(list));
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			bool known = Achievements.ContainsKey(achievementID);
			if (known && progress >= 100.0)
				Achievements[achievementID] = true;
			EngineLoop.Later(1, () => callback(known));
		}

		public static void ShowAchievementsUI()
		{
			AchievementsShown++;
		}
	}
}
