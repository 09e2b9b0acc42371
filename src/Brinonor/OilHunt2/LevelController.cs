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

		/// <summary>
		/// The main blocks go side by side in the main panner; each layer gets a panner of its own.
		/// </summary>
		public void Build(LevelData level)
		{
			AddPanner("Main", level.MainBlocks, 1f, true);
			foreach (LevelData.BlockLayer layer in level.Layers)
			{
				AddPanner(layer.Name, layer.GetBlocks(), layer.RatioOverride, false);
			}
		}

		void AddPanner(string panName, List<LevelBlock> blocks, float ratio, bool isMain)
		{
			LevelPanner panner = new GameObject(panName, typeof(LevelPanner)).GetComponent<LevelPanner>();
			panner.transform.SetParent(transform, false);
			panner.Setup(blocks, ratio, isMain);
			panners.Add(panner);
		}
	}
}
