/*
 * Holds the game's tunable values as one asset, split into nested groups for caves, oil catching,
 * movement, prefabs, level geometry and the party mode, each edited inline in the inspector. Code
 * reaches the asset through the static Instance property, which loads it from Resources on first
 * use and caches it. Apart from the two mask properties on the cave group, every member is plain
 * data with inspector attributes. The save adapter reads party.oilFloodSequence[0] as its default
 * flood count.
 */
using DG.Tweening;
using UnityEngine;
using UnityToolbag;
using TextSource = UnityToolbag.TextSource;

namespace Brinonor.OilHunt2
{
	public class GameSettings : ScriptableObject
	{
		/// <summary>
		/// Cache for Instance; it stays null until an access finds the asset.
		/// </summary>
		private static GameSettings _instance;

		public OilCaveSettings caves;
		public OilCatchSettings oilCatch;
		public MovementSettings movement;
		public PrefabSettings prefabs;
		public LevelGeometrySettings geometry;

		[Header("(V2) Birthday Settings")]
		public PartyGameSettings party;

		/// <summary>
		/// Lazily loads the asset named GameSettings from a Resources folder. If none is found the
		/// result is null, and because the cache stays null the load is tried again on every later
		/// access.
		/// </summary>
		public static GameSettings Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = Resources.Load<GameSettings>("GameSettings");
				}
				return _instance;
			}
		}

		/// <summary>
		/// Marking each nested group serializable lets it be stored inside the asset and shown as a
		/// foldout in the inspector.
		/// </summary>
		[System.Serializable]
		public class PartyGameSettings
		{
			[TextSource.TextSourceId]
			public string firstLossTxt;
			public int firstLossCaps;
		
			/// <summary>
			/// EasySaveAdapter.Load reads element zero as the default oilFloodCount, so this array
			/// needs at least one entry before saved values are loaded.
			/// </summary>
			[Reorderable]
			public int[] oilFloodSequence;
            public float continueRatio = 0.5f;
			public int continueCount = 3;
            public int continueCountCurrency = 1;
			public float continueTimer = 5;
            /// <summary>
            /// Range only keeps the inspector slider between 0 and 1; code can still assign any
            /// value.
            /// </summary>
            [Range(0,1)]
			public float floodFillRatio = 1;
		}

		[System.Serializable]
		public class MovementSettings
		{
			[Header("Energy")]
			public float startingEnergy = 50f;
			[Range(0, 1)]
			public float startingRatio = 0.5f;
			[Tooltip("Energy rate for movement")]
			public float energyRate = 3;
			[Tooltip("Additional energy used on start of input")]
			public float inputStartEnergy;

			[Space]
			public bool refScreenCenter = true;
			[Header("Movement")]
			[Tooltip("Movement speed")]
			public float moveSpeed;
			[Tooltip("Speed applied for brake")]
			public float brakeSpeed;
			[Tooltip("Minimum time before tap is processed")]
			public float minTapTime = 0;
            public float movementDeadZone = 1;
			[Tooltip("Speed player will move when exhausted")]
			[Header("Exhaustion")]
			public float exhaustionSpeed;
			[Tooltip("Speed player to use slow run animation")]
			public float slowRunSpeed = 6;
			[Tooltip("Minimum timescale for movement animation")]
			public float minimumAnimSpeed = 0.5f;
			[Tooltip("Maximum timescale for movement animation")]
			public float maximumAnimSpeed = 1;
			public float exhaustionThreshold = 10;
			public float exhaustionBrakeForce = 0.5f;

			[Header("Input Velocity")]
			public float accelerateSpeed;
			public float decelerateSpeed;
			public AnimationCurve touch3DCurve;

			[Header("Camera Settings")]
			public float camMaxSpeed = 6f;
			public float camSmoothMin = 0.15f;
			public float camSmoothMax = 0.5f;
			public float camForwardRatio = 0.6f;
			public float camForwardRatioCatch = 0.6f;
			[Range(0, 0.6f)]
			public float camForwardMax = 0.8f;
		}

		[System.Serializable]
		public class OilCaveSettings
		{
			/// <summary>
			/// LayerProperty fields store a physics layer index (0 to 31), not a mask; GroundMask
			/// and OilMask turn these indices into masks.
			/// </summary>
			[LayerProperty]
			public int groundLayer;
			[LayerProperty]
			public int oilLayer;
			[SortingLayer]
			public int oilCaveLayer;
			[SortingLayer]
			public int oilCaveContentsLayer;
			[Tooltip("Amount of oil per area unit, used to automatically set amount of oil in generated caves")]
			public float amountDensity;

			public float missPaddingTime;
			public AnimationCurve pipeInsertCurve;
			[Tooltip("Forgiveness factor for pipe missing target")]
			public float pipeFudgeFactor;
			[Tooltip("Wait for pipe hit animation event before dropping pipe")]
			public bool useAnimEvent;
			[Tooltip("Animation curve for draining oil from cave")]
			public AnimationCurve oilDrainCurve;

			[Header("Cave Visuals")]
			public Material oilCaveMaterial;
			[Space]
			public float waveFrequency;
			public float swipeMinPixels = 50;

			[Header("Oil Pipe")]
			public float pipeMaxHeight = 4f;
			public float pipeExtendSpeed = 2.5f;
			public float pipeFallTime = 0.5f;
			[Tooltip("Distance pipe extends above ground")]
			public float pipeFloorHeight = 0.2f;

			[Header("Oil Drain")]
			[Tooltip("Speed oil will drain")]
			public float oilDrainSpeed = 2;

			[Header("Oil Restore")]
			public float oilRestoreRate = 10f;

			public float pipeFadeTime = 0.3f;
			public float oilFilmHeight = 0.05f;
			public float oilEdgeSmooth = 0.01f;
			public float waveHeight = 0.8f;
			public float waveSpeed = 0.5f;
			public float waveSettle = 0.5f;
			public Ease waveEase = Ease.OutElastic;
			[Space]
			public float drainTimeStartCatch = 0.5f;

			/// <summary>
			/// Turns the layer index into a single-bit mask by looking up the layer's name and
			/// asking for that name's mask; for a named layer 8 this gives 1 &lt;&lt; 8 = 256. The
			/// layer must have a name in the project settings for this round trip to work.
			/// </summary>
			public int GroundMask
			{
				get
				{
					return LayerMask.GetMask(LayerMask.LayerToName(groundLayer));
				}
			}

			/// <summary>
			/// Same name round trip as GroundMask, applied to oilLayer.
			/// </summary>
			public int OilMask
			{
				get
				{
					return LayerMask.GetMask(LayerMask.LayerToName(oilLayer));
				}
			}
		}

		[System.Serializable]
		public class OilCatchSettings
		{
			/// <summary>
			/// The particle layer is held twice: as an index here and as a ready bitmask in
			/// oilParticleMask. The inspector edits them separately, and nothing in this class
			/// keeps them in step.
			/// </summary>
			[LayerProperty]
			public int oilParticleLayer;
			public LayerMask oilParticleMask;

			[Tooltip("Guaranteed oil catch time")]
			public float minimumTime;
			[Tooltip("How much oil adds a second to catch gameplay")]
			public float oilDurationUnit;
			[Tooltip("Time player has to move after particle system stops firing")]
			public float cooldown;
			[Space]
			public OilCaveData.CatchSettings defaultCatchSettings;

			[Header("Energy")]
			[Tooltip("Multiply oil collected to generate energy")]
			public float oilEnergyMultiplier = 1f;

			[Header("Catch")]
			[Tooltip("Distance from pipe considered the catch zone")]
			public float catchZoneRadius = 10f;
			[Range(0, 1)]
			[Tooltip("Cave oil ratio needed to get max spray speed")]
			public float oilRatioToMaxSpeed = 0.5f;
			[Tooltip("Max velocity of oil spray")]
			public float spraySpeedMax = 17.5f;
			[Tooltip("Min velocity of oil spray")]
			public float spraySpeedMin = 10.5f;
		}

		[System.Serializable]
		public class PrefabSettings
		{
			public PlayerCatcher player;
			public OilPipe pipe;
			public Balloon balloon;
		}

		[System.Serializable]
		public class LevelGeometrySettings
		{
			public Vector2 centerOffset;
			[Tooltip("Padding to the side for physics blockers")]
			public float sidePadding;
			[Tooltip("Oil catch limits to the side")]
			public float sideLimits;
		}
	}
}
