using UnityEngine;
using DG.Tweening;

namespace Brinonor.OilHunt2
{
	/// <summary>
	/// Draws a cave's oil and animates its level.
	/// </summary>
	public class OilCaveView : MonoBehaviour
	{
		[SerializeField]
		protected Vector2 size;

		public Tween Anim { get; protected set; }

		public bool IsAnimating { get { return Anim != null && Anim.IsPlaying(); } }

		public Bounds Bounds { get { return new Bounds(transform.position, size); } }

		/// <summary>
		/// The oil level shown, 0 to 1 of the cave's height.
		/// </summary>
		public float Level { get; set; }

		public void AnimateOilLevel(Vector3 origin, float level, float duration, GameSettings.OilCaveSettings caves)
		{
			if (Anim != null) { Anim.Kill(); }
			Anim = DOTween.To(() => Level, l => Level = l, level, Mathf.Max(duration, 0)).SetEase(caves.waveEase);
		}
	}
}
