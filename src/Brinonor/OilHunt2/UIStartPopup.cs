/*
 * Runs an expandable column of sub-buttons. OpenMenu tweens the layout spacing between collapsed
 * and opened values and flips the open graphic vertically. It sets the sub-buttons' visibility and
 * clickability once the tween ends. Any touch while the menu is open closes it. openAnim stays
 * non-null for as long as a tween runs, and OpenMenu returns early until that tween has finished.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using DarkTonic.MasterAudio;
using HedgehogTeam.EasyTouch;

namespace Brinonor.OilHunt2
{
	public class UIStartPopup : MonoBehaviour
	{
		[SerializeField] protected CanvasGroup[] subButtons;
		[SerializeField] protected RectTransform buttonRoot;
		[SerializeField] protected RectTransform graphicOpen;
		[SerializeField] protected GameObject btnAchievement;
		[SerializeField] protected VerticalLayoutUpwards layout;
		[SerializeField] protected float spacingCollapsed;
		[SerializeField] protected float spacingOpened;
		[SerializeField] protected float animTime;
		[SerializeField] protected Ease easingOpen;
		[SerializeField] protected Ease easingClose;

		
		private bool isOpen;
		private Sequence openAnim;

		/// <summary>
		/// Starts collapsed with the sub-buttons invisible and unclickable, and rebuilds the layout
		/// so the collapsed spacing takes effect at once.
		/// </summary>
		private void Start()
		{
			layout.spacing = this.spacingCollapsed;
			for (int i = 0; i < subButtons.Length; i++)
			{
				subButtons[i].alpha = 0;
				subButtons[i].interactable = false;
			}
			LayoutRebuilder.ForceRebuildLayoutImmediate(buttonRoot);

			// These global touch handlers are removed in OnDestroy.
			EasyTouch.On_TouchStart += HandleTouch;
			EasyTouch.On_UIElementTouchUp += HandleTouch;
		}

		private void OnDestroy()
		{
			EasyTouch.On_TouchStart -= HandleTouch;
			EasyTouch.On_UIElementTouchUp -= HandleTouch;
		}

		private void HandleTouch(Gesture gesture)
		{
			if(!isOpen) { return; }
			this.OpenMenu(false);
		}

		public void OpenMenuToggle()
		{
			this.OpenMenu(!isOpen);
			MasterAudio.PlaySound("UI_Button");
		}

		public void OpenMenu(bool open)
		{
			// Returns early while a tween is running or when the menu is already in the requested
			// state.
			if(openAnim != null || open == isOpen) { return; }

			float targetSpacing = (open) ? spacingOpened : spacingCollapsed;
			openAnim = DOTween.Sequence()
				.Append(DOTween.To(()=>layout.spacing, (spacing) => layout.spacing = spacing, targetSpacing, animTime)
					.SetEase((open) ? easingOpen : easingClose));
			openAnim.OnStart(()=>
			{
				// The open graphic is mirrored vertically while open.
				graphicOpen.localScale = new Vector3(1,(open) ? -1 : 1,1);
				for (int i = 0; i < subButtons.Length; i++)
				{
					// Sub-buttons stay visible but unclickable during the tween in both
					// directions.
					subButtons[i].alpha = 1;
					subButtons[i].interactable = false;
				}
			});
			openAnim.OnComplete(()=>
			{	
				openAnim = null;
				for (int i = 0; i < subButtons.Length; i++)
				{
					subButtons[i].alpha = (open) ? 1 : 0;
					subButtons[i].interactable = open;
				}
			});
			openAnim.Play();
			
			// isOpen changes as soon as the tween starts, so touches during opening reach
			// HandleTouch but are ignored by OpenMenu while openAnim is set.
			isOpen = open;
		}
	}

}
