using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Brinonor.OilHunt2.Ads;

namespace Brinonor.OilHunt2
{
	/// <summary>
	/// Continue offer shown on a loss: a token continue, and an ad continue when allowed. Each
	/// offer gets one answer; party.continueTimer seconds without one count as a skip.
	/// </summary>
	public class UIContinue : UIPanel
	{
		[SerializeField] protected Button buttonToken;
		[SerializeField] protected Button buttonAd;
		[SerializeField] protected Image imgTimer;
		[SerializeField] protected GameObject oilFlood;
		[SerializeField] protected float floodTime = 1.5f;

		Action<bool> continueCallback;
		Action declineCallback;
		bool waiting;
		float timeLeft;

		public void ShowContinue(bool allowAdContinue, Action<bool> onContinue, Action onDecline)
		{
			continueCallback = onContinue;
			declineCallback = onDecline;
			buttonToken.gameObject.SetActive(AppManager.Instance.PlayerData.continueTokenCount.Value > 0);
			buttonAd.gameObject.SetActive(allowAdContinue);
			timeLeft = GameSettings.Instance.party.continueTimer;
			waiting = true;
			ShowPanel(true);
		}

		void Update()
		{
			if (!waiting) { return; }
			timeLeft -= Time.unscaledDeltaTime;
			imgTimer.fillAmount = timeLeft / GameSettings.Instance.party.continueTimer;
			if (timeLeft <= 0) { ButtonSkip(); }
		}

		public void ButtonToken()
		{
			if (!waiting) { return; }
			// The caller saves right after a continue.
			AppManager.Instance.PlayerData.continueTokenCount.Value -= 1;
			Answer(true, true);
		}

		/// <summary>
		/// The timer stops while the ad plays; only a rewarded ad counts as a continue.
		/// </summary>
		public void ButtonAd()
		{
			if (!waiting) { return; }
			waiting = false;
			AppManager.Instance.Ads.ShowAd(AdType.Continue)
				.TakeUntilDestroy(this)
				.Subscribe(result => Answer(result == AdResult.Rewarded, false));
		}

		public void ButtonSkip()
		{
			if (!waiting) { return; }
			Answer(false, false);
		}

		void Answer(bool doContinue, bool usedCurrency)
		{
			waiting = false;
			if (doContinue) { continueCallback(usedCurrency); }
			else { declineCallback(); }
		}

		public void AnimateOilFlood(bool doFlood, Action onComplete)
		{
			if (!doFlood)
			{
				onComplete();
				return;
			}
			oilFlood.SetActive(true);
			Observable.Timer(TimeSpan.FromSeconds(floodTime))
				.TakeUntilDestroy(this)
				.Subscribe(_ =>
				{
					oilFlood.SetActive(false);
					onComplete();
				});
		}
	}
}
