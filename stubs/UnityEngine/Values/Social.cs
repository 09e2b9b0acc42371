// Stand-in for UnityEngine (Social and UnityEngine.SocialPlatforms), not the real engine: the sign-in platform answers a frame later.
using System;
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
				EngineLoop.Later(1, () => callback(SignInResult));
			}
		}

		static readonly LocalUser user = new LocalUser();

		static Social()
		{
			EngineLoop.OnReset += () => SignInResult = false;
		}

		// Stand-in only: what Authenticate answers (false, not signed in, unless a test sets it).
		public static bool SignInResult { get; set; }

		public static ILocalUser localUser { get { return user; } }

		public static void LoadAchievements(Action<IAchievement[]> callback)
		{
			EngineLoop.Later(1, () => callback(new IAchievement[0]));
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			EngineLoop.Later(1, () => callback(true));
		}

		public static void ShowAchievementsUI()
		{
		}
	}
}
