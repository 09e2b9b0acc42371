// Stand-in for UnityEngine.Time, not the real engine: every frame is 1/60 s.
namespace UnityEngine
{
	public static class Time
	{
		static double scaled;
		static double unscaled;

		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;

		public static float time
		{
			get { return (float)scaled; }
		}

		public static float unscaledTime
		{
			get { return (float)unscaled; }
		}

		public static float realtimeSinceStartup
		{
			get { return (float)unscaled; }
		}

		internal static void Advance()
		{
			// Each frame is a fixed 1/60 s here, unlike Unity, which measures the real time of
			// each frame.
			unscaledDeltaTime = 1f / 60f;
			deltaTime = unscaledDeltaTime * timeScale;
			scaled += deltaTime;
			unscaled += unscaledDeltaTime;
			frameCount++;
		}

		internal static void Clear()
		{
			scaled = unscaled = 0;
			deltaTime = unscaledDeltaTime = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}
}
