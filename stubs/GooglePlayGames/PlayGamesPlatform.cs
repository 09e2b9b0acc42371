// Stand-in for Google Play Games (namespace GooglePlayGames), not the real SDK: Activate makes the platform instance; sign-in goes through the engine stand-in's Social.
using UnityEngine;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		static PlayGamesPlatform()
		{
			EngineLoop.OnReset += () => Instance = null;
		}

		public static PlayGamesPlatform Instance { get; private set; }

		public static PlayGamesPlatform Activate()
		{
			return Instance ?? (Instance = new PlayGamesPlatform());
		}
	}
}
