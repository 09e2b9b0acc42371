using System.Collections.Generic;
using UnityEngine;

namespace Brinonor.OilHunt2
{
	/// <summary>
	/// A level piece prefab; its oil caves are the OilCaveData components under it.
	/// </summary>
	public class LevelBlock : MonoBehaviour
	{
		[SerializeField]
		protected float width = 1f;

		public float Width { get { return width; } }

		public IEnumerable<OilCaveData> OilCaves
		{
			get { return GetComponentsInChildren<OilCaveData>(true); }
		}
	}
}
