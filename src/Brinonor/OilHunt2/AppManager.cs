/*
 * A persistent app-wide object that owns the subsystems, UI helpers, audio, network check,
 * analytics wrappers, screen fader and a shared parameter dictionary. It is created in one of two
 * ways. A scene copy's Start sets it up when no instance exists, or the static Initialize
 * instantiates the "App Manager" resource prefab. Both keep it across scene loads and call
 * StartApp. StartApp builds the subsystems and waits for the save, store and ad initializations to
 * finish together. Only then does it load player data, run each Setup, bind audio, check the
 * tutorial, call the start callback and set IsInitialized.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using DarkTonic.MasterAudio;
using DG.Tweening;
using GameAnalyticsSDK;
using GameAnalyticsSDK.Events;

using Brinonor.OilHunt2.Ads;
using Brinonor.OilHunt2.Notifications;
using Brinonor.OilHunt2.SocialGame;
using Brinonor.OilHunt2.Store;
using Brinonor.OilHunt2.Tutorial;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityToolbag;
using UnityToolbag.TextSource;
using UniRx;

namespace Brinonor.OilHunt2
{

	public class AppManager : MonoBehaviour
	{

		/// <summary>
		/// Inspector data for one notification: a delay in hours, a title text id and a list of
		/// message text ids.
		/// </summary>
		[Serializable]
		public class NotificationSettings
		{
			public float hours;

			[TextSourceId]
			public string title;

			[TextSourceId, Reorderable]
			public List<string> notifications;
		}

		public static AppManager Instance { get { return _instance; } }
		/// <summary>
		/// Returns null instead of throwing when no instance exists yet.
		/// </summary>
		public static PlayerData Player_Data
		{
			get
			{
				return _instance==null ? null : _instance.PlayerData;
			}
		}

		public AudioMixer Mixer { get { return mixer; } }

		public UIModal Modal { get { return modal; } }

		public UIRewardPanel RewardPanel { get { return rewardPanel; } }

		public PlayerData PlayerData { get; protected set; }
		public SaveManager SaveManager { get; protected set; }
		public QuestManager Quests { get; protected set; }
		public SocialManager Social { get; protected set; }
		public AdManager Ads { get; protected set; }
		public StoreManager Store { get; protected set; }

		public NotificationSystem Notifier { get { return notifier; } }

		public float AppStartTime { get; protected set; }
		public bool InTutorial { get; protected set; }

		public bool DisableSystems { get { return disableSystems; } }

		public UIDummyAd DummyAds { get { return dummyAds; } }

		public bool IsInitialized { get; protected set; }

		public bool IsLoadingScene { get; protected set; }
		public bool IsNetworkConnected { get; protected set; }

		[SerializeField]
		protected float defaultFadeTime = 0.5f;

		[SerializeField]
		protected int consoleProPort = 51000;

		[SerializeField]
		protected AudioMixer mixer;

		[SerializeField]
		protected RectTransform rootUI;

		[SerializeField]
		protected Image imgFader;

		[SerializeField]
		protected GameObject loadingSpinner;

		[SerializeField]
		protected UIModal modal;

		[SerializeField]
		protected UIRewardPanel rewardPanel;

		[SerializeField]
		protected Notifications.NotificationSystem notifier;

		[SerializeField]
		protected MasterAudio audioInstance;

		[SerializeField, Header("Prefabs")]
		protected MasterAudio prefabAudio;

		[SerializeField, Header("Debug")]
		protected bool disableSystems;

		[SerializeField]
		protected UIDummyAd dummyAds;

		private static AppManager _instance;

		private IDisposable systemsInit;

		/// <summary>
		/// With disableSystems on, the GameAnalytics components are removed. Every analytics
		/// wrapper below also returns early in that case.
		/// </summary>
		void Awake()
		{
			if (disableSystems)
			{
				// disable analytics
				GameAnalytics gameAnalytics = GetComponent<GameAnalytics>();
				if (gameAnalytics != null)
				{
					GameObject.Destroy(gameAnalytics);
				}

				GA_SpecialEvents gaSpec = GetComponent<GA_SpecialEvents>();
				if (gaSpec != null)
				{
					GameObject.Destroy(gaSpec);
				}
			}
		}

		void Start()
		{
			// A scene copy that finds an instance already set does nothing more in Start.
			if (_instance == null)
			{
				_instance = this;
				DontDestroyOnLoad(gameObject);
				StartApp(null);
			}
		}

		/// <summary>
		/// When no instance exists, the callback runs only after Initialize's subsystem setup
		/// finishes. Otherwise it runs at once.
		/// </summary>
		public static void GetInstance(Action<AppManager> callback)
		{
			if (_instance == null)
			{
				Initialize(() =>
				{
					if (callback != null)
					{
						callback(_instance);
					}
				});
			}
			else
			{
				if (callback != null)
				{
					callback(_instance);
				}
			}
		}

		public static void Initialize(Action onInit)
		{
			// With an existing instance, onInit runs at once, even if that instance's
			// IsInitialized is still false.
			if (_instance != null)
			{
				_instance.CheckTutorial();

				if (onInit != null)
				{
					onInit();
				}
				return;
			}

			AppManager prefab = Resources.Load<AppManager>("App Manager");

			_instance = Instantiate(prefab);

			if (_instance == null)
			{
				Debug.LogError("Could not load app manager");
			}
			else
			{
				// Removing "(Clone)" keeps the object's name the same as the prefab's.
				_instance.name = _instance.name.Replace("(Clone)", string.Empty).Trim();
				DontDestroyOnLoad(_instance.gameObject);

				_instance.StartApp(onInit);
			}
		}

		public void DataSave()
		{
			SaveManager.SaveData(PlayerData.Values);
		}

		public void DataReset()
		{
			SaveManager.ResetData();
			PlayerData.ResetPlayerValues();

			DataSave();
		}

		public void ResetApp()
		{
			DataReset();

			SceneManager.LoadScene("StartMenu");
		}

		public Dictionary<string, object> Parameters { get; protected set; }

		/// <summary>
		/// Adds the key if it is new and overwrites it if it already exists.
		/// </summary>
		public void SetParameter(string key, object val)
		{
			if (Parameters.ContainsKey(key))
			{
				Parameters[key] = val;
			}
			else
			{
				Parameters.Add(key, val);
			}
		}

		public T GetParameter<T>(string key, T defaultVal = default(T))
		{
			object val;

			// A stored value of a different type makes the cast throw. The default is returned
			// only when the key is missing.
			if (Parameters.TryGetValue(key, out val))
			{
				return (T)val;
			}
			else
			{
				return defaultVal;
			}
		}

		public bool HasParameter(string key)
		{
			return Parameters.ContainsKey(key);
		}

		public void ClearParameter(string key)
		{
			Parameters.Remove(key);
		}

		public void ResetParameters()
		{
			Parameters.Clear();
		}

		/// <summary>
		/// The scene event handlers added here are removed in TeardownApp.
		/// </summary>
		private void StartApp(Action onStart)
		{
			Application.targetFrameRate = 60;

			SceneManager.activeSceneChanged += HandleSceneChanged;
			SceneManager.sceneLoaded += HandleSceneLoaded;

			IsInitialized = false;

			Parameters = new Dictionary<string, object>();

			PlayerData = new PlayerData();
			SaveManager = new SaveManager();

			Quests = new QuestManager();
			Social = new SocialManager();
			Ads = new AdManager();
			Store = new StoreManager();

			// Reads the saved tier before Ads.Setup runs so analytics gets its dimension early.
			// Any value other than ShowContinueAds or NoAds is reported as ShowAds.
			int tier = SaveManager.GetValue<int>("AdTier", (int)AdTier.ShowAds, true);
			string tierStr = AdTier.ShowAds.ToString();
			switch(tier)
			{
			case (int)AdTier.ShowContinueAds:
				tierStr = AdTier.ShowContinueAds.ToString();
				break;

			case (int)AdTier.NoAds:
				tierStr = AdTier.NoAds.ToString();
				break;
			}

			AnalyticsDimension(tierStr);
			AnalyticsEvent("GameLoad.Start", Time.realtimeSinceStartup);

			if (audioInstance == null)
			{
				// The audio object is renamed to the prefab's name, which removes the "(Clone)"
				// that Instantiate adds.
				audioInstance = Instantiate<MasterAudio>(prefabAudio);

				if (audioInstance != null)
				{
					// make sure its the right name
					audioInstance.gameObject.name = prefabAudio.gameObject.name;
					DontDestroyOnLoad(audioInstance.gameObject);
				}
			}

			// A serialized audio instance is also kept across scene loads.
			if (audioInstance != null)
			{
				DontDestroyOnLoad(audioInstance.gameObject);
			}

			TextAsset tex = Resources.Load<TextAsset>("Localization");
			if (tex != null)
			{
				// Localized text is loaded only if the "Localization" resource exists. Otherwise
				// the text source is left unchanged.
				TextSource.Instance.Source = new CsvTextSource(tex);
			}

			if (imgFader != null)
			{
				// The fader starts fully transparent.
				imgFader.color = new Color(0, 0, 0, 0);
			}

			ShowLoadSpinner(false);

			InternetReachabilityVerifier net = GetComponent<InternetReachabilityVerifier>();
			if (net != null)
			{
				net.statusChangedDelegate += NetCheckStatusChange;
				// The coroutine sets the first network state, and the delegate keeps it updated
				// after that.
				StartCoroutine(NetCheckStartup(net));
			}
			else
			{
				Debug.LogError("Could not start net check");
			}

			Debug.LogFormat("Subsystem init: {0}", Time.realtimeSinceStartup);
			
			// This block runs after all three initialization observables have completed. Setup
			// runs only after that, so subsystems see loaded player data. Store.Setup runs before
			// Ads.Setup, which reads Store.HasPurchased.
			systemsInit = Observable
				.WhenAll(
					SaveManager.Initialize(),
					Store.Initialize(),
					Ads.Initialize())
				.Subscribe(unit =>
				{
					Debug.LogFormat("All subsystems initialized {0}", Time.realtimeSinceStartup);

					// If the save manager failed, PlayerData keeps the default values it was
					// created with.
					if (SaveManager.IsReady)
					{
						PlayerData.Values = SaveManager.LoadData();
					}
					else
					{
						Debug.LogWarning("Save manager failed to initialize");
					}

					// additional init
					Quests.Setup(this);
					Store.Setup(this);
					Ads.Setup(this);
					Notifier.Setup(this);

					AppStartTime = Time.time;

					// Cleared here so TeardownApp does not dispose a subscription that has already
					// finished.
					systemsInit = null;
					SetupAudio();

					CheckTutorial();

					if (onStart != null)
					{
						onStart();
					}

					// IsInitialized becomes true only after the start callback returns.
					IsInitialized = true;
				});
		}

		void NetCheckStatusChange(InternetReachabilityVerifier.Status newStatus)
		{
			IsNetworkConnected = (newStatus == InternetReachabilityVerifier.Status.NetVerified);

			Debug.LogFormat("Internet connection: {0}", IsNetworkConnected);
		}

		IEnumerator NetCheckStartup(InternetReachabilityVerifier netCheck)
		{
			// Reports no connection until the verifier reaches its verified status.
			IsNetworkConnected = false;

			yield return new WaitForEndOfFrame();
			yield return StartCoroutine(netCheck.waitForNetVerifiedStatus());

			IsNetworkConnected = (netCheck.status == InternetReachabilityVerifier.Status.NetVerified);

			Debug.LogFormat("Initial network check: {0}", IsNetworkConnected);
		}

		/// <summary>
		/// This runs on both destroy and quit. Running it twice does no more, because systemsInit
		/// is null the second time and removing a handler that is not there does nothing.
		/// </summary>
		void TeardownApp()
		{
			if (systemsInit != null)
			{
				systemsInit.Dispose();
				systemsInit = null;
			}

			InternetReachabilityVerifier net = GetComponent<InternetReachabilityVerifier>();
			if (net != null)
			{
				net.statusChangedDelegate -= NetCheckStatusChange;
			}

			SceneManager.sceneLoaded -= HandleSceneLoaded;
			SceneManager.activeSceneChanged -= HandleSceneChanged;
		}

		void HandleSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
		{
			Debug.LogFormat("Scene loaded, {0}", scene.name);
			// IsLoadingScene is set true on an active scene change and false when a scene finishes
			// loading. Both handlers clear the UI panel stack.
			IsLoadingScene = false;

			// clear screens from last scene
			UIPanel.ClearStack();
		}

		void HandleSceneChanged(Scene arg0, Scene scene)
		{
			Debug.LogFormat("Scene changed, {0}", scene.name);
			IsLoadingScene = true;
			ShowLoadSpinner(false);

			// clear screens from last scene
			UIPanel.ClearStack();
		}

		void OnDestroy()
		{
			TeardownApp();
		}

		void OnApplicationQuit()
		{
			TeardownApp();
		}

		void OnApplicationFocus(bool focus)
		{
			// Only losing focus clears the badge count to 0. Gaining focus does nothing.
			if (focus)
			{
				return;
			}

			// set badge number
			if (notifier != null)
			{
				notifier.SetBadge(0);
			}
		}

		void SetupAudio()
		{
			// Sets the volume now, then follows every later change of the sounds setting until
			// this object is destroyed.
			AudioListener.volume = PlayerData.sounds.Value ? 1 : 0;

			PlayerData.sounds
				.TakeUntilDestroy(this)
				.Subscribe(hasAudio => AudioListener.volume = (hasAudio ? 1 : 0));
		}
		
		void CheckTutorial()
		{
			// if InTutorial is true, means we are currently in a tutorial
			// dont' bother checking after that
			if (InTutorial)
			{
				return;
			}

			// A tutorial starts when the saved "TutorialComplete" value is false or missing.
			bool hasTutorial = !SaveManager.GetValue<bool>("TutorialComplete", false, false);
			if (hasTutorial)
			{
				StartTutorial();
			}
		}

		/// <summary>
		/// Returns false without doing anything if a tutorial is already running. The tutorial
		/// object persists across scenes until HandleTutorialComplete clears the flag and destroys
		/// it.
		/// </summary>
		public bool StartTutorial()
		{
			if (InTutorial)
			{
				return false;
			}

			InTutorial = true;

			Analytics.CustomEvent("Open Main Menu Before Tutorial");

			TutorialSystem tutePrefab = Resources.Load<TutorialSystem>("Tutorial");
			TutorialSystem tutor = Instantiate(tutePrefab);

			DontDestroyOnLoad(tutor.gameObject);
			tutor.App = this;
			tutor.StartTutorial();

			tutor.OnComplete += HandleTutorialComplete;

			return true;
		}

		void HandleTutorialComplete(TutorialSystem tutor)
		{
			Debug.Log("Tutorial ended");

			InTutorial = false;

			tutor.OnComplete -= HandleTutorialComplete;
			Destroy(tutor.gameObject);
		}
		
		#region Analytics		
		
		public void AnalyticsDimension(string dimension)
		{
			if (DisableSystems)
			{
				return;
			}

			GameAnalytics.SetCustomDimension01(dimension);
		}
		
		public void AnalyticsResource(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
		{
			if (DisableSystems)
			{
				return;
			}

			GameAnalytics.NewResourceEvent(flowType, currency, amount, itemType, itemId);
		}

		public void AnalyticsProgression(GAProgressionStatus status, string eventName, string eventValue)
		{
			if (DisableSystems)
			{
				return;
			}

			GameAnalytics.NewProgressionEvent(status, eventName, eventValue);
		}

		public void AnalyticsBusiness(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
		{
			if (DisableSystems)
			{
				return;
			}

			GameAnalytics.NewBusinessEventGooglePlay(currency, amount, itemType, itemId, cartType, receipt, signature);
		}

		public void AnalyticsEvent(string eventName)
		{
			if (DisableSystems)
			{
				return;
			}

			// A plain event goes to both Unity Analytics and GameAnalytics. The numeric form goes
			// only to GameAnalytics, and the dictionary form only to Unity Analytics.
			Analytics.CustomEvent(eventName);
			GameAnalytics.NewDesignEvent(eventName);
		}

		public void AnalyticsEvent(string eventName, float eventData)
		{
			if (DisableSystems)
			{
				return;
			}

			GameAnalytics.NewDesignEvent(eventName, eventData);
		}

		public void AnalyticsEventData(string eventName, IDictionary<string, object> data)
		{
			if (DisableSystems)
			{
				return;
			}

			Analytics.CustomEvent(eventName, data);
		}

		public void AnalyticsError(GAErrorSeverity level, string message)
		{
			if (DisableSystems)
			{
				return;
			}

			GameAnalytics.NewErrorEvent(level, message);
		}
		#endregion

		#region Jell fader option

		/// <summary>
		/// A negative duration uses defaultFadeTime. A duration below float.Epsilon sets the alpha
		/// at once, and any other duration tweens it. onComplete runs immediately when there is no
		/// fader or the fade is instant, and after the tween otherwise. The fader object is
		/// activated but never hidden here.
		/// </summary>
		public void Fade(float alpha, float duration, Action onComplete)
		{
			if (imgFader == null)
			{
				if (onComplete != null)
				{
					onComplete();
				}
				return;
			}

			if (duration < 0.0f)
			{
				duration = defaultFadeTime;
			}

			imgFader.gameObject.SetActive(true);

			if (duration < float.Epsilon)
			{
				// A timed fade still running would go on writing the alpha.
				imgFader.DOKill();
				imgFader.color = new Color(0.0f, 0.0f, 0.0f, alpha);

				if (onComplete != null)
				{
					onComplete();
				}
			}
			else
			{
				imgFader.DOFade(alpha, duration)
					.OnComplete(() =>
					{
						if (onComplete != null)
						{
							onComplete();
						}
					});
			}
		}

		#endregion		
		/// <summary>
		/// Same as the overload above, without a callback. The default of -1 selects
		/// defaultFadeTime, so Fade(1) tweens to black over 0.5 seconds unless the inspector
		/// changes that value.
		/// </summary>
		public void Fade(float alpha, float duration = -1.0f)
		{
			if (imgFader == null)
			{				
				return;
			}

			if (duration < 0.0f)
			{
				duration = defaultFadeTime;
			}

			imgFader.gameObject.SetActive(true);

			if (duration < float.Epsilon)
			{
				// A timed fade still running would go on writing the alpha.
				imgFader.DOKill();
				imgFader.color = new Color(0.0f, 0.0f, 0.0f, alpha);
			}
			else
			{
				imgFader.DOFade(alpha, duration);
			}
		}

		/// <summary>
		/// StartApp calls this with false, and so does every active scene change.
		/// </summary>
		public void ShowLoadSpinner(bool show)
		{
			loadingSpinner.SetActive(show);
		}

	}

}
