using UnityEngine;
using DG.Tweening;

namespace Brinonor.OilHunt2
{
	/// <summary>
	/// The pipe dug into a cave. Its transform is the tip; the oil sprays from its top.
	/// </summary>
	public class OilPipe : MonoBehaviour
	{
		float length;

		public Tween OilHeightAnim { get; protected set; }

		/// <summary>
		/// How far up the pipe the oil has risen, 0 to 1.
		/// </summary>
		public float OilHeight { get; protected set; }

		public float Alpha { get; protected set; } = 1f;

		public Vector3 Top { get { return transform.position + new Vector3(0, length, 0); } }

		/// <summary>
		/// Drives the pipe down until its top stands pipeFloorHeight above the ground.
		/// </summary>
		public Tween Drop(float groundY, GameSettings.OilCaveSettings caves)
		{
			length = caves.pipeMaxHeight;
			return transform.DOMoveY(groundY + caves.pipeFloorHeight - length, caves.pipeFallTime).SetEase(caves.pipeInsertCurve);
		}

		public void AnimateOilHeight(float duration)
		{
			OilHeightAnim = DOTween.To(() => OilHeight, h => OilHeight = h, 1f, duration);
		}

		/// <summary>
		/// Fades the pipe; a pipe faded out is removed.
		/// </summary>
		public void AnimateAlpha(float alpha, float duration)
		{
			DOTween.To(() => Alpha, a => Alpha = a, alpha, duration).OnComplete(() =>
			{
				if (Alpha <= 0) { Destroy(gameObject); }
			});
		}
	}
}
