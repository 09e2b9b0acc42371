/*
 * Runs the start screen. After AppManager finishes initializing it calls InitMenu, which resolves
 * settings, starts the waves playlist and initializes the UI. InitMenu then calls BuildWorld,
 * which places the player and balloon, shows won quests, and either plays the entrance sequence or
 * simply fades in. Entrance and exit are DOTween sequences held in startSequence: AnimateExit
 * refuses to start while one exists, and both clear it on completion. Starting a game loads the
 * "Game" scene asynchronously from PlayLevel, behind either a camera pan with a loader or a full
 * fade.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityToolbag;
using UnityToolbag.TextSource;
using TextSource = UnityToolbag.TextSource.TextSource;
using DG.Tweening;
using UniRx;
using DarkTonic.MasterAudio;
using SpineExtensions;
using Brinonor.OilHunt2.SocialGame;
using Brinonor.OilHunt2.Tutorial;

namespace Brinonor.OilHunt2
{
	public class StartMenu : MonoBehaviour
	{
		[Header("Settings References")]
		[SerializeField] protected GameSettings gameSettings;
		[SerializeField] protected OverworldSettings worldSettings;

		[Header("Object References")]
		[SerializeField] protected Transform playerPosition;
		[SerializeField] protected Transform playerPositionSad;
		[SerializeField] protected Transform shipPosition;
		[SerializeField] protected UIStartMenu uiRoot;
		[SerializeField] protected Camera cam;
		[SerializeField] protected PlayerCatcher player;
		[SerializeField] protected Balloon ship;
		/// <summary>
		/// Emptied in InitMenu when no level is won, set to winFill when the entrance starts, and
		/// tweened to 1 on a winning entrance.
		/// </summary>
		[SerializeField] protected SpriteFill oilFill;
		[SerializeField] protected UITokenCounter tokenCount;

		[Header("Sound")]
		[SerializeField] protected DynamicSoundGroupCreator sounds;
		[SerializeField] protected string playlistMusic;
		[SerializeField] protected string playlistWaves;
		[SerializeField] protected PlaylistController music;
		[SerializeField] protected PlaylistController waves;
		[SerializeField] protected float fadeTime;
		[SoundGroup][SerializeField] protected string sfxOilDeposit;

		[SerializeField] [Header("Loading")]
		protected float panUp;
		[SerializeField] protected float panTime;

		[Header("Texts")]
		[TextSourceId][SerializeField] protected string txtRateTitle;
		[TextSourceId][SerializeField] protected string txtRateMessage;
		[SerializeField][TextSourceId] protected string txtConfirmReset;
		[SerializeField][TextSourceId] protected string txtConfirmExit;
		[TextSourceId][SerializeField] protected string txtRewardGeneric;
		[TextSourceId][SerializeField] protected string txtRewardCaps;

		[Header("Rating IDs")]
		[SerializeField] protected string ratingAppleId;
		[SerializeField] protected string ratingGoogleId;

		[Header("Debug")]
		[SerializeField] protected bool noAnimation;
		/// <summary>
		/// Forces the entrance when the IsAnimating parameter is false, with debugWin picking the
		/// outcome.
		/// </summary>
		[SerializeField] protected bool debugEntryAnim;
		[SerializeField] protected bool debugWin;

		/// <summary>
		/// True after a losing entrance, where the player stays hanging from the balloon, so the
		/// exit skips the walk-and-board steps.
		/// </summary>
		bool atBalloonPosition;
		/// <summary>
		/// Set by DisplayQuests and consumed only in the entrance sequence's completion.
		/// </summary>
		bool askForRating;
		OverworldSettings.QuestData rewardQuest;
		Sequence startSequence;
		/// <summary>
		/// Set true only when the exit sequence starts, so IsAnimating reports true only during the
		/// launch.
		/// </summary>
		bool isAnimating;

		/// <summary>
		/// Raised at the end of InitMenu, and again when ButtonTutorial starts a tutorial.
		/// </summary>
		public static event Action<StartMenu> OnInitialize;

		public static StartMenu Instance { get; protected set; }

		public Camera Cam { get { return cam; } }
		public UIStartMenu UI { get { return uiRoot; } }
		/// <summary>
		/// Needs a sequence that both exists and is playing; a paused sequence reports false.
		/// </summary>
		public bool IsAnimating
		{
			get
			{
				if (startSequence == null)
					return false;

				if (startSequence.IsPlaying())
					return isAnimating;

				return false;
			}
		}

		public PlayerCatcher Player { get { return player; } }
		/// <summary>
		/// Adds BoundsMax.y to the transform's height: a player at y 2 with BoundsMax.y 1.5 gives a
		/// head at y 3.5.
		/// </summary>
		public Vector3 PlayerHeadPos
		{
			get
			{
				Vector3 pos = player.transform.position;
				pos.y += player.BoundsMax.y;
				return pos;
			}
		}

		[SerializeField]
		protected float winFill = 0.5f;


		/// <summary>
		/// Both playlists stay off until initialization: SetupPlaylist re-enables waves, and
		/// DisplayQuests re-enables music.
		/// </summary>
		void Start()
		{
			music.gameObject.SetActive(false);
			waves.gameObject.SetActive(false);

			AppManager.Initialize(InitMenu);
		}

		/// <summary>
		/// Instance is assigned here rather than in Awake, so it stays null until AppManager calls
		/// back.
		/// </summary>
		void InitMenu()
		{
			Instance = this;

			if (gameSettings == null)
			{
				gameSettings = GameSettings.Instance;
			}

			if (worldSettings == null)
			{
				worldSettings = OverworldSettings.Instance;
			}

			var manager = AppManager.Instance;
			manager.AnalyticsEvent("GameLoad.End", Time.realtimeSinceStartup);

			if (manager.PlayerData.levelsWon.Value == 0)
			{
				oilFill.FillAmount = 0f;
			}

			// check for fade WHEN CALLING BEGIN
			// not during runtime!
			manager.Fade(1f, -1f);

			// Sound groups are created before any playlist or sound effect is started below.
			sounds.CreateItems();

			SetupPlaylist(waves, playlistWaves);

			if (uiRoot != null)
			{
				uiRoot.gameObject.SetActive(true);
				uiRoot.Init(this);
			}

			// Every parameter must be read before BuildWorld, because BuildWorld calls
			// ResetParameters at its end.
			var bootUpdate = manager.GetParameter<bool>("FromBoot");
			Debug.LogFormat("From boot {0}", bootUpdate);
			if (bootUpdate)
			{
				manager.Social
					.Initialize()
					.TakeUntilDestroy(this)
					.Subscribe();

			}

			BuildWorld();

			if (OnInitialize != null)
			{
				OnInitialize(this);
			}
		}

		void OnDestroy()
		{
			Instance = null;
		}

		/// <summary>
		/// Player and balloon are instantiated from prefabs only when the scene doesn't already
		/// reference them.
		/// </summary>
		void BuildWorld()
		{
			if (player == null)
			{
				player = Instantiate<PlayerCatcher>(gameSettings.prefabs.player);
			}

			if (ship == null)
			{
				ship = Instantiate<Balloon>(gameSettings.prefabs.balloon);
			}

			ship.transform.position = shipPosition.position;


			var manager = AppManager.Instance;
			// AnimateExit sets this parameter before loading the game scene.
			var appearAnim = manager.GetParameter<bool>("IsAnimating");
			if (!appearAnim && debugEntryAnim)
			{
				appearAnim = true;
			}

			player.SpineSprite.Initialize(overrideSkin: true);
			player.SpineSprite.skeleton.FlipX = true;
			if (manager.PlayerData.levelsWon.Value > 0)
			{
				player.SetAnim(0, player.RandomHappy, true);
				player.transform.position = playerPosition.position;
			} else {
				player.SetAnim(0, player.anims.beachSad, true);
				player.transform.position = playerPositionSad.position;
			}

			// Cleared before DisplayQuests, which may set them again.
			askForRating = false;
			rewardQuest = null;
			DisplayQuests();

			var questAlert = manager.GetParameter<bool>("QuestUpdate");
			if (questAlert)
			{
				manager.Notifier.NotificationUpdate();
			}

			// Starts empty; a winning entrance sets it to full before draining it into the gauge.
			ship.Fill = 0f;
			ship.PlayIdle(true);

			if (appearAnim && !noAnimation)
			{
				AnimateEntrance();
			} else {
				manager.Fade(0f);
			}
			manager.ResetParameters();
		}

		/// <summary>
		/// Toggles each quest's scene object by won state and counts won quests flagged
		/// advanceMusic. It then restarts the music and skips one song per such quest: with two of
		/// them, it restarts and calls PlayNextSong twice.
		/// </summary>
		public void DisplayQuests()
		{
			int playlistAdvances = 0;
			var manager = AppManager.Instance;
			foreach (var data in worldSettings.quests)
			{
				var go = data.sceneId.FindByScenePath();
				if (go == null)
					continue;

				var isWon = manager.Quests.IsQuestWon( data.id );
				go.SetActive( isWon );
				if (isWon && data.advanceMusic)
				{
					Debug.Log(data.id + " advance music playlist");
					playlistAdvances++;
				}
			}

			if (manager.Quests.QuestAchieved != null)
			{
				var data = manager.Quests.QuestAchieved;
				// IndexOf gives -1 when the achieved quest isn't in the array; the rating is then
				// asked only if -1 is a breakpoint.
				int dataIndex = Array.IndexOf(worldSettings.quests, data);
				Debug.LogFormat("Quest achieved: {0}, index: {1}", data.id, dataIndex);
				if (worldSettings.rateBreakpoints.Contains(dataIndex))
				{
					askForRating = true;
				}

				if (manager.Social.IsAuthenticated)
				{
					manager.Social.ReportQuestComplete( data.id );
				}

				if (worldSettings.DoRewardQuests && worldSettings.QuestRewardTokens > 0)
				{
					rewardQuest = data;

					// Tokens are added and saved immediately; rewardQuest only drives the popup
					// later.
					manager.PlayerData.continueTokenCount.Value += worldSettings.QuestRewardTokens;
					manager.DataSave();
				}
			}

			Action setupMusic = () =>
			{
				music.RestartPlaylist();
				for (var i = 0; i < playlistAdvances; i++)
				{
					music.PlayNextSong();
				}
			};

			// An inactive or unready controller is enabled and then configured one frame later.
			if (music.ControllerIsReady)
			{
				setupMusic();
			} else {
				music.gameObject.SetActive(true);

				Observable.NextFrame()
					.Subscribe(_ =>
					{
						setupMusic();
					});
			}
		}


		/// <summary>
		/// The fade is forced fully covered and then faded out, so the sequence below plays as the
		/// screen clears.
		/// </summary>
		void AnimateEntrance()
		{
			var appManager = AppManager.Instance;
			appManager.Fade(1f, 0f);
			appManager.Fade(0f);
			// With no level won the gauge stays as InitMenu emptied it.
			if (appManager.PlayerData.levelsWon.Value > 0)
				oilFill.FillAmount = winFill;

			bool didPlayerLose = appManager.GetParameter<bool>("DidPlayerLose");
			bool win = !didPlayerLose;
			// The debug outcome applies only when the entrance was forced rather than requested by
			// the previous scene.
			if (debugEntryAnim && !appManager.GetParameter<bool>("IsAnimating"))
			{
				win = debugWin;
			}

			var playerT = player.transform;
			var shipT = ship.transform;

			var cam = Camera.main;
			// Projects the ship to the screen, moves it to the top pixel row and projects it back.
			// The keeping depth keeps the balloon in its plane, directly above its landing X.
			var entryPosition = cam.WorldToScreenPoint(shipT.position);

			entryPosition.y = cam.pixelHeight;
			entryPosition = cam.ScreenToWorldPoint(entryPosition);

			shipT.position = entryPosition;
			playerT.position = entryPosition;

			ship.AttachPlayer(playerT, smooth: true);
			player.FlipX = false;
			player.SetAnim(0, player.anims.balloonHang, true);
			ship.PlayIdle(false);
			player.anims.balloonDismount.FillData(player.SpineSprite.skeleton.Data);

			var animSettings = worldSettings.animation;
			// A loss leaves the player on the balloon, so AnimateExit can launch without boarding.
			atBalloonPosition = !win;

			var shipTarget = shipPosition.position;

			AppManager.Instance.ShowLoadSpinner(false);
			isAnimating = false;
			// Landing moves Y with a curve and X relative to its start, both in parallel over
			// shipStartLandTime.
			startSequence = DOTween.Sequence()
				.OnStart( () =>
				{
					uiRoot.ButtonRoot.SetActive(false);
					ship.PlayBurnerSound(false, animSettings.shipStartLandTime);
					FadePlaylists(0f, 1f);
				})
				.Append(
					DOTween.Sequence()
						.Insert(
							0f,
							shipT
								.DOMoveY(shipTarget.y, animSettings.shipStartLandTime)
								.SetEase(animSettings.shipLandCurve)
						)
						.Insert(
							0f,
							shipT
								.DOMoveX(animSettings.shipXMovement, animSettings.shipStartLandTime)
								.SetRelative()
								.SetEase(animSettings.shipLandXCurve)
						)
				);

			if (!win)
			{
				// On a loss the buttons appear right after landing.
				startSequence.AppendCallback(UI.ShowButtons);
			} else {
				// On a win the gauge tweens from winFill to 1 over DepositOilTime, 0.1 s after the
				// balloon starts draining.
				ship.Fill = 1f;
				var suctionTime = ship.DepositOilTime;

				startSequence
					.AppendCallback(() =>
					{
						ship.PlayAttachHose(true);
						ship.PlayOilDeposit();
						ship.AnimateOilFill(false, suctionTime);

						MasterAudio.PlaySound( sfxOilDeposit );
					})
					.Append(
						DOTween.To(
							() => oilFill.FillAmount, 
							(amt) => oilFill.FillAmount = amt, 
							endValue: 1f,
							duration: suctionTime
						).SetDelay(0.1f)
					).AppendCallback(() =>
					{
						// The buttons are left hidden while a tutorial runs.
						if (!appManager.InTutorial)
						{
							UI.ShowButtons();
						}
					})
					.Insert(
						animSettings.shipStartLandTime * animSettings.startDropOffRatio,
						DOTween.Sequence()
							.AppendCallback(() =>
							{
								ship.AttachPlayer(playerT, smooth: false);
								ship.PlayMonsterRide(false);
								player.ExecuteAnim(0, new [] { player.anims.balloonDismount, player.anims.idleNoPipe });
							} )
							.Append(
								playerT.DOMove(shipTarget, animSettings.detachSnapTime)
							).AppendCallback(() =>
							{
								playerT.position = shipPosition.position;
								player.FlipX = true;
							})
							.AppendInterval(animSettings.landPause)
							.Append(
								playerT
									.DOMove(playerPosition.position, animSettings.walkTime)
									.OnStart(() =>
									{
										player.SetAnim(0, player.anims.walk, true);
									})
									.OnComplete(() =>
									{
										player.SetAnim(0, player.RandomHappy, true);
									})
							)
					);
			}

			// Once everything has played, the rating prompt and then the reward popup are started.
			startSequence
				.SetAutoKill (true)
				.OnComplete (() =>
				{
					isAnimating = false;
					startSequence = null;

					if (askForRating)
					{
						ShowRateRequest();
					}
					askForRating = false;

					if (rewardQuest != null)
					{
						Observable.FromCoroutine( PopupRewardQuest )
							.TakeUntilDestroy( this )
							.Subscribe();
					}
				})
				.Play();
		}

		/// <summary>
		/// Waits for any tutorial to finish, then fills {mission_name} in the generic text. A
		/// quest-specific "Reward_&lt;id&gt;" text overrides it, and no popup appears when both are
		/// empty.
		/// </summary>
		IEnumerator PopupRewardQuest()
		{
			while (TutorialSystem.IsRunning)
				yield return null;

			var tSource = TextSource.Instance;
			var generic_text = tSource.GetText( txtRewardGeneric, string.Empty );

			var mission = tSource.GetText( string.Format( "Mission_{0}", rewardQuest.id ), string.Empty );
			generic_text = generic_text.Replace( "{mission_name}", mission );

			var reward_id = string.Format( "Reward_{0}", rewardQuest.id );
			var txtRewardMain = tSource.GetText( reward_id, generic_text );

			if (!string.IsNullOrEmpty( txtRewardMain ))
			{
				var txtRewardCap = tSource.GetText ( txtRewardCaps, string.Empty );
				var capCount = OverworldSettings.Instance.QuestRewardTokens;
				// {cap_count} becomes QuestRewardTokens before localization parsing.
				txtRewardCap = txtRewardCap.Replace( "{cap_count}", capCount.ToString() );

				txtRewardCap = TextSource.ParseLocalize( txtRewardCap );

				AppManager.Instance.RewardPanel.ShowReward( txtRewardMain, txtRewardCap );
			}
		}

		/// <summary>
		/// Returns while the entrance or another exit is still running. The exit point sits
		/// shipStartOffset pixels above the top edge.
		/// </summary>
		void AnimateExit()
		{
			if (startSequence != null)
				return;
			
			var playerT = player.transform;
			var shipT = ship.transform;

			var cam = Camera.main;
			AppManager.Instance.SetParameter("IsAnimating", true);

			var animSettings = worldSettings.animation;
			var entryPosition = cam.WorldToScreenPoint(shipT.position);
			entryPosition.y = cam.pixelHeight + animSettings.shipStartOffset;
			entryPosition = cam.ScreenToWorldPoint(entryPosition);

			startSequence = DOTween.Sequence();
			if (!atBalloonPosition)
			{
				// After a win the player walks to the attach point and is parented to the balloon.
				// Smooth attachment follows after attachDelay seconds, on a timer outside the
				// sequence.
				startSequence
					.AppendCallback(() =>
					{
						ship.PlayAttachHose(false);
						player.SpineSprite.skeleton.FlipX = false;
						player.SetAnim(0, player.anims.walk, true);
					})
					.Append(
						playerT
							.DOMove(ship.PlayerAttachPosition, animSettings.walkTime)
					)	.AppendCallback(() =>
					{
						playerT.SetParent(shipT);
						playerT.localPosition = Vector3.zero;
						player.ExecuteAnim(0, new [] { player.anims.balloonJump, player.anims.balloonHang });
						ship.PlayMonsterRide(true);

						Observable.Timer(TimeSpan.FromSeconds(animSettings.attachDelay))
						.Subscribe(_ =>
						{
							ship.AttachPlayer(playerT, smooth:true);
						});
					});
			}

			startSequence
				.Append(
					DOTween.Sequence()
						.OnStart(() =>
						{
							// PlayLevel runs as takeoff begins, so the scene loads during the
							// launch.
							PlayLevel();
							ship.PlayBurnerSound(true, animSettings.shipLaunchTimeStart);
							FadePlaylists(1f, 0f);

							// Music fades, and listener volume tweens to zero over the launch
							// time; the tween is skipped when already silent.
							if (AudioListener.volume > 0f)
							{
								DOTween.To(
										() => AudioListener.volume, 
										vol => AudioListener.volume = vol, 
										0f,
										animSettings.shipLaunchTimeStart
									);
							}
						})
						.Insert(
							0f,
							shipT
								.DOMoveY(entryPosition.y, animSettings.shipLaunchTimeStart)
								.SetEase(animSettings.shipLaunchCurve)
						)
						.Insert(
							0f,
							shipT.DOMoveX(animSettings.shipXMovement, animSettings.shipLaunchTimeStart)
								.SetRelative()
								.SetEase(animSettings.shipLaunchXCurve)
						)
				);

				startSequence
					.SetAutoKill(true)
					.OnStart( () =>
					{
						// ButtonStartGame ignores presses for the whole exit.
						isAnimating = true;
						HideMainUI();
					})
					.OnComplete( () =>
					{
						isAnimating = false;
						startSequence = null;
					})
					.Play();
		}

		/// <summary>
		/// Hides only what is showing; it is called at exit start and again from PlayLevel.
		/// </summary>
		void HideMainUI()
		{
			if (UI.QuestDisplay.IsShowing)
			{
				UI.QuestDisplay.ShowPanel(false);
			}

			if (uiRoot.ButtonGroup.interactable)
			{
				uiRoot.HideButtons();
			}
		}

		/// <summary>
		/// Slides the button group up from anchored Y -170 over one second, allowing input only
		/// once it arrives.
		/// </summary>
		void ShowStartButtons()
		{
			uiRoot.ButtonRoot.SetActive(true);
			uiRoot.ButtonGroup.interactable = false;

			var trans = uiRoot.ButtonGroup.GetComponent<RectTransform>();
			trans
				.DOAnchorPosY(-170f, 1f)
				.From()
				.SetEase(Ease.OutBack)
				.OnComplete(() =>
				{
					uiRoot.ButtonGroup.interactable = true;
				});
		}

		/// <summary>
		/// With a LevelCount of 10, levelsWon of 8 passes 8 &lt; 9 and pans with the loader; at 9
		/// activation is held until the fade completes.
		/// </summary>
		void PlayLevel()
		{
			var loader = SceneManager.LoadSceneAsync("Game");
			HideMainUI();

			AppManager.Instance.SetParameter("UsePlayerLevel", true	);
			if (AppManager.Instance.PlayerData.levelsWon.Value < worldSettings.LevelCount - 1)
			{
				cam.transform
					.DOMoveY(panUp, panTime);

				if (UI.LevelProgress != null)
				{
					UI.LevelProgress.ShowLoader(worldSettings, loader);
				}
			}
			else
			{
				loader.allowSceneActivation = false;
				AppManager.Instance.Fade(1f, fadeTime, () =>
				{
					loader.allowSceneActivation = true;
				});   
			}
		}


		/// <summary>
		/// Ignored during the exit launch; noAnimation loads directly.
		/// </summary>
		public void ButtonStartGame()
		{
			if (isAnimating)
				return;
			
			ButtonSFX();

			if (noAnimation)
			{
				PlayLevel();
			} else {
				AnimateExit();
			}
		}

		public void ButtonResetData()
		{
			ButtonSFX();

			var txtConfirm = TextSource.Instance.GetText(txtConfirmReset, string.Empty);
			// The reset runs only after the modal confirms.
			AppManager.Instance.Modal.ShowModal(
				txtConfirm,
				(bool doReset) =>
				{
					if (doReset)
					{
						AppManager.Instance.ResetApp();
					}
				}
			);
		}

		public void ButtonAchievements()
		{
			ButtonSFX();
			Debug.Log( "Show Achievements UI" );

			var manager = AppManager.Instance;
			var socialMgr = manager.Social;
			// VerifyAchievements runs only when already authenticated; otherwise the UI opens only
			// if login succeeds.
			if (socialMgr.IsAuthenticated)
			{
				socialMgr.VerifyAchievements();
				UnityEngine.Social.ShowAchievementsUI();
			} else {
				socialMgr.Initialize()
					.TakeUntilDestroy(this)
					.Subscribe((isLoggedIn) =>
					{
						if (isLoggedIn)
						{
							UnityEngine.Social.ShowAchievementsUI();
						}
					});   
			}
		}

		public void ButtonTutorial()
		{
			ButtonSFX();

			var manager = AppManager.Instance;
			
			// OnInitialize is raised again so listeners can react to the tutorial start.
			if (manager.StartTutorial())
			{ 
				uiRoot.PanelSettings.ShowPanel(false);
				if (OnInitialize != null)
				{
					OnInitialize(this);
				}
			}
		}

		public void ButtonRate()
		{
			ButtonSFX();
			ShowRateRequest();
		}

		public void ButtonSFX()
		{
			MasterAudio.PlaySound( "UI_Button" );
		}

		/// <summary>
		/// Does nothing when the confirmation text is missing or empty, and plays no button sound.
		/// </summary>
		public void ButtonExit()
		{
			var txtConfirm = TextSource.Instance.GetText(txtConfirmExit, string.Empty);
			if (string.IsNullOrEmpty(txtConfirm))
			{
				return;
			}

			AppManager.Instance.Modal.ShowModal(
				txtConfirm,
				(bool doExit) =>
				{
					if (doExit)
					{
						Application.Quit();
					}
				}
			);
		}

		void ShowRateRequest()
		{
			Debug.Log ("Requesting rating");

			// The editor never shows the prompt.
			if (UnityEngine.Application.isEditor)
			{
				return;
			}

			// First request the "beg for rating" dialog.
			var title = TextSource.Instance.GetText(txtRateTitle, string.Empty);
			var message = TextSource.Instance.GetText(txtRateMessage, string.Empty);

			var mn_bg = new MobileNativeRateUs(title, message);
			mn_bg.SetAppleId(ratingAppleId);
			mn_bg.SetAndroidAppUrl(ratingGoogleId);

			mn_bg.OnComplete = (MNDialogResult result) =>
			{
				Debug.LogFormat("User response to prompt: {0}", result);
			};
			mn_bg.Start();
		}


		/// <summary>
		/// Polls every frame until the controller is ready, then starts the named playlist; polling
		/// stops if this object is destroyed.
		/// </summary>
		void SetupPlaylist(PlaylistController controller, string playlist)
		{
			if (controller == null)
				return;

			controller.gameObject.SetActive(true);
			controller.startPlaylistOnAwake = true;

			Observable
				.EveryUpdate()
				.TakeUntilDestroy(this)
				.TakeWhile( (l) => !controller.ControllerIsReady )
				.DoOnCompleted( () =>
				{
					controller.StartPlaylist( playlist );
				})
				.Subscribe();
		}

		/// <summary>
		/// Both playlists jump to from immediately, then fade to to over fadeTime.
		/// </summary>
		void FadePlaylists(float from, float to)
		{
			waves.PlaylistVolume = from;
			music.PlaylistVolume = from;

			waves.FadeToVolume(to, fadeTime);
			music.FadeToVolume(to, fadeTime);
		}


		#region EXIT DIALOG
		/// <summary>
		/// Quits without the confirmation ButtonExit asks for.
		/// </summary>
		public void ExitGame()
		{
			Debug.Log ("Request game exit");
			Application.Quit ();
		}
		#endregion
	}
}
