// Stand-in for UnityEngine (Application, RuntimePlatform, SystemInfo), not the real engine: a player build on Android.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		IPhonePlayer = 8,
		Android = 11
	}

	public static class Application
	{
		public static bool isEditor { get { return false; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static int targetFrameRate { get; set; }

		// The folder GAME_DATA names, else game-data under the system temp folder; created on read.
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_DATA");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Path.GetTempPath(), "game-data");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void Quit()
		{
			EngineLoop.RequestQuit();
		}
	}

	public static class SystemInfo
	{
		const string StandInModel = "Stand-in Device";

		static SystemInfo()
		{
			EngineLoop.OnReset += () => deviceModel = StandInModel;
		}

		// Stand-in only: the setter lets a test pick the device.
		public static string deviceModel { get; set; } = StandInModel;
		public static bool supportsImageEffects { get { return true; } }
	}
}
