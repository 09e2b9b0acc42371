/*
 * A test component that loads one ad type through the app's AdManager, shows it if the load
 * reports Ready, and writes each step to the Unity log and an on-screen Text label. Start clears
 * the label, then initializes AppManager, whose callback clears the screen fader at once.
 */
using Brinonor.OilHunt2;
using Brinonor.OilHunt2.Ads;

using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class AdTester : MonoBehaviour
{

	public Text consoleLabel;

	private bool isTesting;

	void Start()
	{
		ConsoleClear();

		AppManager.Initialize(Initialize);
		}

	private void Initialize()
	{
		AppManager.Instance.Fade(0.0f, 0.0f);
	}

	/// <summary>
	/// Any braces in text that are not placeholders must be doubled, because string.Format reads
	/// them as placeholders.
	/// </summary>
	private void Console(string text, params object[] textParams)
	{
		text = string.Format(text, textParams);

		Console(text);
	}

	private void Console(string text)
	{
		Debug.Log(text);

		// The newline is added only before later entries, so the label never starts with a blank
		// line.
		if (consoleLabel.text.Length > 0)
		{
			text = string.Format("\n{0}", text);
		}

		consoleLabel.text = string.Format("{0}{1}", consoleLabel.text, text);
	}

	private void ConsoleClear()
	{
		consoleLabel.text = string.Empty;
	}

	public void TestHouse()
	{
		TestAd(AdType.BootAd);
	}

	public void TestInterstitial()
	{
		TestAd(AdType.Interstitial);
	}

	public void TestContinue()
	{
		TestAd(AdType.Continue);
	}

	public void TestAd(AdType adType)
	{
		// Calls made while a load is still waiting are dropped.
		if (isTesting)
		{
			return;
		}

		isTesting = true;

		Console("======\nTesting ad: {0}", adType);

		AdManager adMgr = AppManager.Instance.Ads;
		// TakeUntilDestroy ends both subscriptions if this component is destroyed, so no callbacks
		// touch a destroyed label.
		adMgr.LoadAd(adType)
			.TakeUntilDestroy(this)
			.Subscribe(status =>
			{
				Console("Ad loaded, status: {0}", status);

				if (status == AdStatus.Ready)
				{
					Console("Showing ad [{0}]", Time.frameCount);

					adMgr.ShowAd(adType)
						.TakeUntilDestroy(this)
						.Subscribe(result =>
						{
							Console("Ad result: {0}", result);
						});
				}

				// The flag is cleared as soon as a load status arrives, before any ad result, so a
				// new test can start while an ad is still showing.
				isTesting = false;

			});
	}
}
