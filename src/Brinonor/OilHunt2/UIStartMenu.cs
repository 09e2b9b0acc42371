/*
 * Root controller of the start menu, exposing its panels and buttons as read-only properties. Init
 * wires the play button to StartMenu and refreshes and shows the quest display. It also hides the
 * settings and store panels, binds the sound and notification toggles to player data, and starts
 * an endless pulse on the main button. HideButtons and ShowButtons slide the button group, and
 * isAnimatingButtons makes any call made during a slide return early.
 */
using HedgehogTeam.EasyTouch;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Audio;
using UnityToolbag.TextSource;
using TMPro;

using DG.Tweening;
using DarkTonic.MasterAudio;

using UniRx;

namespace Brinonor.OilHunt2
{
	public class UIStartMenu : MonoBehaviour
	{	
		[SerializeField] protected UILevelProgress levelProgress;
		[SerializeField] protected UIPanel panelSettings;
		[SerializeField] protected UISliderToggle toggleSounds;
		[SerializeField] protected UISliderToggle toggleNotifications;
		[SerializeField] protected UIPanel panelStore;
		[SerializeField] protected UIQuestDisplay questDisplay;

		[SerializeField] protected TextMeshProUGUI labelPlay;
		[SerializeField] protected GameObject buttonRoot;
		[SerializeField] protected CanvasGroup buttonGroup;
		[SerializeField] protected Button btnPlay;
		[SerializeField] protected Button btnSettings;
		[SerializeField] protected Button btnStore;
		[SerializeField] protected UIStartPopup buttonPopup;
		[SerializeField] protected UITokenCounter tokenCount;

		[Header("Button Anim")]
		[SerializeField] protected float hideTime;
		[SerializeField] protected RectTransform mainButton;
		[SerializeField] protected float scaleUp;
		[SerializeField] protected float scaleTime;
		[SerializeField] protected int loops;
		[SerializeField] protected float pause;
		[SerializeField] protected Ease ease;

		public GameObject ButtonRoot
		{
			get { return this.buttonRoot; }
		}
		public CanvasGroup ButtonGroup
		{
			get { return this.buttonGroup; }
		}
		public Button BtnPlay
		{
			get { return this.btnPlay; }
		}
		public Button BtnSettings
		{
			get { return this.btnSettings; }
		}
		public Button BtnStore
		{
			get { return this.btnStore; }
		}
		public UIStartPopup ButtonPopup
		{
			get { return this.buttonPopup; }
		}
		public TextMeshProUGUI LabelPlay
		{
			get { return this.labelPlay; }
		}
		public UIQuestDisplay QuestDisplay
		{
			get { return this.questDisplay; }
		}
		public UILevelProgress LevelProgress
		{
			get { return this.levelProgress; }
		}
		public UIPanel PanelSettings
		{
			get { return this.panelSettings; }
		}
		public UIPanel PanelStore
		{
			get { return this.panelStore; }
		}
		/// <summary>
		/// When true, ShowButtons returns immediately.
		/// </summary>
		public bool IgnoreShowButton {get;set;}


		private bool isAnimatingButtons;
		/// <summary>
		/// Set by ShowButtons and not cleared by HideButtons, so once it is set every later
		/// ShowButtons call returns early.
		/// </summary>
		private bool isButtonsShowing;


		public void Init(StartMenu start)
		{
			btnPlay.onClick.AddListener(start.ButtonStartGame);

			var updatePlayLabel = labelPlay.GetComponent<TextSourceField>();
			if(updatePlayLabel != null) { updatePlayLabel.TextSourceUpdate(); }

			AppManager app = AppManager.Instance;
			QuestManager quests = app.Quests;
			// Snapshots are built before the quest panel is shown, so its OnEnable has data to
			// display.
			questDisplay.QuestUpdate(quests);
			questDisplay.ShowPanel(show:true);

			panelSettings.ShowPanel(show:false);
			toggleSounds.ConnectBoolReactive(app.PlayerData.sounds);
			toggleNotifications.ConnectBoolReactive(app.PlayerData.notifications);
			panelStore.ShowPanel(show:false);

			if(tokenCount != null) { 
				tokenCount.Setup();
				tokenCount.Show(false);
			}
			
			// Each cycle pulses the button up to scaleUp and back loops times (two yoyo halves per
			// pulse; e.g. loops 2 gives 4 tween steps), settles at scale one, waits pause, and
			// repeats forever.
			DOTween.Sequence().Append(mainButton.DOScale(new Vector3(scaleUp, scaleUp, scaleUp), scaleTime).SetEase(ease).SetLoops(loops * 2, LoopType.Yoyo)).Append(mainButton.DOScale(Vector3.one, scaleTime).SetEase(ease)).AppendInterval(pause).SetLoops(-1).Play();
		}

		public void HideButtons()
		{
			if (isAnimatingButtons) { return; }
			isAnimatingButtons = true;
			this.ButtonGroup.interactable = false;
			// The popup is closed before the group slides away.
			this.buttonPopup.OpenMenu(false);
			RectTransform rect = this.ButtonGroup.GetComponent<RectTransform>();
			if(rect == null) { return; }
			// The group slides to anchored Y -170 and becomes clickable again only when the slide
			// finishes.
			rect.DOAnchorPosY(-170, hideTime).SetEase(Ease.InBack).OnComplete(()=>
			{
				this.ButtonGroup.interactable = true;
				isAnimatingButtons = false;
			});
		}

		public void ShowButtons()
		{
			if(this.IgnoreShowButton) { return; }
			if (isAnimatingButtons || isButtonsShowing) { return; }
			isButtonsShowing = true;
			isAnimatingButtons = true;
			this.ButtonGroup.interactable = false;
			this.buttonRoot.SetActive(true);
			RectTransform rect = this.ButtonGroup.GetComponent<RectTransform>();
			if(rect == null) { return; }
			// From() starts the group at anchored Y -170 and moves it back to its current position
			// over one second.
			rect.DOAnchorPosY(-170, 1f).From().SetEase(Ease.OutBack).OnComplete(()=>
			{	
				isAnimatingButtons = false;
				this.ButtonGroup.interactable = true;
			});
		}
	}
}
