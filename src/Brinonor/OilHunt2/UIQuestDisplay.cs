/*
 * Drives the quest progress banner. QuestUpdate builds an ordered list of snapshots: the previous
 * quest's state, a filled copy of it if a different quest has since begun, then the next quest.
 * OnEnable shows the first snapshot at once and steps through the rest on a timer. The progress
 * fill animates forward, and a level-up sound and particle effect play when the mission number
 * changes. Once all quests are done and the last snapshot is shown, the completed view replaces
 * the in-progress view. QuestUpdate has to run before the panel is enabled, because OnEnable reads
 * the list it builds.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using DarkTonic.MasterAudio;
using UnityToolbag.TextSource;
using DG.Tweening;
using UnityEngine.UI;
using UniRx;
using UnityToolbag;


namespace Brinonor.OilHunt2
{
    public class UIQuestDisplay : UIPanel
    {
		[SerializeField][Header("In Progress")]
		protected GameObject rootInProgress;
		[SerializeField] protected TextMeshProUGUI labelNextUnlock;
		[SerializeField] protected TextMeshProUGUI labelAreaName;
		[SerializeField] protected TextMeshProUGUI labelProgressCounter;
		[SerializeField] protected TextMeshProUGUI labelMissionCount;
		[SerializeField] protected Image imageProgress;

		[SerializeField][Header("Complete")]
		protected GameObject rootComplete;

		[Header("Texts")]
		[TextSourceId][SerializeField] protected string unlockId;

		[Header("Animations")]
		[SerializeField] protected float textDisplayTime; //How long to display text info
		[SerializeField] protected Vector3 alertScale; // Animate the text size
		[SerializeField] protected float alertTime; // Animate the text time
		[SerializeField] protected float fillTime;
		[SerializeField] protected float hideTime;

		[SoundGroup][SerializeField] protected string sfxLevelUp;
		[SerializeField] protected ParticleSystem fxWin;

		/// <summary>
		/// One displayable quest state; ratio is kept unclamped and is compared with the current
		/// fill to decide whether a step animates.
		/// </summary>
		struct DisplayData
		{
			public int questNumber;
			public int totalLevels;
			public int playerLevels;
			public string world;
			public string text;
			public float ratio;
		}
		/// <summary>
		/// Snapshots in display order; index 0 is shown without animation.
		/// </summary>
		private readonly List<DisplayData> data = new List<DisplayData>();
		/// <summary>
		/// Set once the last snapshot has been shown, so later OnEnable calls do not replay the
		/// sequence.
		/// </summary>
		private bool animationComplete;
		private bool allQuestsComplete;
		private bool showQuestUpdate;
		/// <summary>
		/// Subscription that hides the win particles once they finish; it is disposed before each
		/// new subscription.
		/// </summary>
		private IDisposable fxWatch;
 
		public void HidePanel()
		{
			this.showState = false;
			this.gameObject.SetActive(false);
		}
		public void QuestUpdate(QuestManager quests)
		{
			animationComplete = false;
			data.Clear();
			if(fxWin != null){
				fxWin.gameObject.SetActive(false);
				if(fxWatch != null) { fxWatch.Dispose(); }
				fxWatch = fxWin.ObserveEveryValueChanged (ps => ps.particleCount)
	             .TakeUntilDestroy (this)
	             .Subscribe (b =>{
						if(b == 0 && !fxWin.isEmitting){
							fxWin.gameObject.SetActive(false);
						}
					}
				);
			}
			rootComplete.SetActive(false);
			allQuestsComplete = quests.AllComplete;
			// With no next quest the list stays empty, and OnEnable either shows the completed
			// view or hides the panel.
			if (quests.NextQuest == null) { return; }

			var info = quests.GetQuestInfo(quests.NextQuest.id);
			AppManager app = AppManager.Instance;
			showQuestUpdate = app.GetParameter("QuestUpdate",false);
			if(showQuestUpdate && quests.PrevQuestInfo != null)
			{
				var prev = quests.PrevQuestInfo;
				data.Add(GetQuestData(prev));

				// A different id means the previous quest was finished, so a second snapshot with
				// playerCount raised to levelCount fills the bar first; e.g. previous 3/5 then a
				// new quest give snapshots 3/5, 5/5 and the new quest's own count.
				if(!quests.PrevQuestInfo.data.id.Equals(quests.NextQuest.id))
				{
					prev.playerCount = prev.levelCount;
					data.Add(GetQuestData(prev));
				}
			}
			data.Add(GetQuestData(info));
		}

		private void DisplayUpdate(DisplayData displayData, bool animate, bool atEndQuest, bool canHighlight)
		{
			// The counter and fill never exceed the total; e.g. 7 of 5 displays as 5/5 with fill
			// 1.
			int levels = Mathf.Min(displayData.playerLevels, displayData.totalLevels);
			float progress = (float)levels / (float)displayData.totalLevels;
			if(labelNextUnlock != null) { labelNextUnlock.text = displayData.text; }
			if(labelAreaName != null) { labelAreaName.text = displayData.world; }
			if(labelProgressCounter != null) { labelProgressCounter.text = string.Format("{0}/{1}",levels, displayData.totalLevels); }
			if(labelMissionCount != null) { 
				string qNum = displayData.questNumber.ToString();
				// The sound and particles play only when the mission number text actually changes,
				// the caller allows highlighting and the "QuestUpdate" parameter is on.
				bool play = !qNum.Equals(labelMissionCount.text);
				play &= (canHighlight && showQuestUpdate);
				labelMissionCount.text = qNum;
				if(play){
					MasterAudio.PlaySound(sfxLevelUp);
					if(fxWin != null){
						fxWin.gameObject.SetActive(true);
					}
				}
			}

			if(!animate)
			{
				if(labelMissionCount != null) { labelMissionCount.text = displayData.questNumber.ToString(); }
				imageProgress.fillAmount = progress;
				if(atEndQuest) { ShowQuestsComplete(); }
				return;
			}
			else
			{
				if(labelNextUnlock != null) { labelNextUnlock.rectTransform.DOPunchScale(alertScale,alertTime); }
				// Tweens fillAmount from its current value to the target over fillTime.
				Sequence animate1 = DOTween.Sequence().Append(DOTween.To(()=> imageProgress.fillAmount, fill => imageProgress.fillAmount = fill, progress, fillTime));
				if(atEndQuest){
					// The completed view appears hideTime after the fill ends.
					animate1.AppendInterval(hideTime).AppendCallback(ShowQuestsComplete);
				}
				animate1.Play();
			}
		}
		
		/// <summary>
		/// Slides the panel from or to 400 units higher on its anchored Y axis, and returns true
		/// only when it started that tween.
		/// </summary>
		protected override bool AnimatePanel(bool show)
		{
			if(animationSettings.Animate == false) { return false; }

			RectTransform rect = this.GetComponent<RectTransform>();
			if(rect == null) { return false; }

			if(show == false) { rect.DOAnchorPosY(400, animationSettings.TransitionTime).SetEase(Ease.InBack).Play(); }
			else { rect.DOAnchorPosY(400, animationSettings.TransitionTime).From().SetEase(Ease.OutBack).Play(); }
			return true;
		}
		
		/// <summary>
		/// Same slide-in as AnimatePanel, but over one second and regardless of the animation
		/// settings.
		/// </summary>
		public void IntroAnimation()
		{
			RectTransform rect = this.GetComponent<RectTransform>();
			if(rect == null) { return; }
			rect.DOAnchorPosY(400, 1f).From().SetEase(Ease.OutBack).Play();
		}
		protected override void OnEnable()
		{
			if(animationComplete) { return; }
			if (data.Count < 1)
			{
				if (allQuestsComplete)
				{
					// Questing is complete.
					ShowQuestsComplete();
				}
				else
				{
					// There are no quests.
					// Hide this UI element
					ShowPanel(show:false);
				}
				return;
			}
			// The first snapshot is never highlighted; it counts as the end only when it is the
			// sole snapshot and all quests are complete.
			DisplayUpdate(data[0],false,(allQuestsComplete && data.Count == 1),false);
			// Later show and hide calls slide the panel via AnimatePanel.
			animationSettings.Animate = true;
			if (data.Count == 1) { return; }
			
			// Ticks 0, 1, 2… map to snapshots 1, 2, …; e.g. with 3 snapshots, ticks 0 and 1 show
			// snapshots 1 and 2, and tick 2 fails TakeWhile and ends the stream.
			Observable.Interval (TimeSpan.FromMilliseconds (textDisplayTime * 1000f))
				.TakeUntilDestroy (this)
				.TakeWhile (idx => idx < data.Count - 1)
				.Subscribe (idx => {
					var i = Convert.ToInt32(idx) + 1;
					// The fill animates only when it grows; a new quest with a lower ratio jumps
					// straight to its value.
					bool animate =(data[i].ratio > this.imageProgress.fillAmount);
					bool theEnd = (allQuestsComplete && i == data.Count-1);
					DisplayUpdate(data[i],animate,theEnd,true);
					if(i == data.Count - 1)
						animationComplete = true;
				});
		}

		private void ShowQuestsComplete()
		{
			rootComplete.SetActive(true);
			rootInProgress.SetActive(false);
		}
		
		/// <summary>
		/// Resolves the description key through TextSource and falls back to the unlockId text. It
		/// then substitutes the placeholders; e.g. levelCount 5 and playerCount 2 give {current} 2,
		/// {levels} 5 and {levels_count} 3.
		/// </summary>
		private DisplayData GetQuestData(QuestManager.QuestInfo info)
		{
			string text = info.data.description;
			if (!string.IsNullOrEmpty (text)) {
				text= TextSource.Instance.GetText(text, string.Empty);
			}
			if(string.IsNullOrEmpty(text))
				text = TextSource.Instance.GetText(unlockId,string.Empty);
			string unlockKey = string.Format("Mission_{0}", info.data.id);
			string worldKey = string.Format("Location_{0}", info.worldId);
			var unlock = TextSource.Instance.GetText(unlockKey, info.data.id);
			var world = TextSource.Instance.GetText(worldKey, info.worldId);
			text = text.Replace("{unlock}", unlock)
				.Replace("{world}", world)
				.Replace("{current}", info.playerCount.ToString())
				.Replace("{levels}", info.levelCount.ToString())
				.Replace("{levels_count}", (info.levelCount - info.playerCount).ToString())
				.Replace ("{quest_number}", info.questNumber.ToString());
			text = TextSource.ParseLocalize(text);

			var ratio = (float)info.playerCount / (float)info.levelCount;
			return new DisplayData
			{
				text = text,
				world = world,
				ratio = ratio,
				playerLevels = info.playerCount,
				totalLevels = info.levelCount,
				questNumber = info.questNumber
			};
		}

    }
}
