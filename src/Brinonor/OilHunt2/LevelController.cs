using System.Collections.Generic;
using UnityEngine;

namespace Brinonor.OilHunt2
{
	/// <summary>
	/// Root of a built level, holding one panner per block layer.
	/// </summary>
	public class LevelController : MonoBehaviour
	{
		[SerializeField]
		protected List<LevelPanner> panners = new List<LevelPanner>();

		public IEnumerable<LevelPanner> Panners { get { return panners; } }
	}
}
