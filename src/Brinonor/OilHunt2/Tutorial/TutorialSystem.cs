using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityToolbag.TextSource;
using TextSource = UnityToolbag.TextSource.TextSource;

namespace Brinonor.OilHunt2.Tutorial
{
	/// <summary>
	/// Guides the first play through the menu and the first level; lives across scene loads.
	/// On the menu a bubble over the player asks to play and only the play button shows; in the
	/// level the goal shows as a notification, marked when the level ends. A won level completes it.
	/// </summary>
	public class TutorialSystem : MonoBehaviour
	{
		[SerializeField] protected UIDialogue dialogue;
		[SerializeField] protected UITutorialNotification notification;
		[SerializeField] protected float notificationTime = 3f;

		[Header("Texts")]
		[TextSourceId][SerializeField] protected string txtPlay;
		[TextSourceId][SerializeField] protected string txtGoal;

		bool levelWon;

		public static bool IsRunning { get; private set; }

		public AppManager App { get; set; }

		public event Action<TutorialSystem> OnComplete;

		public void StartTutorial()
		{
			IsRunning = true;
			StartMenu.OnInitialize += HandleMenu;
			SceneManager.sceneLoaded += HandleSceneLoaded;
		}

		void OnDestroy()
		{
			Stop();
		}

		void Stop()
		{
			IsRunning = false;
			StartMenu.OnInitialize -= HandleMenu;
			SceneManager.sceneLoaded -= HandleSceneLoaded;
		}

		void HandleMenu(StartMenu menu)
		{
			// The tutorial shows the buttons itself; a level left from its pause menu leaves its goal behind.
			menu.UI.IgnoreShowButton = true;
			notification.ShowPanel(false);
			StartCoroutine(ShowMenu(menu));
		}

		IEnumerator ShowMenu(StartMenu menu)
		{
			UIStartMenu ui = menu.UI;
			// A balloon coming back from a lost level hides the buttons as it starts to land.
			yield return null;
			if (!ui.ButtonRoot.activeSelf)
			{
				for (float t = 0f; t < OverworldSettings.Instance.animation.shipStartLandTime; t += Time.deltaTime)
				{
					yield return null;
				}
			}

			// Only the play button shows; pressing it closes the bubble.
			ui.ButtonRoot.SetActive(true);
			ui.BtnSettings.gameObject.SetActive(false);
			ui.BtnStore.gameObject.SetActive(false);
			ui.ButtonPopup.gameObject.SetActive(false);
			ui.BtnPlay.onClick.AddListener(() => dialogue.ShowPanel(false));

			// The head is found from the player's bounds, which only a level builds otherwise.
			menu.Player.BuildBounds();
			Camera cam = menu.Cam;
			Vector3 head = cam.WorldToScreenPoint(menu.PlayerHeadPos);
			dialogue.SetDialogue(TextSource.Instance.GetText(txtPlay, string.Empty), new Vector2(head.x / cam.pixelWidth, head.y / cam.pixelHeight));
			dialogue.ShowPanel(true);
		}

		void HandleSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			// Once the scene after a won level loads, its EndLevel has run (and counted the level).
			if (levelWon)
			{
				App.SaveManager.SetValue("TutorialComplete", true);
				App.DataSave();
				Stop();
				if (OnComplete != null)
				{
					OnComplete(this);
				}
				return;
			}

			GameManagerBase game = GameManagerBase.Instance;
			if (game == null)
			{
				return;
			}
			game.OnGameEnd += HandleGameEnd;
			notification.ShowNotification(TextSource.Instance.GetText(txtGoal, string.Empty));
		}

		void HandleGameEnd(bool didLose)
		{
			levelWon = !didLose;
			notification.MarkComplete(levelWon, notificationTime);
		}
	}
}
