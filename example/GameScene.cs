using Brinonor.OilHunt2;
using DarkTonic.MasterAudio;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Example.Builders;

namespace Example
{
	/// <summary>
	/// The "Game" scene, and the pipe and level-block prefabs that the settings and levels name.
	/// </summary>
	public static class GameScene
	{
		public static void Register()
		{
			EngineLoop.RegisterPrefab("Pipe", () => new GameObject("Pipe", typeof(OilPipe)));
			EngineLoop.RegisterPrefab("Block", () => Block("Block", true));
			EngineLoop.RegisterPrefab("Backdrop", () => Block("Backdrop", false));
			EngineLoop.Scenes["Game"] = Build;
		}

		/// <summary>A block 6 wide; with a cave of 20 oil 3 below the ground.</summary>
		static GameObject Block(string name, bool hasCave)
		{
			GameObject root = new GameObject(name, typeof(LevelBlock));
			Set(root.GetComponent<LevelBlock>(), "width", 6f);
			if (hasCave)
			{
				GameObject cave = Child(root.transform, "Cave", typeof(OilCaveView), typeof(OilCaveData));
				cave.transform.localPosition = new Vector3(0, -3, 0);
				Set(cave.GetComponent<OilCaveView>(), "size", new Vector2(2, 2));
				OilCaveData data = cave.GetComponent<OilCaveData>();
				Set(data, "oilAmount", 20f);
				Set(data, "oilLevel", 0.8f);
				Set(data, "view", cave.GetComponent<OilCaveView>());
			}
			return root;
		}

		static void Build()
		{
			// First, so that the screens find it when they wake.
			GameManagerV2 manager = new GameObject("Game", typeof(GameManagerV2)).GetComponent<GameManagerV2>();
			Camera cam = new GameObject("Main Camera", typeof(Camera)).GetComponent<Camera>();
			cam.transform.position = new Vector3(0, 0, -10);
			Set(manager, "gameCamera", cam);
			Set(manager, "level", Resources.Load<LevelData>("Level_1_1"));
			Set(manager, "music", Child(manager.transform, "Music", typeof(PlaylistController)).GetComponent<PlaylistController>());
			Set(manager, "worldSounds", Child(manager.transform, "World Sounds", typeof(PlaylistController)).GetComponent<PlaylistController>());
			Set(manager, "sounds", new GameManagerBase.SoundSettings
			{
				fadeTime = 1f,
				fadeTimeNoAnim = 0.5f,
				monsterOilDeposit = "Monster_OilDeposit",
				gameWin = "Game_Win",
				gameOver = "Game_Over",
				oilFlood = "Oil_Flood"
			});

			GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
			GameUI ui = canvas.AddComponent<GameUI>();
			Set(manager, "ui", ui);

			Image oil = Child(canvas.transform, "Oil", typeof(Image)).GetComponent<Image>();
			Set(ui, "oilRatio", oil);
			Set(ui, "labelOilRatio", Child(oil.transform, "Label", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
			Text energy = Child(canvas.transform, "Energy", typeof(Text)).GetComponent<Text>();
			energy.text = "Energy";
			Set(ui, "labelEnergy", energy);
			Text collected = Child(canvas.transform, "Oil Collected", typeof(Text)).GetComponent<Text>();
			collected.text = "Oil";
			Set(ui, "labelOilCollected", collected);

			Button pause = Child(canvas.transform, "Pause", typeof(Button)).GetComponent<Button>();
			pause.onClick.AddListener(() => manager.PauseGame(true));
			Set(ui, "pauseButton", pause);

			UICaveRun caveRun = Child(canvas.transform, "Cave Run", typeof(UICaveRun)).GetComponent<UICaveRun>();
			Set(caveRun, "showState", true);
			UIPipeButton pipe = Child(caveRun.transform, "Pipe", typeof(Button), typeof(SkeletonGraphic), typeof(UIPipeButton)).GetComponent<UIPipeButton>();
			Set(pipe, "button", pipe.GetComponent<Button>());
			Set(pipe, "graphic", pipe.GetComponent<SkeletonGraphic>());
			pipe.Button.onClick.AddListener(manager.Dig);
			Set(caveRun, "buttons", new[] { pipe });
			Set(ui, "caveRun", caveRun);

			UIPause pauseUI = Child(canvas.transform, "Pause Menu", typeof(UIPause)).GetComponent<UIPause>();
			Child(pauseUI.transform, "Resume", typeof(Button), typeof(UIBackButton)).GetComponent<Button>().onClick.AddListener(pauseUI.ButtonResume);
			Child(pauseUI.transform, "Restart", typeof(Button)).GetComponent<Button>().onClick.AddListener(pauseUI.ButtonRestart);
			Child(pauseUI.transform, "Leave", typeof(Button)).GetComponent<Button>().onClick.AddListener(pauseUI.ButtonLeave);
			Set(ui, "pauseUI", pauseUI);

			UIContinue continueUI = Child(canvas.transform, "Continue", typeof(UIContinue)).GetComponent<UIContinue>();
			Button token = Child(continueUI.transform, "Token", typeof(Button)).GetComponent<Button>();
			token.onClick.AddListener(continueUI.ButtonToken);
			Set(continueUI, "buttonToken", token);
			Button ad = Child(continueUI.transform, "Ad", typeof(Button)).GetComponent<Button>();
			ad.onClick.AddListener(continueUI.ButtonAd);
			Set(continueUI, "buttonAd", ad);
			Child(continueUI.transform, "Skip", typeof(Button)).GetComponent<Button>().onClick.AddListener(continueUI.ButtonSkip);
			Set(continueUI, "imgTimer", Child(continueUI.transform, "Timer", typeof(Image)).GetComponent<Image>());
			GameObject flood = Child(continueUI.transform, "Oil Flood", typeof(Image));
			flood.SetActive(false);
			Set(continueUI, "oilFlood", flood);
			Set(ui, "continueUI", continueUI);

			UIGameOver gameOver = Child(canvas.transform, "Game Over", typeof(UIGameOver)).GetComponent<UIGameOver>();
			GameObject offer = Child(gameOver.transform, "Offer");
			Set(gameOver, "offerPanel", offer);
			StartMenuScene.NoAdsItem(offer.transform);
			GameObject buttons = Child(gameOver.transform, "Buttons");
			Set(gameOver, "buttonPanel", buttons);
			Set(gameOver, "HideObjects", new[] { pause.gameObject });
			Child(buttons.transform, "Restart", typeof(Button)).GetComponent<Button>().onClick.AddListener(manager.GameReset);
			Child(buttons.transform, "Menu", typeof(Button)).GetComponent<Button>().onClick.AddListener(manager.MenuReturn);
			Set(ui, "gameOver", gameOver);
			CheatPanel.Build();
		}
	}
}
