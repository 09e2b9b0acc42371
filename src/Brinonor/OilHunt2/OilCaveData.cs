using UnityEngine;

namespace Brinonor.OilHunt2
{
	/// <summary>
	/// The oil held by one cave. The logical amount and level change at once; the view animates
	/// the visual level.
	/// </summary>
	public class OilCaveData : MonoBehaviour
	{
		[System.Serializable]
		public class CatchSettings
		{
		}

		[SerializeField]
		protected float oilAmount;

		[SerializeField]
		[Range(0, 1)]
		protected float oilLevel = 1f;

		[SerializeField]
		protected OilCaveView view;

		float currentLevel;

		public float Amount { get; protected set; }

		public float OriginalOilAmount { get { return oilAmount; } }
		public float OriginalOilLevel { get { return oilLevel; } }

		public OilCaveView View { get { return view; } }

		/// <summary>
		/// The oil level, 0 to 1, that the amount stands for.
		/// </summary>
		public float Level { get { return currentLevel; } }

		void Awake()
		{
			Amount = oilAmount;
			currentLevel = oilLevel;
			view.Level = oilLevel;
		}

		public void SetOilAmountLevel(float amount, float level)
		{
			Amount = amount;
			currentLevel = level;
		}
	}
}
