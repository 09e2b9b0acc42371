/*
 * Describes one level as an asset: a win ratio, a main block list and named layers of blocks,
 * where each layer builds its block sequence on request.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityToolbag;

namespace Brinonor.OilHunt2
{
	[CreateAssetMenu(fileName = "Game Level", menuName = "Oil Hunt/Create Game Level")]
	public class LevelData : ScriptableObject
	{
		public string LevelId;

		[Range(0.01f, 1)]
		public float winRatio = 0.6f;

		[Reorderable]
		public List<LevelBlock> MainBlocks;

		public List<BlockLayer> Layers;

		[System.Serializable]
		public class BlockLayer
		{
			public string Name;
			public float RatioOverride;
			[Reorderable]
			public List<LevelBlock> Blocks;
			public bool Randomize;
			public bool LoopBlocks;
			public int BlockSize;

			[Header("Auto Pan")]
			public bool DoAutoPan = false;
			public float AutoPanSpeed;

			/// <summary>
			/// Returns a new list, so callers can edit it without touching the asset. LoopBlocks
			/// takes precedence over Randomize: with blocks A, B, C and BlockSize 5, looping gives
			/// A, B, C, A, B, while Randomize draws 5 indices with repeats allowed. With neither
			/// flag it copies Blocks and ignores BlockSize. Blocks must be non-empty whenever
			/// BlockSize is above zero.
			/// </summary>
			public List<LevelBlock> GetBlocks()
			{
				List<LevelBlock> l = new List<LevelBlock>(Blocks);

				if (LoopBlocks)
				{
					l.Clear();
					int i = 0;
					for (int c = 0; c < BlockSize; c++)
					{
						l.Add(Blocks[i]);
						i += 1;

						if (i >= Blocks.Count)
						{
							i = 0;
						}
					}
				}
				else if (Randomize)
				{
					l.Clear();
					for (int c = 0; c < BlockSize; c++)
					{
						int rand = Random.Range(0, Blocks.Count);
						l.Add(Blocks[rand]);
					}
				}

				return l;
			}
		}
	}
}
