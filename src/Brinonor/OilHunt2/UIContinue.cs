using System;

namespace Brinonor.OilHunt2
{
	/// <summary>
	/// Continue offer shown on a loss: a token continue, and an ad continue when allowed.
	/// </summary>
	public class UIContinue : UIPanel
	{
		public void ShowContinue(bool allowAdContinue, Action<bool> onContinue, Action onDecline)
		{
			ShowPanel(true);
		}

		public void AnimateOilFlood(bool doFlood, Action onComplete)
		{
			if (onComplete != null)
			{
				onComplete();
			}
		}
	}
}
