using UnityEngine;

namespace Brinonor.OilHunt2
{
	/// <summary>
	/// A gauge sprite filled from 0 to 1.
	/// </summary>
	public class SpriteFill : MonoBehaviour
	{
		[SerializeField]
		[Range(0, 1)]
		protected float fillAmount;

		public float FillAmount
		{
			get { return fillAmount; }
			set { fillAmount = value; }
		}
	}
}
