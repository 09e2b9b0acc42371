using UnityEngine;
using DG.Tweening;

namespace Brinonor.OilHunt2
{
	/// <summary>
	/// Draws a cave's oil and animates its level.
	/// </summary>
	public class OilCaveView : MonoBehaviour
	{
		public Tween Anim { get; protected set; }

		public bool IsAnimating { get { return Anim != null; } }

		public Bounds Bounds { get; protected set; }

		public void AnimateOilLevel(Vector3 origin, float level, float duration, GameSettings.OilCaveSettings caves)
		{
		}
	}
}
