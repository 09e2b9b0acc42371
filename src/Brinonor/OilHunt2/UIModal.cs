using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityToolbag.TextSource;

namespace Brinonor.OilHunt2
{
	/// <summary>
	/// Yes/no dialog; the callback runs at most once and is cleared on close.
	/// </summary>
	public class UIModal : UIPanel
	{
		[SerializeField] protected TextMeshProUGUI label;
		[SerializeField] protected TextMeshProUGUI labelYes;
		[SerializeField, TextSourceId] protected string txtYes;
		[SerializeField] protected Button btnYes;
		[SerializeField] protected Button btnNo;
		[SerializeField, TextSourceId] protected string txtOk;

		protected Action<bool> buttonAction;

		public void ShowModal(string text, Action<bool> callback, bool yesOnly = false)
		{
			this.buttonAction = callback;
			this.label.text = text;
			// In yes-only mode the no button is hidden and the yes button shows the OK text.
			this.btnNo.gameObject.SetActive(!yesOnly);
			this.labelYes.text = TextSource.Instance.GetText(yesOnly ? txtOk : txtYes, string.Empty);
			ShowPanel(true);
		}

		public void ButtonYes()
		{
			InvokeButton(true);
		}

		public void ButtonNo()
		{
			InvokeButton(false);
		}

		private void InvokeButton(bool btnValue)
		{
			Action<bool> action = this.buttonAction;
			// Cleared and hidden before invoking, so a second button press before the panel hides
			// does nothing, and a callback may show a follow-up modal.
			this.buttonAction = null;
			ShowPanel(false);
			if (action != null)
			{
				action(btnValue);	
			}
		}
	}
}
