using UnityEngine;
using DG.Tweening;

namespace Brinonor.OilHunt2
{
	/// <summary>
	/// The pipe dug into a cave.
	/// </summary>
	public class OilPipe : MonoBehaviour
	{
		public Tween OilHeightAnim { get; protected set; }

		public void AnimateAlpha(float alpha, float duration)
		{
		}
	}
}
