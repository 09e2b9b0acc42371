using System.Collections.Generic;
using UnityEngine;
using UnityToolbag;
using TextSource = UnityToolbag.TextSource;

namespace Brinonor.OilHunt2
{
	/// <summary>
	/// Lists the worlds, their levels and the quests. Level indices run across all worlds in array
	/// order, so reordering worlds or levels moves saved progress onto other levels.
	/// </summary>
	public class OverworldSettings : ScriptableObject
	{
		private static OverworldSettings _instance;

		[Reorderable]
		public WorldData[] worlds;
		[Reorderable]
		public QuestData[] quests;
		[SerializeField]
		public bool doRewardQuests = false;
		[Space]
		[Reorderable]
		public List<int> rateBreakpoints;

		[Header("Animation Settings")]
		public AnimData animation;

		[SerializeField]
		public int questRewardTokens = 1;

		public static OverworldSettings Instance
		{
			get
			{
				if (_instance == null)
				{
					// Needs an asset named "OverworldSettings" under a Resources folder, or
					// Instance is null.
					_instance = Resources.Load<OverworldSettings>("OverworldSettings");
				}
				return _instance;
			}
		}

		public bool DoRewardQuests
		{
			get { return doRewardQuests; }
		}

		public int QuestRewardTokens
		{
			get { return questRewardTokens; }
		}

		/// <summary>
		/// Picks from the last five levels of each world, or from every level when a world has
		/// fewer. With worlds of 12 and 3 levels there are 8 candidates.
		/// </summary>
		public LevelData GetRandomEndLevel()
		{
			List<LevelData> list = new List<LevelData>();
			foreach (WorldData w in worlds)
			{
				// Clamping the sample size keeps GetRange inside short worlds.
				int sampleSize = Mathf.Min(5, w.levels.Count);
				int start = w.levels.Count - sampleSize;
				list.AddRange(w.levels.GetRange(start, sampleSize));
			}

			if (list.Count == 0)
				return null;
			return list[Random.Range(0, list.Count)];
		}


		/// <summary>
		/// Gets the world data corresponding to given level..
		/// Also returns the level index that world starts at as an out argument.
		/// </summary>
		/// <returns>The world data for level.</returns>
		/// <param name="levelIndex">Level index.</param>
		/// <param name="startLevel">Start level.</param>
		public WorldData GetWorldDataForLevel(int levelIndex, out int startLevel)
		{
			// An index out of range is pulled to the first or last level. With no levels at all
			// this clamps to -1 and falls through to worlds[0].
			levelIndex = Mathf.Clamp(levelIndex, 0, LevelCount - 1);

			int i = 0;
			for (int c = 0; c < worlds.Length; c++)
			{
				WorldData w = worlds[c];
				int next = i + w.levels.Count;

				// Each world covers the half-open range [i, next). With worlds of 10 and 8 levels,
				// level 12 is in world 1 and startLevel is 10.
				if (levelIndex >= i && levelIndex < next)
				{
					int clamp = Mathf.Clamp(c, 0, worlds.Length);
					startLevel = i;
					return worlds[clamp];
				}

				i = next;
			}

			startLevel = 0;
			// Reached only when no world covers the index, which the clamp leaves possible only
			// when there are no levels.
			return worlds[0];
		}


		/// <summary>
		/// Gets the world data corresponding to level data, based on if level is found in levels.
		/// </summary>
		/// <returns>The world for level data.</returns>
		/// <param name="level">Level.</param>
		public WorldData GetWorldForLevelData(LevelData level)
		{
			foreach (WorldData w in worlds)
			{
				if (w.levels.Contains(level))
				{
					return w;
				}
			}

			return null;
		}


		/// <summary>
		/// Gets the world data corresponding to level number within the level arrays.
		/// Offset can be used to get the next or previous world.
		/// </summary>
		/// <returns>The world for level.</returns>
		/// <param name="levelIndex">Level index.</param>
		/// <param name="offset">Offset to get previous or next world.</param>
		public WorldData GetWorldForLevel(int levelIndex, int offset = 0)
		{
			levelIndex = Mathf.Clamp(levelIndex, 0, LevelCount - 1);

			int i = 0;
			for (int c = 0; c < worlds.Length; c++)
			{
				WorldData w = worlds[c];
				int next = i + w.levels.Count;

				if (levelIndex >= i && levelIndex < next)
				{
					// The offset moves across worlds and is clamped to the first and last world,
					// so asking past either end returns that end world.
					int clamp = c + offset;
					clamp = Mathf.Clamp(clamp, 0, worlds.Length - 1);

					return worlds[clamp];
				}

				i = next;
			}

			return worlds[0];
		}

		/// <summary>
		/// Walks the levels in the same flat order the other lookups use, so one index means the
		/// same level everywhere.
		/// </summary>
		public LevelData GetLevelDataForPlayerLevel(int levelIndex)
		{
			levelIndex = Mathf.Clamp(levelIndex, 0, LevelCount - 1);

			int i = 0;
			foreach (WorldData w in worlds)
			{
				foreach (LevelData l in w.levels)
				{
					if (levelIndex == i)
					{
						return l;
					}
					i += 1;
				}
			}

			return null;
		}

		/// <summary>
		/// Number of Real Level Objects minus Quests 
		/// </summary>
		public int LevelCount
		{
			get
			{
				int c = 0;
				foreach (WorldData w in worlds)
				{
					c += w.levels.Count;
				}

				return c;
			}
		}

		/// <summary>
		/// Number of Quest Level Number
		/// </summary>
		public int QuestsLevelCount
		{
			get
			{
				int c = 0;
				foreach (QuestData w in quests)
				{
					c += w.completeCount;
				}

				return c;
			}
		}

		[System.Serializable]
		public class WorldData
		{
			public string id;
			public Sprite preview;
			[TextSource.TextSourceId]
			public string previewText;
			public Sprite pipeHole;
			public string worldSounds;

			public List<LevelData> levels;
		}

		[System.Serializable]
		public class QuestData
		{
			public string id;
			[TextSource.TextSourceId]
			public string description;
			public int completeCount;
			[ScenePath]
			public string sceneId;
			public bool advanceMusic;
		}

		[System.Serializable]
		public struct AnimData
		{
			public float walkTime;
			public float shipLaunchTime;
			public float shipLaunchTimeStart;
			public AnimationCurve shipLaunchCurve;
			public float shipLandTime;
			public float shipStartLandTime;
			public AnimationCurve shipLandCurve;
			public float shipXMovement;
			public AnimationCurve shipLaunchXCurve;
			public AnimationCurve shipLandXCurve;
			[Space]
			public float dropOffHeight;
			public float dropTime;
			public float startDropOffRatio;

			[Header("Game end settings")]
			public float shipTakeOffPadding;
			public float shipStartOffset;
			public float detachSnapTime;
			public float landPause;
			public float attachDelay;
			public float detachDelay;
			public float shipPickupDistance;
			public float shipPadding;
			public float walkShipTime;
			public float fillTime;
			public float suctionTime;
			[Header("Loading Screen")]
			public float loadScreenMinimumTime;
		}
	}
}
