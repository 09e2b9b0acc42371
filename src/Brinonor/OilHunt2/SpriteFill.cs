using UnityEngine;

namespace Brinonor.OilHunt2
{
	/// <summary>
	/// A gauge sprite filled from 0 to 1: the fill sprite, pivoted at its bottom edge, is scaled
	/// up to the fill amount.
	/// </summary>
	public class SpriteFill : MonoBehaviour
	{
		[SerializeField]
		protected Transform fill;

		[SerializeField]
		[Range(0, 1)]
		protected float fillAmount;

		public float FillAmount
		{
			get { return fillAmount; }
			set
			{
				fillAmount = Mathf.Clamp01(value);
				Vector3 scale = fill.localScale;
				scale.y = fillAmount;
				fill.localScale = scale;
			}
		}

		void Awake()
		{
			FillAmount = fillAmount;
		}
	}
}
