/*
 * Runs one oil-hunting level on top of the base game manager. On setup it sums the oil in the
 * caves of the main panner and sets the win goal to that total times the level's win ratio. It may
 * also play a balloon drop-in that keeps gameReady false until the player lands. The base class
 * moves through the dig, catch and run phases, and this class sets player movement and energy for
 * each one, refills caves after a catch and measures progress as collected oil over the goal. On a
 * loss it may show an interstitial and then offers a continue, paid by token or ad; the ad state
 * lives in AppManager parameters that outlive the level. At the level's end it records a win and
 * plays a pickup flight that finishes by loading StartMenu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityToolbag;
using UnityToolbag.TextSource;
using SpineExtensions;
using UniRx;
using DarkTonic.MasterAudio;
using DG.Tweening;

namespace Brinonor.OilHunt2
{
	public class GameManagerV2 : GameManagerBase
	{
		/// <summary>
		/// These parameter keys are written to AppManager, so their values survive restarts and
		/// later levels. SetupAdLogic seeds them only once, and PlayerAskContinue reads and updates
		/// them.
		/// </summary>
		const string KEY_SKIPPED_REWARD = "AdRewardSkipped";
		const string KEY_RESTART_PASSED = "AdRewardRestartPassed";
		const string KEY_SHOW_REWARDED = "AdRewardShowButton";
		const string KEY_CONTINUE_COUNT = "AdRewardUseCount";

		/// <summary>
		/// This is the first panner flagged IsMain. Its block queue supplies every cave used for
		/// the goal and the flood.
		/// </summary>
		LevelPanner mainPanner;
		OilCaveData lastCave;
		/// <summary>
		/// Sum of Amount over every cave in the main panner, including caves logged as empty.
		/// </summary>
		float levelOilTotal;
		public float LevelOilGoal
		{
			get { return levelOilGoal; }
		}
		/// <summary>
		/// Assigned once in SetupLevel. ProcessEnergyRatio, EvaluateDidWin and RaycastOilCave all
		/// measure against it.
		/// </summary>
		float levelOilGoal;

		/// <summary>
		/// Holds only caves with Amount above float.Epsilon. PlayerContinue iterates it when
		/// flooding.
		/// </summary>
		protected List<OilCaveData> oilCaves = new List<OilCaveData>();

		#region CONTINUE
		/// <summary>
		/// Set true in SetupLevel. TeardownOilDig recomputes it on game over, and declining a
		/// continue sets it false.
		/// </summary>
		bool continueAllowed;
		/// <summary>
		/// Counts ad continues and currency continues together. Each accepted continue takes one
		/// off.
		/// </summary>
		int continuesCount;
		#endregion

		#region OIL_FLOOD
		/// <summary>
		/// PlayerAskContinue clears this at every prompt. A flood in PlayerContinue therefore needs
		/// the oilFloodCount subscription to report zero after that point.
		/// </summary>
		bool doOilFlood;
		#endregion

		#region SHIP_ANIM
		GameObject ship;
		Balloon balloon;
		bool doShipAnim;
		/// <summary>
		/// The running balloon sequence. The start sequence sets it back to null when it completes,
		/// so ShipAnimGameEnd only kills a sequence that is still playing.
		/// </summary>
		DG.Tweening.Sequence shipAnim;

		#region CatchData Members 
		/// <summary>
		/// Snapshot taken when a catch begins. TeardownOilCatch uses it to split released oil into
		/// the part caught and the part returned to the cave.
		/// </summary>
		struct CatchData
		{
			public Vector3 cavePos;
			public float startCaveOilAmount;
			public float startCaveOilLevel;
			public float startPlayerOil;
		}
		CatchData catchData;
		#endregion
		#endregion

		protected override void Setup()
		{
			// Clears any cave left over from a previous round before the base setup runs.
			lastCave = null;
			base.Setup();
		}

		protected override void SetupAdLogic()
		{
			AppManager app = AppManager.Instance;
			// There is no ad bookkeeping in the tutorial or without an AppManager.
			if (app == null || app.InTutorial) { return; }
			// Defaults are seeded only when the key is absent, so a player's skip and continue
			// history carries over between levels.
			if (!app.HasParameter(KEY_SKIPPED_REWARD))
			{
				app.SetParameter(KEY_SKIPPED_REWARD, false);
				app.SetParameter(KEY_RESTART_PASSED, true);
				app.SetParameter(KEY_SHOW_REWARDED, false);
				app.SetParameter(KEY_CONTINUE_COUNT, 0);
				app.Ads.ResetLastAdShowTime();
			}
		}

		protected override LevelData LoadLevelData()
		{
			AppManager app = AppManager.Instance;

			// When UsePlayerLevel is set, the player's next level replaces the serialized one. A
			// null result keeps the serialized level.
			if (app.GetParameter<bool>("UsePlayerLevel", false))
			{
				LevelData l = app.PlayerData.GetPlayLevel();
				if (l != null) { level = l; }
			}

			Debug.LogFormat("LoadLevelData: {0}", level.name);
			return level;
		}

		protected override void SetupLevel(LevelController gameLevel)
		{
			foreach (LevelPanner p in gameLevel.Panners)
			{
				// Only the first main panner is used, and the break at the end of the loop body
				// ignores any later ones.
				if (!p.IsMain) { continue; }
				mainPanner = p;
				levelOilTotal = 0;
				foreach (LevelBlock b in mainPanner.BlockQueue)
				{
					bool hasError = false;
					foreach (OilCaveData c in b.OilCaves)
					{
						levelOilTotal += c.Amount;
						// An empty cave is still added to the total above but kept out of
						// oilCaves. Debug.Break pauses the editor once per block that had such a
						// cave.
						if (c.Amount <= float.Epsilon)
						{
							Debug.LogErrorFormat(c.gameObject, "Cave {0} has no oil", c.name);
							hasError = true;
							continue;
						}
						oilCaves.Add(c);
					}

					// break for easier debugging
					if (hasError) { Debug.Break(); }
				}

				// Example: caves of 40 and 60 with a winRatio of 0.75 give levelOilTotal 100 and a
				// goal of 75.
				levelOilGoal = levelOilTotal * level.winRatio;
				break;
			}

			#region CONTINUE
			continueAllowed = true;
			// Example: a continueCount of 2 and a continueCountCurrency of 1 give 3.
			// PlayerAskContinue offers an ad continue only while more than 1 remains, so the last
			// continue can only be paid with tokens.
			continuesCount = settings.party.continueCount + settings.party.continueCountCurrency;
			#endregion

			AppManager app = AppManager.Instance;
			app.Fade(1, 0);
			app.Fade(0);
			// The subscription is disposed when this component is destroyed.
			app.PlayerData.oilFloodCount.TakeUntilDestroy(this).Subscribe(HandleOilFloodUpdate);

			#region SHIP_ANIMATION
			// One balloon is spawned hidden with an empty fill and reused for both the drop-in and
			// the pickup animations.
			balloon = Instantiate<Balloon>(settings.prefabs.balloon);
			balloon.Fill = 0;
			ship = balloon.gameObject;
			ship.gameObject.SetActive(false);

			// EndLevel sets IsAnimating and GameReset clears it. The drop-in therefore plays only
			// after a level that ended through EndLevel.
			doShipAnim = AppManager.Instance.GetParameter<bool>("IsAnimating", false);
			FadeMusicWorldSounds(1f, doShipAnim ? sounds.fadeTime : sounds.fadeTimeNoAnim);

			if (!doShipAnim) { return; }

			// The game stays blocked until the drop-in sequence sets gameReady back to true.
			gameReady = false;
			ShipAnimGameStart();
			#endregion

		}

		protected override void EndLevel(bool didLose)
		{
			FireGameEndEvent(didLose);
			AppManager app = AppManager.Instance;
			// Makes the next level start with the drop-in animation.
			app.SetParameter("IsAnimating", true);
			app.SetParameter("DidPlayerLose", didLose);
			bool doLvlUpdate = !didLose;
			// In the tutorial, a win advances level progress only while TutorialComplete is still
			// false.
			if (doLvlUpdate && app.InTutorial)
			{
				bool tut = app.SaveManager.GetValue<bool>("TutorialComplete", false);
				if (tut) { doLvlUpdate = false; }
			}

			// A win is recorded only for the player's own level. Clearing UsePlayerLevel makes the
			// next load fall back to the serialized level. LastPlayerLevel stores the win count
			// from before MarkLevelWin.
			if (doLvlUpdate && app.GetParameter<bool>("UsePlayerLevel", false))
			{
				app.ClearParameter("UsePlayerLevel");
				
				app.SetParameter("QuestUpdate", true);
				app.SetParameter("LastPlayerLevel", app.PlayerData.levelsWon.Value);
				app.PlayerData.MarkLevelWin();
				app.DataSave();
			}

			// On game over, or without a ship, the game-over panel is shown directly instead of
			// the pickup flight.
			bool skipAnim = ship == null || Phase == GamePhase.GameOver;
			if (skipAnim)
			{
				UI.GameOver.ShowGameOver();
				return;
			}

			ShipAnimGameEnd();
		}

		public override void MenuReturn()
		{
			// When no drop-in was played this level, the base return is used. Otherwise the pickup
			// flight runs, and it ends by loading StartMenu.
			bool doSkipAnim = !doShipAnim || ship == null;
			UI.GameOver.ShowOffer(false);
			if (doSkipAnim)
			{
				base.MenuReturn();
			}
			else
			{
				ShipAnimGameEnd();
			}
		}

		protected void ShipAnimGameStart()
		{
			OverworldSettings.AnimData animSettings = worldSettings.animation;
			Vector3 animToPos = playerT.position;

			Vector3 animFromPos = animToPos;
			animFromPos.y += animSettings.dropOffHeight;

			// The player is projected to screen space, y is raised to the top pixel row, and the
			// point is projected back. This puts the ship at the top edge of the view above the
			// player, at the player's depth.
			Vector3 skyPosWorld = playerT.position;
			skyPosWorld = gameCamera.WorldToScreenPoint(skyPosWorld);
			skyPosWorld.y = gameCamera.pixelHeight;
			skyPosWorld = gameCamera.ScreenToWorldPoint(skyPosWorld);

			ship.SetActive(true);

			balloon.PlayIdle();

			Transform shipT = ship.transform;
			shipT.position = skyPosWorld;

			playerT.SetParent(shipT);
			playerT.localPosition = Vector3.zero;

			balloon.AttachPlayer(playerT, true);
			player.SetAnim(0, player.anims.balloonHang, true);

			// The ship descends to dropOffHeight above the player while drifting shipXMovement
			// sideways. The player is then released and drops linearly while the ship climbs back
			// to skyPosWorld in parallel. gameReady becomes true at dropTime plus 0.5 seconds,
			// whatever the launch time.
			shipAnim = DG.Tweening.DOTween.Sequence()
				.Append(DG.Tweening.DOTween.Sequence()
					.OnStart(() =>
					{
						balloon.PlayBurnerSound(false, animSettings.shipLandTime);
					})
					.Insert(0, shipT.DOMoveY(animFromPos.y, animSettings.shipLandTime).SetEase(animSettings.shipLandCurve))
					.Insert(0, shipT.DOMoveX(animSettings.shipXMovement, animSettings.shipLandTime).SetRelative(true).SetEase(animSettings.shipLandXCurve))
				)
					.AppendCallback(()=>
				{
					playerT.SetParent(null);
					player.SetAnim(0, player.anims.balloonDismount, false);
					player.AddAnim(0, player.anims.idleNoPipe, true);

					balloon.PlayMonsterRide(false);
				})
				.Append(
					DG.Tweening.DOTween.Sequence()
					.Insert(0, playerT.DOMove(animToPos, animSettings.dropTime).SetEase(Ease.Linear)
						.OnComplete(()=>
						{
							// Pins the player exactly on the landing point when the drop ends.
							playerT.position = animToPos;
						})
					)
					.AppendInterval(0.5f)
					.AppendCallback(() =>
					{
						gameReady = true;
					})
					.Insert(0, shipT.DOMove(skyPosWorld, animSettings.shipLaunchTime).SetEase(animSettings.shipLaunchCurve)
						.OnStart(() =>
						{
							balloon.PlayBurnerSound(true, animSettings.shipLaunchTime);
						})
					)
				)
				.SetAutoKill(true)
				.OnStart(()=>
				{
					AppManager.Instance.ShowLoadSpinner(false);
				})
				.OnComplete(()=>
					{
						// Clearing shipAnim here tells ShipAnimGameEnd that there is nothing left
						// to kill.
						shipAnim = null;
						ship.SetActive(false);
					})
				.Play();
		}

		protected void ShipAnimGameEnd()
		{
			// Kill(true) completes the drop-in first, so its OnComplete hides the ship. The new
			// sequence shows the ship again in its first callback.
			if (shipAnim != null) { shipAnim.Kill(true); }

			Transform shipT = ship.transform;
			OverworldSettings.AnimData animSettings = worldSettings.animation;

			// The pickup point is shipPickupDistance ahead of the direction the player faces. If
			// that point plus shipPadding falls outside refPannerLimits, it is mirrored behind the
			// player. Example: at x 10 with distance 3 facing right, the point is 13; if 13 plus
			// the padding exceeds limits.y, it becomes 7.
			float animToPosX = playerT.position.x + animSettings.shipPickupDistance * (player.FlipX ? -1 : 1);
			if (animToPosX + animSettings.shipPadding > refPannerLimits.y || animToPosX - animSettings.shipPadding < refPannerLimits.x)
			{
				animToPosX = playerT.position.x + animSettings.shipPickupDistance * (player.FlipX ? 1 : -1);
			}

			bool moveRight = animToPosX > playerT.position.x;

			Vector3 animToPos = playerT.position;
			animToPos.x = animToPosX;

			Vector3 skyPosWorld = gameCamera.WorldToScreenPoint(animToPos);
			// The ship starts above the top edge by shipTakeOffPadding pixels.
			skyPosWorld.y = gameCamera.pixelHeight + animSettings.shipTakeOffPadding;
			skyPosWorld = gameCamera.ScreenToWorldPoint(skyPosWorld);

			float halfLaunchTime = animSettings.shipLaunchTime * 0.5f;
			// Passed to SmoothDamp as its smooth time. Example: a distance of 4 and a walkShipTime
			// of 2 give 2, which is halved to 1.
			float camSpeed = animSettings.shipPickupDistance / animSettings.walkShipTime;
			camSpeed /= 2;
			Debug.LogFormat("Animating ship end animation: {0}", Time.time);
			balloon.PlayIdle();
			shipT.position = skyPosWorld;
			// The ship lands while the player walks to the attach point facing the direction of
			// travel. Both start at time 0 of the inner sequence.
			shipAnim = DG.Tweening.DOTween.Sequence().AppendCallback(()=>
					{
						ship.SetActive(true);
						player.FlipX = !moveRight;
					})
				.Append(DG.Tweening.DOTween.Sequence()
					.Append(DG.Tweening.DOTween.Sequence()
						.OnStart(() =>
						{
							balloon.PlayBurnerSound(false, animSettings.shipLandTime);
						})
						.Insert(0, shipT.DOMoveY(animToPos.y, animSettings.shipLandTime).SetEase(animSettings.shipLandCurve))
						.Insert(0, shipT.DOMoveX(animSettings.shipXMovement, animSettings.shipLandTime).SetRelative(true).SetEase(animSettings.shipLandXCurve))
					)
					.Insert(0, playerT.DOMove(animToPos + balloon.PlayerAttachOffset, animSettings.walkShipTime)
						.OnStart(() =>
						{
							player.SetAnim(0, player.anims.walk, true);
						})
						.OnComplete(() =>
						{
							player.FlipX = false;
							player.SetAnim(0, player.anims.idleNoPipe, true);
						})
					)
				);

			// Only a win adds the deposit. The grab-hose duration is waited out, and then the
			// balloon fills over the combined intro and deposit clip lengths, so the fill ends
			// with the animation.
			if (!GameLose)
			{
				float fillTime = player.anims.oilDepositIntro.spineAnim.Duration;
				fillTime += player.anims.oilDeposit.spineAnim.Duration;

				shipAnim.AppendCallback(() =>
				{
					player.SetAnim(0, player.anims.grabHose, false);
					player.AddAnim(0, player.anims.oilDepositIntro, false);
					player.AddAnim(0, player.anims.oilDeposit, false);

					balloon.PlayOilSuction();
				})
				.AppendInterval(player.anims.grabHose.spineAnim.Duration)
				.AppendCallback(() =>
				{
					MasterAudio.PlaySound(sounds.monsterOilDeposit);

					balloon.AnimateOilFill(true, fillTime);
				})
				.AppendInterval(fillTime)
				.AppendCallback(() =>
				{
					MasterAudio.PlaySound(sounds.gameWin);

					FadeMusicWorldSounds(0, halfLaunchTime);
				});
			}

			// The player is parented to the ship and starts the jump and hang clips. AttachPlayer
			// runs after attachDelay on an Rx timer, outside the sequence.
			shipAnim.AppendCallback(() =>
				{
					playerT.SetParent(shipT);
					playerT.localPosition = Vector3.zero;

					player.ExecuteAnim(0, new SpineAnim[]{ player.anims.balloonJump, player.anims.balloonHang });
					balloon.PlayMonsterRide(true);
					Observable.Timer(System.TimeSpan.FromSeconds(animSettings.attachDelay)).Subscribe(_ =>
					{
						balloon.AttachPlayer(playerT, true);
						player.SetLegLayers();
					});
				})
				.Append(DG.Tweening.DOTween.Sequence()
					.OnStart(() =>
					{
						balloon.PlayBurnerSound(true, animSettings.shipLaunchTime);
					})
					.Insert(0, shipT.DOMoveY(skyPosWorld.y, animSettings.shipLaunchTime).SetEase(animSettings.shipLaunchCurve))
					.Insert(0, shipT.DOMoveX(animSettings.shipXMovement, animSettings.shipLaunchTime)
								.SetRelative(true)
								.SetEase(animSettings.shipLaunchXCurve)
					)
					.InsertCallback(halfLaunchTime, () =>
					{
						// Halfway through the launch, the screen fades and the load spinner
						// appears. On a loss the music fades here, because the win branch's music
						// fade never ran.
						AppManager.Instance.Fade(1, halfLaunchTime);
						AppManager.Instance.ShowLoadSpinner(true);
						if (GameLose) { FadeMusicWorldSounds(0f, halfLaunchTime); }
					})
				)
				.OnUpdate(()=>
				{
					// On every update the camera eases toward the player, and every panner is
					// shifted by the difference between the current and target camera x.
					// camVelocity is shared with the catch phase, which resets it.
					float currentCamX = gameCamera.transform.position.x;
					float camTargetX = Mathf.SmoothDamp(currentCamX, player.transform.position.x, ref camVelocity, camSpeed);
					float deltaX = currentCamX - camTargetX;
					LevelPanner.PanAll(deltaX, gameCamera);
				})
				.OnComplete(() =>
				{
					// The pickup flight always leaves the level by loading StartMenu.
					SceneManager.LoadScene("StartMenu");
				})
				.SetAutoKill(true)
				.Play();
		}

		protected override void SetupOilDig()
		{
			// Energy is snapshotted at the start of the dig. The player is frozen in place with no
			// movement or facing animation.
			energyBaseline = playerEnergy.Value;
			energyBaselineRatio = energyRatio.Value;
			energyCatchRatio = 0;

			player.CanMove = false;
			player.IsAnimateMove = false;
			player.IsAnimateUpperBody = false;
			player.IsFaceDirection = false;
		}		

		protected override GamePhase TeardownOilDig(GamePhase nextPhase)
		{
			if (nextPhase == GamePhase.GameOver)
			{
				// A continue needs continues remaining and a collected-oil ratio of at least
				// oilRangeMid.min. Example: a minimum of 0.3 with 20% of the goal collected blocks
				// the continue.
				bool attemptsLeft = continuesCount > 0;
				bool willReturnEnergy = energyRatio.Value >= Ads.AdSettings.Instance.oilRangeMid.min;
				
				continueAllowed = attemptsLeft && willReturnEnergy;
			}
			
			return nextPhase;
		}

		protected override void SetupOilCatch()
		{
			lastCave = digResult.cave;
			// startCaveOilAmount adds the dug amount back onto the cave's current Amount.
			// TeardownOilCatch compares the cave against this total.
			catchData = new CatchData()
			{
				cavePos = digResult.spawnPos,
				startCaveOilAmount = lastCave.Amount + digResult.oilAmount,
				startCaveOilLevel = digResult.startLevel,
				startPlayerOil = playerOilCollected.Value
			};

			energyBaseline = playerEnergy.Value;
			energyBaselineRatio = energyRatio.Value;
			// The catch ratio is the share of the goal still missing.
			energyCatchRatio = 1 - energyRatio.Value;

			moveUseEnergy = false;
			moveCanExhaust = false;
			moveEnergyRate = 0;
			// Movement animation is on but the speed is zero, so the player animates without
			// travelling.
			player.MoveSpeed = 0f;

			player.CanMove = true;
			player.IsAnimateMove = true;
			player.IsAnimateUpperBody = false;
			player.IsFaceDirection = false;

			CameraForwardRatio = settings.movement.camForwardRatioCatch;
			inputVelocity = 0;
			camVelocity = 0;
		}


		/// <summary>
		/// Plays fatten once on its own track unless it is already playing. The completion handler
		/// unsubscribes itself and clears the track, so the next consume can start the clip again.
		/// </summary>
		protected override void OnConsumeOil()
		{
			int oilAnimTrack = PlayerCatcher.TRACK_FATTEN;
			var cur = player.SpineSprite.AnimationState.GetCurrent(oilAnimTrack);
			if (!player.IsAnimPlaying(oilAnimTrack, player.anims.fatten, cur))
			{
				Spine.AnimationState.TrackEntryDelegate onJiggleComplete = null;
				onJiggleComplete = (entry) =>
				{
					entry.Complete -= onJiggleComplete;
					player.SpineSprite.AnimationState.ClearTrack(entry.TrackIndex);
				};

				Spine.TrackEntry fattenEntry = player.AddAnim(oilAnimTrack, player.anims.fatten, false);
				fattenEntry.Complete += onJiggleComplete;
			}
		}

		protected override GamePhase TeardownOilCatch(GamePhase nextPhase)
		{
			// Running cave and pipe animations are stopped first so they don't override the refill
			// below.
			if (lastCave.View.IsAnimating) { lastCave.View.Anim.Kill(); }
			if (DigPipe != null && DigPipe.OilHeightAnim != null) { DigPipe.OilHeightAnim.Kill(true); }

			// Example: a start of 100 and a cave now at 60 mean 40 was released. If 30 was sucked,
			// 10 flows back, giving a final amount of 70, a level of 0.7 times the start level,
			// and a duration of 10 divided by oilRestoreRate.
			float oilSucked = playerOilCollected.Value - catchData.startPlayerOil;
			float oilRemain = (catchData.startCaveOilAmount - lastCave.Amount) - oilSucked;
			float finalOilAmount = lastCave.Amount + oilRemain;

			float finalOilRatio = finalOilAmount / catchData.startCaveOilAmount;
			float finalOilLevel = finalOilRatio * catchData.startCaveOilLevel;

			float oilDuration = oilRemain / settings.caves.oilRestoreRate;

			lastCave.SetOilAmountLevel(finalOilAmount, finalOilLevel);
			lastCave.View.AnimateOilLevel(catchData.cavePos, finalOilLevel, oilDuration, settings.caves);

			if (DigPipe != null)
			{
				DigPipe.AnimateAlpha(0, settings.caves.pipeFadeTime);
			}

			return nextPhase;
		}

		protected override void SetupOilRun()
		{
			player.CanMove = true;
			player.IsAnimateMove = true;
			player.IsAnimateUpperBody = true;
			player.IsFaceDirection = true;
			CameraForwardRatio = settings.movement.camForwardRatio;

			moveUseEnergy = false;
			moveCanExhaust = false;
			moveEnergyRate = 0;
		}

		protected override GamePhase TeardownOilRun(GamePhase nextPhase)
		{
			return nextPhase;
		}

		protected override void ProcessEnergyRatio()
		{
			// Example: 60 collected against a goal of 75 gives 0.8. The ratio can exceed 1 once
			// the goal is passed.
			energyRatio.Value = playerOilCollected.Value / levelOilGoal;
		}

		protected override bool EvaluateDidWin()
		{
			return playerOilCollected.Value >= levelOilGoal;
		}

		/// <summary>
		/// This coroutine sends one answer to the observer and completes it. If cancelled while
		/// waiting for the panel, it restores the UI but sends nothing.
		/// </summary>
		protected override IEnumerator PlayerAskContinue(IObserver<bool> observer, CancellationToken cancel)
		{
			AppManager app = AppManager.Instance;
			Ads.AdManager adManager = app.Ads;

			#region AD_CODE_12_26
			bool canShowInterstitial = false;
			// first check if we should show ad at all 
			bool inMiddleOilRange = energyRatio.Value >= adManager.Settings.oilRangeMid.min && energyRatio.Value < adManager.Settings.oilRangeMid.max;
			if (inMiddleOilRange && app.GetParameter<bool>(KEY_SKIPPED_REWARD, false))
			{
				canShowInterstitial = adManager.CanShowUserAds(Ads.AdType.Interstitial);
			}

			if (canShowInterstitial)
			{
				// Pausing time stops gameplay during the ad. The result callback restores time
				// and, when a remove-ads offer is shown, waits for that reply too.
				Time.timeScale = 0;
				bool adShowing = true;
				adManager.ShowAd(Ads.AdType.Interstitial).Subscribe((Ads.AdResult result) => {
					Time.timeScale = 1;
					if (adManager.ShowRemoveOffer	)
					{
						UI.GameOver.ShowOfferWaitResponse().Subscribe((bool didBuy)=>{
							adShowing = false;
						});
					}
					else
					{
						adShowing = false;
					}
				});
				while (adShowing) { yield return null; }
				Debug.LogWarning("Ad closed");
			}
			#endregion

			#region OIL_FLOOD
			doOilFlood = false;
			#endregion

			if (!continueAllowed)
			{
				observer.OnNext(false);
				observer.OnCompleted();
				yield break;
			}

			#region FIRST_TIME_USER
			if (!app.PlayerData.hasFirstLoss)
			{
				app.PlayerData.hasFirstLoss = true;
				app.PlayerData.continueTokenCount.Value += settings.party.firstLossCaps;
				app.DataSave();

				bool notifRecieved = false;
				string lossText = TextSource.Instance.GetText(settings.party.firstLossTxt, string.Empty);
				// The text must hold a newline. The first two lines are passed to the reward panel
				// as its two strings.
				string[] lossTxtParts = lossText.Split('\n');

				app.RewardPanel.ShowReward(lossTxtParts[0], lossTxtParts[1], ()=> { notifRecieved = true;	});
				while (!notifRecieved) { yield return null; }
			}
			#endregion

			bool receivedResponse = false;
			bool doContinue = false;
			// An ad continue needs more continues left than currency continues, enough oil and an
			// available ad. The checks below override this: a previous skip reuses the saved flag,
			// a near-full ratio always allows it, and an interstitial always removes it.
			bool allowAdContinue = continuesCount > settings.party.continueCountCurrency;
			allowAdContinue &= energyRatio.Value >= adManager.Settings.oilRangeMid.min;
			allowAdContinue &= adManager.CanShowUserAds(Ads.AdType.Continue);

			#region AD_CODE_12_04
			// when skip button was pressed
			if (app.GetParameter<bool>(KEY_SKIPPED_REWARD, false))
			{
				// remember if last skip, the reward button was shown and redisplay
				allowAdContinue = app.GetParameter<bool>(KEY_SHOW_REWARDED, false);
				Debug.LogFormat("Allow ad continue: {0}", allowAdContinue);
			}

			// when energy level near full
			if (energyRatio.Value >= adManager.Settings.oilRangeMid.max)
			{
				allowAdContinue = true;
			}

			// don't show both
			if (canShowInterstitial)
			{
				allowAdContinue = false;
			}
			#endregion

			PlayGameOverSound();
			UI.PauseButton.gameObject.SetActive(false);
			// Accepting spends a continue, counts it by payment type (ad uses are persisted),
			// clears the skip flag, preloads the next continue ad and saves the flood counter. The
			// response waits until the flood animation finishes.
			UI.Continue.ShowContinue(allowAdContinue, (bool usedCurrency)=>
			{
				this.continuesCount--;

				if (usedCurrency)
				{
					continueByToken++;
				}
				else
				{
					continueByAds++;
					int contCount = app.GetParameter<int>(KEY_CONTINUE_COUNT, 0);
					contCount += 1;
					app.SetParameter(KEY_CONTINUE_COUNT, contCount);
				}
				app.SetParameter(KEY_SKIPPED_REWARD, false);
				app.Ads.LoadAdSubscribe(Ads.AdType.Continue);

				bool doFlood = app.PlayerData.DecrementOilFloodCounter();
				app.DataSave();

				doContinue = true;
				playGameOverSound = true;
				UI.Continue.AnimateOilFlood(doFlood, ()=>
				{
					receivedResponse = true;
				});
			}, ()=>
			{
				// Declining after an ad offer records a skip, and the next prompt may then show an
				// interstitial.
				if (allowAdContinue)
				{
					Brinonor.OilHunt2.Ads.AdManager.Instance.AdTierSkipContinue();

					app.SetParameter(KEY_SKIPPED_REWARD, true);
					app.SetParameter(KEY_RESTART_PASSED, false);

				}
				receivedResponse = true;
				// Blocks further continues until TeardownOilDig recomputes the flag.
				continueAllowed = false;
			});
			
			#region AD_CODE_12_26
			if (canShowInterstitial)
			{
				// After an interstitial, the next prompt that follows a skip offers the ad
				// continue again.
				app.SetParameter(KEY_SHOW_REWARDED, true);
			}
			#endregion



			while (!receivedResponse && !cancel.IsCancellationRequested)
			{
				yield return null;
			}
			UI.PauseButton.gameObject.SetActive(true);
			UI.Continue.ShowPanel(false);

			if (cancel.IsCancellationRequested) { yield break;	}
			observer.OnNext(doContinue);
			observer.OnCompleted();
		}

		protected override GamePhase PlayerContinue(GamePhase phase)
		{
			// Each cave is scaled by floodFillRatio over its original level, never below 1.
			// Example: a ratio of 0.8 and an original level of 0.5 give a factor of 1.6. An
			// original level of 0.9 gives 0.89, clamped to 1, which restores the original amount.
			if (doOilFlood)
			{
				Debug.LogFormat("Execute oil flood");
				MasterAudio.PlaySound(sounds.oilFlood);
				foreach (OilCaveData cave in oilCaves)
				{
					Bounds b = cave.View.Bounds;
					Vector3 caveCenter = (b.min + b.max) * 0.5f;

					float oilScale = settings.party.floodFillRatio / cave.OriginalOilLevel;
					oilScale = Mathf.Max(oilScale, 1);
					float finalAmount = cave.OriginalOilAmount * oilScale;
					float finalLevel = cave.OriginalOilLevel * oilScale;

					float oilDuration = (finalAmount - cave.Amount) / settings.caves.oilRestoreRate;
					cave.SetOilAmountLevel(finalAmount, finalLevel);
					cave.View.AnimateOilLevel(caveCenter, finalLevel, oilDuration, settings.caves);
				}
			}

			lastCave = null;
			switch (phase)
			{
				// Continuing from a catch resumes in the run phase with the pipe faded out.
				case GamePhase.OilCatch:
					if (DigPipe != null) { DigPipe.AnimateAlpha(0, settings.caves.pipeFadeTime); }
					return GamePhase.OilRun;
			}

			return phase;
		}
		#region CONTINUE

		void HandleOilFloodUpdate(int i)
		{
			// Only a count of zero arms the flood.
			if (i != 0) { return ;}
			doOilFlood = true;
		}
		#endregion

		public override void GameReset()
		{
			// A reset level starts without the drop-in animation.
			AppManager.Instance.ClearParameter("IsAnimating");
			base.GameReset();
		}

		protected override OilCaveData RaycastOilCave(Vector3 position, out Vector2 hitpos)
		{
			hitpos = Vector2.zero;
			// Once the goal is met, no cave can be dug and hitpos stays zero. A cave whose view is
			// still animating, such as one refilling, is also rejected.
			if (playerOilCollected.Value >= levelOilGoal) { return null; }
			OilCaveData cave = base.RaycastOilCave(position, out hitpos);
			
			if (cave == null) { return null; }
			if (cave.View.IsAnimating) { return null; }

			return cave;
		}

		public void ButtonSFX()
		{
			// Plays the shared UI click sound.
			MasterAudio.PlaySound("UI_Button");
		}
	}
}
