using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityToolbag.TextSource;
using DG.Tweening;

namespace Brinonor.OilHunt2
{
	/// <summary>
	/// Reward dialog that runs its callback once when hidden.
	/// </summary>
	public class UIRewardPanel : UIPanel
	{
		[SerializeField] protected TextMeshProUGUI labelMain;
		[SerializeField] protected TextMeshProUGUI labelCount;

		Action closeCallback;

		public void ShowReward(string txtMain, string txtCount, Action callback = null)
		{
			this.closeCallback = callback;
			this.labelMain.text = txtMain;
			this.labelCount.text = txtCount;
			ShowPanel(true);
		}

		public override void ShowPanel(bool show)
		{
			base.ShowPanel(show);
			// The callback is cleared before running, so hiding again does not repeat it and a
			// callback that shows another reward keeps that reward's callback.
			if (!show)
				if (closeCallback != null)
				{
					Action callback = closeCallback;
					closeCallback = null;
					callback();
				}
		}
	}
}
