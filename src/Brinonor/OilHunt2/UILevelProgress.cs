/*
 * Shows a level progress strip while a scene loads in the background, and only when the
 * "UsePlayerLevel" app parameter is set. ShowLoader creates one dot per level of the player's
 * current world and marks the completed ones. It also fills in the unlock goal's preview image and
 * text, then starts AnimateLevel. AnimateLevel holds scene activation and fades the strip in. It
 * moves the character marker one dot forward and swaps the active-dot highlight. It then asks
 * AppManager to fade, and only after that lets the loaded scene activate.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityToolbag.TextSource;

namespace Brinonor.OilHunt2
{
	public class UILevelProgress : MonoBehaviour
	{
		[SerializeField] protected RectTransform posCharacterDisplay;
		[SerializeField] protected RectTransform dotActiveStart;
		[SerializeField] protected RectTransform dotActiveEnd;
		[SerializeField] protected RectTransform unlockGoal;
        [SerializeField] protected Image unlockGoalDisplay;
		[SerializeField] protected TextMeshProUGUI unlockGoalLabel;
		[SerializeField] protected Image prefabLevelDot;
		[SerializeField] protected RectTransform rootLevelLoading;
		[SerializeField] protected Sprite dotCompleted;
		[SerializeField] protected CanvasGroup canvasGroup;

        [Header("Animation Settings")]
		[SerializeField] protected float animTime;
		[SerializeField] protected float animDotTime;
		[SerializeField] protected float fadeTime;
        [SerializeField] protected float pauseTime;
		[SerializeField] protected Ease easeDotOn;
		[SerializeField] protected Ease easeDotOff;

		public void ShowLoader(OverworldSettings worldSettings, AsyncOperation loader)
        {
			AppManager app = AppManager.Instance;
			if(!app.GetParameter("UsePlayerLevel",false)) { return; }

			int playerLevel = app.PlayerData.levelsWon.Value;
			int startLevelId = 0;
			// startLevelId receives the absolute index of the world's first level, so levels can
			// be counted locally from zero.
			var worldData = worldSettings.GetWorldDataForLevel(playerLevel,out startLevelId);

			int levelCount = worldData.levels.Count;

            prefabLevelDot.gameObject.SetActive(true);
			for(int i = 0; i < levelCount; i++)
			{	
				Image dot = GameObject.Instantiate<Image>(prefabLevelDot,rootLevelLoading);
				// A dot is completed when its absolute level index is below levelsWon; e.g.
				// startLevelId 10 and playerLevel 12 mark local dots 0 and 1 as done, and dot 2 is
				// the current level.
				bool doneLocation = (startLevelId+i < playerLevel);
				if(doneLocation && dotCompleted != null){
					dot.sprite = dotCompleted; dot.SetNativeSize();
					dot.transform.SetAsLastSibling();
				}
			}
            // The template dot becomes child 0 and is shown as completed, which shifts every level
            // dot one place: local level k is child k+1, and child 0 stands before the first
            // level.
            prefabLevelDot.transform.SetAsFirstSibling();
            prefabLevelDot.sprite = dotCompleted; prefabLevelDot.SetNativeSize();
			// The unlock goal is kept after all level dots in the child order.
			unlockGoal.SetAsLastSibling();

			if(worldData.preview != null){
				unlockGoalDisplay.sprite = worldData.preview; unlockGoalDisplay.SetNativeSize();
			}
			if(!string.IsNullOrEmpty(worldData.previewText)){
				string previewText = TextSource.Instance.GetText(worldData.previewText,string.Empty);
				if(unlockGoalLabel != null && !string.IsNullOrEmpty(previewText)){
					unlockGoalLabel.text = previewText;
				}
			}

			gameObject.SetActive(true);
			// The local index of the current level is passed on; e.g. 12 - 10 = 2.
			StartCoroutine(AnimateLevel(playerLevel-startLevelId, loader));
		}

		IEnumerator AnimateLevel(int startIdx, AsyncOperation loader)
		{
			// The load keeps running but the new scene cannot switch in until the sequence below
			// sets this back to true.
			loader.allowSceneActivation = false;
			canvasGroup.alpha = 0;
			// Waits one frame with the strip fully transparent before reading any dot positions.
			yield return null;

			// Because of the child-0 template, child startIdx is the dot before the current level
			// and child endIdx is the current level's dot; e.g. startIdx 2 moves from local level
			// 1 to local level 2, and startIdx 0 starts from the template dot.
			int endIdx = startIdx+1;
			Transform startPos = rootLevelLoading.GetChild(startIdx);
			Transform endPos = rootLevelLoading.GetChild(endIdx);

			dotActiveStart.gameObject.SetActive(true); dotActiveEnd.gameObject.SetActive(true);
			dotActiveStart.localScale = Vector3.one; dotActiveEnd.localScale = Vector3.zero;
			dotActiveStart.position = startPos.position; dotActiveEnd.position = endPos.position;
			posCharacterDisplay.position = startPos.position;

			// Steps in order: fade in over pauseTime, wait pauseTime, move the marker over
			// animTime while the start highlight shrinks over animDotTime, grow the end highlight,
			// wait, start the AppManager fade and wait fadeTime, then allow activation.
			DOTween.Sequence()
				.Append(canvasGroup.DOFade(1, pauseTime)).AppendInterval(pauseTime)
				.Append(DOTween.Sequence().Insert(0,posCharacterDisplay.DOMove(endPos.position,animTime))
					.Insert(0,dotActiveStart.DOScale(Vector3.zero,animDotTime).SetEase(easeDotOff)))
				.Append(dotActiveEnd.DOScale(Vector3.one,animDotTime).SetEase(easeDotOn))
				.AppendInterval(pauseTime)
				.AppendCallback(()=>AppManager.Instance.Fade(1f,fadeTime)).AppendInterval(fadeTime)
				.OnComplete(()=>loader.allowSceneActivation = true).Play();
		}
	}
}
