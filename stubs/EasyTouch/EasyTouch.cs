// Stand-in for the EasyTouch library (HedgehogTeam.EasyTouch), not the real library: touch events raised from the engine stand-in's fingers.
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
	public class Gesture
	{
		public Vector2 position;
	}

	public class EasyTouch
	{
		public delegate void TouchStartHandler(Gesture gesture);
		public delegate void TouchUpHandler(Gesture gesture);
		public delegate void UIElementTouchUpHandler(Gesture gesture);

		public static event TouchStartHandler On_TouchStart;
		public static event TouchUpHandler On_TouchUp;
		public static event UIElementTouchUpHandler On_UIElementTouchUp;

		static int down;

		static EasyTouch()
		{
			EngineLoop.OnTick += Tick;
			EngineLoop.OnReset += () =>
			{
				down = 0;
				On_TouchStart = null;
				On_TouchUp = null;
				On_UIElementTouchUp = null;
			};
		}

		static void Tick()
		{
			int started = Input.Fingers.Count + Input.Released.Count - down;
			int released = Input.Released.Count;
			down = Input.Fingers.Count;
			// The new fingers are the last ones put down, lifted or not.
			var all = new System.Collections.Generic.List<Vector2>(Input.Released);
			all.AddRange(Input.Fingers);
			for (int i = all.Count - started; i < all.Count; i++)
			{
				On_TouchStart?.Invoke(new Gesture { position = all[i] });
			}
			for (int i = 0; i < released; i++)
			{
				On_TouchUp?.Invoke(new Gesture());
			}
		}
	}
}
