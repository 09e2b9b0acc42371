using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;
using DarkTonic.MasterAudio;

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

		[SerializeField]
		protected LevelData level;

		[SerializeField]
		protected SoundSettings sounds;

		[SerializeField]
		protected Camera gameCamera;

		[SerializeField]
		protected GameUI ui;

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
		}

		public void DebugEndGame(bool didLose)
		{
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

		protected virtual void Setup()
		{
			settings = GameSettings.Instance;
			worldSettings = OverworldSettings.Instance;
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

		protected virtual OilCaveData RaycastOilCave(Vector3 position, out Vector2 hitpos)
		{
			hitpos = Vector2.zero;
			return null;
		}

		protected void FadeMusicWorldSounds(float volume, float duration)
		{
		}

		protected void FireGameEndEvent(bool didLose)
		{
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
