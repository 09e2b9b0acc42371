using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;
using DarkTonic.MasterAudio;
using DG.Tweening;
using GameAnalyticsSDK;
using HedgehogTeam.EasyTouch;

namespace Brinonor.OilHunt2
{
	/// <summary>
	/// Game scene root: holds the level, the player and the energy and oil values, and runs the
	/// phases that a concrete manager fills in.
	/// </summary>
	public abstract class GameManagerBase : MonoBehaviour
	{
		[System.Serializable]
		public class SoundSettings
		{
			public float fadeTime;
			public float fadeTimeNoAnim;
			public string monsterOilDeposit;
			public string gameWin;
			public string gameOver;
			public string oilFlood;
		}

		public struct DigResult
		{
			public OilCaveData cave;
			public Vector3 spawnPos;
			public float oilAmount;
			public float startLevel;
		}

		public static GameManagerBase Instance { get; private set; }

		public IReadOnlyReactiveProperty<float> EnergyRatio { get { return energyRatio; } }
		public IObservable<bool> GamePaused { get { return gamePaused; } }
		public IObservable<float> PlayerEnergy { get { return playerEnergy; } }
		public ReactiveProperty<float> PlayerOilCollected { get { return playerOilCollected; } }

		public float TouchLastTime { get; protected set; }
		public bool IsTouching { get; protected set; }

		/// <summary>
		/// Raised when the level ends, with whether the player lost.
		/// </summary>
		public event System.Action<bool> OnGameEnd;

		[SerializeField]
		protected LevelData level;

		[SerializeField]
		protected SoundSettings sounds;

		[SerializeField]
		protected Camera gameCamera;

		[SerializeField]
		protected GameUI ui;

		[SerializeField]
		protected PlaylistController music;

		[SerializeField]
		protected PlaylistController worldSounds;

		protected GameSettings settings;
		protected OverworldSettings worldSettings;

		protected PlayerCatcher player;
		protected Transform playerT;

		protected bool gameReady;
		protected Vector2 refPannerLimits;
		protected float camVelocity;
		protected float inputVelocity;

		protected float energyBaseline;
		protected float energyBaselineRatio;
		protected float energyCatchRatio;

		protected FloatReactiveProperty playerEnergy = new FloatReactiveProperty();
		protected FloatReactiveProperty energyRatio = new FloatReactiveProperty();
		protected FloatReactiveProperty playerOilCollected = new FloatReactiveProperty();
		protected BoolReactiveProperty gamePaused = new BoolReactiveProperty();

		protected bool moveUseEnergy;
		protected bool moveCanExhaust;
		protected float moveEnergyRate;

		protected int continueByToken;
		protected int continueByAds;
		protected bool playGameOverSound = true;

		protected DigResult digResult;

		OverworldSettings.WorldData world;
		LevelPanner refPanner;
		Vector2 touchPos;
		float catchTime;
		float oilSprayed;

		protected float CameraForwardRatio { get; set; }
		protected GamePhase Phase { get; set; }
		protected bool GameLose { get; set; }
		protected GameUI UI { get { return ui; } }
		protected OilPipe DigPipe { get; set; }

		protected virtual void Awake()
		{
			Instance = this;
		}

		protected virtual void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
			}
			EasyTouch.On_TouchStart -= HandleTouchStart;
			EasyTouch.On_TouchUp -= HandleTouchUp;
		}

		void Start()
		{
			EasyTouch.On_TouchStart += HandleTouchStart;
			EasyTouch.On_TouchUp += HandleTouchUp;
			AppManager.Initialize(Setup);
		}

		void HandleTouchStart(Gesture gesture)
		{
			IsTouching = true;
			touchPos = gesture.position;
		}

		void HandleTouchUp(Gesture gesture)
		{
			IsTouching = false;
		}

		void Update()
		{
			if (!gameReady || gamePaused.Value)
			{
				return;
			}
			if (IsTouching)
			{
				TouchLastTime = Time.time;
			}
			if (Phase == GamePhase.OilRun || Phase == GamePhase.OilCatch)
			{
				MovePlayer();
			}
			if (Phase == GamePhase.OilCatch)
			{
				CatchOil();
			}

			// The camera leads the player by a share of half the view width, growing with speed.
			float halfWidth = gameCamera.orthographicSize * gameCamera.pixelWidth / gameCamera.pixelHeight;
			float camX = gameCamera.transform.position.x;
			float targetX = playerT.position.x + player.MoveSpeed / settings.movement.moveSpeed * CameraForwardRatio * halfWidth;
			LevelPanner.PanAll(camX - Mathf.SmoothDamp(camX, targetX, ref camVelocity, settings.movement.camSmoothMax), gameCamera);
		}

		/// <summary>
		/// A finger beyond the dead zone from the screen centre (or the player) accelerates toward
		/// its side; without one the player brakes to a stop.
		/// </summary>
		void MovePlayer()
		{
			GameSettings.MovementSettings move = settings.movement;
			float input = 0;
			if (IsTouching)
			{
				float dx = gameCamera.ScreenToWorldPoint(touchPos).x;
				dx -= move.refScreenCenter ? gameCamera.transform.position.x : playerT.position.x;
				if (Mathf.Abs(dx) > move.movementDeadZone)
				{
					input = dx > 0 ? move.accelerateSpeed : -move.accelerateSpeed;
				}
			}
			bool isStopping = input == 0;
			if (isStopping)
			{
				input = player.MoveSpeed > 0 ? -move.decelerateSpeed : player.MoveSpeed < 0 ? move.decelerateSpeed : 0;
			}
			player.Move(input, 1f, isStopping);
		}

		/// <summary>
		/// The dug oil sprays for minimumTime plus one second per oilDurationUnit of oil.
		/// </summary>
		float SprayTime
		{
			get { return settings.oilCatch.minimumTime + digResult.oilAmount / settings.oilCatch.oilDurationUnit; }
		}

		/// <summary>
		/// The oil sprays evenly; the player swallows what sprays while its target is within
		/// catchZoneRadius of the pipe.
		/// </summary>
		void CatchOil()
		{
			GameSettings.OilCatchSettings oilCatch = settings.oilCatch;
			float sprayTime = SprayTime;
			catchTime += Time.deltaTime;
			float oil = Mathf.Min(digResult.oilAmount * Time.deltaTime / sprayTime, digResult.oilAmount - oilSprayed);
			oilSprayed += oil;
			if (oil > 0 && Mathf.Abs(player.TargetCenter.x - digResult.spawnPos.x) <= oilCatch.catchZoneRadius)
			{
				playerOilCollected.Value += oil;
				playerEnergy.Value += oil * oilCatch.oilEnergyMultiplier;
				OnConsumeOil();
				ProcessEnergyRatio();
			}
			if (catchTime < sprayTime + oilCatch.cooldown)
			{
				return;
			}

			bool didWin = EvaluateDidWin();
			SetPhase(didWin ? GamePhase.None : GamePhase.OilRun);
			if (didWin)
			{
				gameReady = false;
				EndLevel(false);
			}
		}

		/// <summary>
		/// Runs the teardown of the current phase, which may change the next one, then its setup.
		/// </summary>
		protected void SetPhase(GamePhase next)
		{
			switch (Phase)
			{
			case GamePhase.OilRun:
				UI.CaveRun.ShowButtons(false);
				next = TeardownOilRun(next);
				break;
			case GamePhase.OilDig:
				next = TeardownOilDig(next);
				break;
			case GamePhase.OilCatch:
				next = TeardownOilCatch(next);
				break;
			}

			Phase = next;
			switch (next)
			{
			case GamePhase.OilRun:
				SetupOilRun();
				UI.CaveRun.ShowButtons(true);
				break;
			case GamePhase.OilDig:
				SetupOilDig();
				DropPipe();
				break;
			case GamePhase.OilCatch:
				catchTime = 0;
				oilSprayed = 0;
				SetupOilCatch();
				break;
			case GamePhase.GameOver:
				PlayGameOverSound();
				Observable.FromCoroutine<bool>(PlayerAskContinue)
					.TakeUntilDestroy(this)
					.Subscribe(HandleContinue);
				break;
			}
		}

		void HandleContinue(bool doContinue)
		{
			if (doContinue)
			{
				// A missed dig resumes as a finished catch does: the pipe fades and the run goes on.
				SetPhase(PlayerContinue(GamePhase.OilCatch));
				return;
			}
			GameLose = true;
			gameReady = false;
			EndLevel(true);
		}

		/// <summary>
		/// The pipe button: digs where the player stands.
		/// </summary>
		public void Dig()
		{
			if (gameReady && !gamePaused.Value && Phase == GamePhase.OilRun)
			{
				SetPhase(GamePhase.OilDig);
			}
		}

		/// <summary>
		/// The pipe drops from the player's pipe spawn until it stands pipeFloorHeight out of the
		/// ground; a cave at its tip gives up its oil, a miss ends the game.
		/// </summary>
		void DropPipe()
		{
			player.SetAnim(0, player.anims.pipeDrop, false);
			player.AddAnim(0, player.anims.idleNoPipe, true);
			DigPipe = Instantiate(settings.prefabs.pipe);
			DigPipe.transform.position = player.PipeSpawn.position;
			DigPipe.Drop(playerT.position.y, settings.caves).OnComplete(() =>
			{
				Vector2 hitpos;
				OilCaveData cave = RaycastOilCave(DigPipe.transform.position, out hitpos);
				if (cave == null)
				{
					DOTween.Sequence()
						.AppendInterval(settings.caves.missPaddingTime)
						.AppendCallback(() => SetPhase(GamePhase.GameOver));
					return;
				}

				digResult = new DigResult
				{
					cave = cave,
					spawnPos = DigPipe.Top,
					oilAmount = cave.Amount,
					startLevel = cave.Level
				};
				cave.SetOilAmountLevel(0, 0);
				cave.View.AnimateOilLevel(hitpos, 0, SprayTime, settings.caves);
				DigPipe.AnimateOilHeight(settings.caves.drainTimeStartCatch);
				SetPhase(GamePhase.OilCatch);
			});
		}

		/// <summary>
		/// Stops time and shows the pause panel, or resumes.
		/// </summary>
		public void PauseGame(bool pause)
		{
			Time.timeScale = pause ? 0 : 1;
			gamePaused.Value = pause;
		}

		public void DebugEndGame(bool didLose)
		{
			gameReady = false;
			GameLose = didLose;
			if (didLose)
			{
				Phase = GamePhase.GameOver;
			}
			EndLevel(didLose);
		}

		public virtual void MenuReturn()
		{
			SceneManager.LoadScene("StartMenu");
		}

		public virtual void GameReset()
		{
			SceneManager.LoadScene(SceneManager.GetActiveScene().name);
		}

		/// <summary>
		/// Builds the level from its data, puts the player at its centre and starts the run.
		/// </summary>
		protected virtual void Setup()
		{
			AppManager app = AppManager.Instance;
			settings = GameSettings.Instance;
			worldSettings = OverworldSettings.Instance;
			// The start menu fades the listener out on its way here.
			AudioListener.volume = app.PlayerData.sounds.Value ? 1 : 0;

			SetupAdLogic();
			level = LoadLevelData();
			world = worldSettings.GetWorldForLevelData(level);
			worldSounds.StartPlaylist(world.worldSounds);

			LevelController gameLevel = new GameObject(level.name, typeof(LevelController)).GetComponent<LevelController>();
			gameLevel.transform.position = settings.geometry.centerOffset;
			gameLevel.Build(level);
			foreach (LevelPanner p in gameLevel.Panners)
			{
				if (p.IsMain) { refPanner = p; break; }
			}

			player = Instantiate(settings.prefabs.player);
			playerT = player.transform;
			playerT.position = gameLevel.transform.position;
			player.Setup(this);
			refPannerLimits = refPanner.Limits;
			player.MoveLimits = new Vector2(refPannerLimits.x + settings.geometry.sideLimits, refPannerLimits.y - settings.geometry.sideLimits);

			gameReady = true;
			SetupLevel(gameLevel);
			SetPhase(GamePhase.OilRun);

			if (!app.InTutorial)
			{
				app.Ads.LoadAdSubscribe(Ads.AdType.Continue);
			}
		}

		protected abstract void SetupAdLogic();

		protected abstract LevelData LoadLevelData();

		protected abstract void SetupLevel(LevelController gameLevel);

		protected abstract void EndLevel(bool didLose);

		protected virtual void SetupOilDig()
		{
		}

		protected virtual GamePhase TeardownOilDig(GamePhase nextPhase)
		{
			return nextPhase;
		}

		protected virtual void SetupOilCatch()
		{
		}

		protected virtual GamePhase TeardownOilCatch(GamePhase nextPhase)
		{
			return nextPhase;
		}

		protected virtual void SetupOilRun()
		{
		}

		protected virtual GamePhase TeardownOilRun(GamePhase nextPhase)
		{
			return nextPhase;
		}

		protected virtual void OnConsumeOil()
		{
		}

		protected virtual void ProcessEnergyRatio()
		{
		}

		protected virtual bool EvaluateDidWin()
		{
			return false;
		}

		protected virtual IEnumerator PlayerAskContinue(IObserver<bool> observer, CancellationToken cancel)
		{
			observer.OnNext(false);
			observer.OnCompleted();
			yield break;
		}

		protected virtual GamePhase PlayerContinue(GamePhase phase)
		{
			return phase;
		}

		/// <summary>
		/// The main panner's cave whose bounds hold the position, widened by pipeFudgeFactor.
		/// </summary>
		protected virtual OilCaveData RaycastOilCave(Vector3 position, out Vector2 hitpos)
		{
			hitpos = position;
			foreach (LevelBlock block in refPanner.BlockQueue)
			{
				foreach (OilCaveData cave in block.OilCaves)
				{
					Bounds b = cave.View.Bounds;
					if (Mathf.Abs(position.x - b.center.x) <= b.extents.x + settings.caves.pipeFudgeFactor &&
						Mathf.Abs(position.y - b.center.y) <= b.extents.y)
					{
						return cave;
					}
				}
			}
			return null;
		}

		protected void FadeMusicWorldSounds(float volume, float duration)
		{
			music.FadeToVolume(volume, duration);
			worldSounds.FadeToVolume(volume, duration);
		}

		protected void FireGameEndEvent(bool didLose)
		{
			AppManager.Instance.AnalyticsProgression(didLose ? GAProgressionStatus.Fail : GAProgressionStatus.Complete, world.id, level.LevelId);
			if (OnGameEnd != null)
			{
				OnGameEnd(didLose);
			}
		}

		/// <summary>
		/// Plays once per loss; a continue re-arms it.
		/// </summary>
		protected void PlayGameOverSound()
		{
			if (!playGameOverSound)
			{
				return;
			}
			playGameOverSound = false;
			MasterAudio.PlaySound(sounds.gameOver);
		}
	}
}
