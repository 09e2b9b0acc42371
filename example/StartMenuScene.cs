using System;
using System.Reflection;
using Brinonor.OilHunt2;
using Brinonor.OilHunt2.Store;
using DarkTonic.MasterAudio;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Example.Builders;

namespace Example
{
	/// <summary>
	/// The "StartMenu" scene: the beach world, its sounds and the menu canvas with its panels.
	/// The player and the balloon come from the prefabs that GameSettings names.
	/// </summary>
	public static class StartMenuScene
	{
		public static void Build()
		{
			Camera cam = new GameObject("Main Camera", typeof(Camera)).GetComponent<Camera>();
			cam.transform.position = new Vector3(0f, 0f, -10f);

			StartMenu start = new GameObject("Start Menu").AddComponent<StartMenu>();
			Set(start, "cam", cam);

			Transform world = new GameObject("World").transform;
			Set(start, "playerPosition", Point(world, "Player Position", 2f, -3f));
			Set(start, "playerPositionSad", Point(world, "Player Position Sad", -1f, -3f));
			Set(start, "shipPosition", Point(world, "Ship Position", -3f, -2f));
			Set(start, "oilFill", Gauge(world, "Oil Gauge", 1f));
			// One object per quest, shown once the quest is won.
			foreach (OverworldSettings.QuestData quest in OverworldSettings.Instance.quests)
			{
				Child(world, quest.sceneId.Substring(quest.sceneId.LastIndexOf('/') + 1));
			}

			GameObject audio = new GameObject("Audio", typeof(DynamicSoundGroupCreator));
			Set(start, "sounds", audio.GetComponent<DynamicSoundGroupCreator>());
			Set(start, "music", Child(audio.transform, "Music", typeof(PlaylistController)).GetComponent<PlaylistController>());
			Set(start, "waves", Child(audio.transform, "Waves", typeof(PlaylistController)).GetComponent<PlaylistController>());
			Set(start, "playlistWaves", "Waves");
			Set(start, "fadeTime", 1f);
			Set(start, "sfxOilDeposit", "Oil_Deposit");
			Set(start, "panUp", 10f);
			Set(start, "panTime", 2f);
			Set(start, "txtRateTitle", "RateTitle");
			Set(start, "txtRateMessage", "RateMessage");
			Set(start, "txtConfirmReset", "ConfirmReset");
			Set(start, "txtConfirmExit", "ConfirmExit");
			Set(start, "txtRewardGeneric", "RewardGeneric");
			Set(start, "txtRewardCaps", "RewardCaps");

			GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
			UIStartMenu ui = canvas.AddComponent<UIStartMenu>();
			Set(start, "uiRoot", ui);

			UIQuestDisplay quests = Ui(canvas.transform, "Quests", typeof(UIQuestDisplay)).GetComponent<UIQuestDisplay>();
			GameObject inProgress = Ui(quests.transform, "In Progress");
			Set(quests, "rootInProgress", inProgress);
			Set(quests, "imageProgress", Ui(inProgress.transform, "Progress", typeof(Image)).GetComponent<Image>());
			Set(quests, "rootComplete", Ui(quests.transform, "Complete"));
			QuestTexts(quests, inProgress.transform);
			Set(ui, "questDisplay", quests);

			UILevelProgress progress = Ui(canvas.transform, "Level Progress", typeof(UILevelProgress), typeof(CanvasGroup)).GetComponent<UILevelProgress>();
			progress.gameObject.SetActive(false);
			Set(progress, "canvasGroup", progress.GetComponent<CanvasGroup>());
			Set(progress, "posCharacterDisplay", Ui(progress.transform, "Character").transform);
			Set(progress, "dotActiveStart", Ui(progress.transform, "Dot Start").transform);
			Set(progress, "dotActiveEnd", Ui(progress.transform, "Dot End").transform);
			Transform dots = Ui(progress.transform, "Levels").transform;
			Set(progress, "rootLevelLoading", dots);
			Set(progress, "prefabLevelDot", Ui(dots, "Dot", typeof(Image)).GetComponent<Image>());
			GameObject goal = Ui(dots, "Goal", typeof(Image));
			Set(progress, "unlockGoal", goal.transform);
			Set(progress, "unlockGoalDisplay", goal.GetComponent<Image>());
			Set(progress, "unlockGoalLabel", Label(goal.transform, "Label"));
			Set(progress, "animTime", 1f);
			Set(progress, "animDotTime", 0.3f);
			Set(progress, "fadeTime", 0.5f);
			Set(progress, "pauseTime", 0.3f);
			Set(progress, "easeDotOn", Ease.OutBack);
			Set(progress, "easeDotOff", Ease.InBack);
			Set(ui, "levelProgress", progress);

			GameObject bar = Ui(canvas.transform, "Buttons", typeof(CanvasGroup));
			Set(ui, "buttonRoot", bar);
			Set(ui, "buttonGroup", bar.GetComponent<CanvasGroup>());
			Button play = Ui(bar.transform, "Play", typeof(Button)).GetComponent<Button>();
			TextMeshProUGUI labelPlay = Label(play.transform, "Label");
			labelPlay.text = "Play";
			Set(ui, "btnPlay", play);
			Set(ui, "labelPlay", labelPlay);
			Set(ui, "mainButton", play.transform);
			Set(ui, "hideTime", 0.5f);
			Set(ui, "scaleUp", 1.1f);
			Set(ui, "scaleTime", 0.3f);
			Set(ui, "loops", 2);
			Set(ui, "pause", 1f);
			Set(ui, "ease", Ease.InOutSine);

			UIStartPopup popup = Ui(bar.transform, "Popup", typeof(UIStartPopup)).GetComponent<UIStartPopup>();
			Button open = Ui(popup.transform, "Open", typeof(Button)).GetComponent<Button>();
			open.onClick.AddListener(popup.OpenMenuToggle);
			Set(popup, "graphicOpen", Ui(open.transform, "Arrow").transform);
			GameObject menu = Ui(popup.transform, "Menu", typeof(VerticalLayoutUpwards));
			Set(popup, "buttonRoot", menu.transform);
			Set(popup, "layout", menu.GetComponent<VerticalLayoutUpwards>());
			Set(popup, "subButtons", new[]
			{
				SubButton(menu.transform, "Achievements", start.ButtonAchievements),
				SubButton(menu.transform, "Tutorial", start.ButtonTutorial),
				SubButton(menu.transform, "Rate", start.ButtonRate),
				SubButton(menu.transform, "Reset", start.ButtonResetData),
				SubButton(menu.transform, "Exit", start.ButtonExit),
			});
			Set(popup, "spacingCollapsed", -100f);
			Set(popup, "spacingOpened", 20f);
			Set(popup, "animTime", 0.3f);
			Set(popup, "easingOpen", Ease.OutBack);
			Set(popup, "easingClose", Ease.InBack);
			Set(ui, "buttonPopup", popup);

			UITokenCounter tokens = Ui(canvas.transform, "Tokens", typeof(UITokenCounter)).GetComponent<UITokenCounter>();
			Set(tokens, "labelCount", Label(tokens.transform, "Count"));
			Set(ui, "tokenCount", tokens);

			UIPanel settings = Ui(canvas.transform, "Settings", typeof(UIPanel)).GetComponent<UIPanel>();
			Set(ui, "toggleSounds", Toggle(settings.transform, "Sounds"));
			Set(ui, "toggleNotifications", Toggle(settings.transform, "Notifications"));
			Set(ui, "panelSettings", settings);
			Set(ui, "btnSettings", PanelButton(bar.transform, "Settings", settings));

			// Saved inactive: it wakes, and reads the store, when it is first shown.
			UIStoreInterface store = Ui(canvas.transform, "Store", typeof(UIStoreInterface)).GetComponent<UIStoreInterface>();
			store.gameObject.SetActive(false);
			Set(store, "itemSmall", StoreItem(store.transform, "Small"));
			Set(store, "itemMedium", StoreItem(store.transform, "Medium"));
			Set(store, "itemLarge", StoreItem(store.transform, "Large"));
			NoAdsItem(store.transform);
			Set(store, "hideObjects", new GameObject[0]);
			// The store fades, so it loses focus (and hides the token counter) once it is closed.
			FieldInfo field = typeof(UIPanel).GetField("animationSettings", BindingFlags.Instance | BindingFlags.NonPublic);
			object fade = field.GetValue(store);
			fade.GetType().GetField("Animate").SetValue(fade, true);
			fade.GetType().GetField("Group").SetValue(fade, store.gameObject.AddComponent<CanvasGroup>());
			fade.GetType().GetField("TransitionTime").SetValue(fade, 0.3f);
			field.SetValue(store, fade);
			Set(ui, "panelStore", store);
			Set(ui, "btnStore", PanelButton(bar.transform, "Store", store));
			CheatPanel.Build();
		}

		static Transform Point(Transform parent, string name, float x, float y)
		{
			Transform point = Child(parent, name).transform;
			point.position = new Vector3(x, y, 0f);
			return point;
		}

		/// <summary>A SpriteFill with its fill sprite.</summary>
		public static SpriteFill Gauge(Transform parent, string name, float amount)
		{
			SpriteFill gauge = Child(parent, name, typeof(SpriteFill)).GetComponent<SpriteFill>();
			Set(gauge, "fill", Child(gauge.transform, "Oil").transform);
			Set(gauge, "fillAmount", amount);
			return gauge;
		}

		/// <summary>The quest panel's labels (the unlock text is punched, so they have a RectTransform), text ids and step times.</summary>
		static void QuestTexts(UIQuestDisplay quests, Transform inProgress)
		{
			Set(quests, "labelNextUnlock", Ui(inProgress, "Next Unlock", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
			Set(quests, "labelAreaName", Ui(inProgress, "Area", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
			Set(quests, "labelProgressCounter", Ui(inProgress, "Counter", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
			Set(quests, "labelMissionCount", Ui(inProgress, "Mission", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
			Set(quests, "unlockId", "QuestUnlock");
			Set(quests, "textDisplayTime", 2f);
			Set(quests, "alertScale", new Vector3(0.2f, 0.2f, 0f));
			Set(quests, "alertTime", 0.3f);
			Set(quests, "fillTime", 0.5f);
			Set(quests, "hideTime", 1f);
			Set(quests, "sfxLevelUp", "Quest_LevelUp");
		}

		/// <summary>A UI object: its transform is a RectTransform.</summary>
		static GameObject Ui(Transform parent, string name, params Type[] components)
		{
			GameObject go = Child(parent, name, components);
			go.AddComponent<RectTransform>();
			return go;
		}

		static CanvasGroup SubButton(Transform parent, string name, UnityEngine.Events.UnityAction onClick)
		{
			GameObject go = Ui(parent, name, typeof(Button), typeof(CanvasGroup));
			go.GetComponent<RectTransform>().sizeDelta = new Vector2(160f, 160f);
			go.GetComponent<Button>().onClick.AddListener(onClick);
			return go.GetComponent<CanvasGroup>();
		}

		static UISliderToggle Toggle(Transform parent, string name)
		{
			UISliderToggle toggle = Ui(parent, name, typeof(UISliderToggle), typeof(Slider)).GetComponent<UISliderToggle>();
			Set(toggle, "slider", toggle.GetComponent<Slider>());
			Set(toggle, "label", Label(toggle.transform, "Label"));
			Set(toggle, "textOn", "On");
			Set(toggle, "textOff", "Off");
			Set(toggle, "labelColorOn", Color.white);
			Set(toggle, "labelColorOff", new Color(0.5f, 0.5f, 0.5f, 1f));
			return toggle;
		}

		static UIStoreItem StoreItem(Transform parent, string name)
		{
			UIStoreItem item = Ui(parent, name, typeof(UIStoreItem), typeof(Button)).GetComponent<UIStoreItem>();
			Set(item, "labelPrice", Label(item.transform, "Price"));
			Set(item, "labelContentCount", Label(item.transform, "Count"));
			item.GetComponent<Button>().onClick.AddListener(item.HandlePurchase);
			return item;
		}

		/// <summary>The remove-ads purchase, in the store and in the game-over offer.</summary>
		public static void NoAdsItem(Transform parent)
		{
			UIStoreNoAdsItem noAds = Ui(parent, "No Ads", typeof(UIStoreNoAdsItem), typeof(Button)).GetComponent<UIStoreNoAdsItem>();
			Set(noAds, "labelPrice", Label(noAds.transform, "Price"));
			Set(noAds, "buttonPurchase", noAds.GetComponent<Button>());
			noAds.GetComponent<Button>().onClick.AddListener(noAds.HandlePurchase);
		}

		/// <summary>The button opens the panel; the panel's Close button, or Escape, closes it.</summary>
		static Button PanelButton(Transform bar, string name, UIPanel panel)
		{
			Button button = Ui(bar, name, typeof(Button)).GetComponent<Button>();
			button.onClick.AddListener(() => panel.ShowPanel(true));
			Ui(panel.transform, "Close", typeof(Button), typeof(UIBackButton)).GetComponent<Button>().onClick.AddListener(() => panel.ShowPanel(false));
			return button;
		}
	}
}
