// Stand-in for UnityEngine (Input, KeyCode, Touch), not the real engine: the host feeds keys and fingers in.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		internal static readonly List<Vector2> Fingers = new List<Vector2>();
		internal static readonly List<Vector2> Released = new List<Vector2>();

		static Input()
		{
			EngineLoop.OnReset += () =>
			{
				EndFrame();
				Fingers.Clear();
			};
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return pressed.Contains(key);
		}

		// Stand-in only: GetKeyDown(key) is true during the next frame.
		public static void PressKey(KeyCode key)
		{
			pressed.Add(key);
		}

		public static int touchCount
		{
			get { return Fingers.Count; }
		}

		public static Touch[] touches
		{
			get { return Fingers.ConvertAll(p => new Touch { position = p }).ToArray(); }
		}

		// Stand-in only: puts a finger down at a screen point.
		public static void TouchDown(Vector2 screenPos)
		{
			Fingers.Add(screenPos);
		}

		// Stand-in only: lifts every finger.
		public static void ReleaseAll()
		{
			Released.AddRange(Fingers);
			Fingers.Clear();
		}

		internal static void EndFrame()
		{
			pressed.Clear();
			Released.Clear();
		}
	}
}
