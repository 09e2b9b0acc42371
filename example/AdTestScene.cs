/*
 * Creates one canvas GameObject, adds the AdTester to it, then makes child objects with
 * Builders.Child and wires them: the Text becomes the tester's console label, and each Button's
 * onClick calls one test method on that same tester.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// The ad tester screen: the AdTester, its console label and one button per test.
	/// </summary>
	public static class AdTestScene
	{
		public static void Build()
		{
			GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
			AdTester tester = canvas.AddComponent<AdTester>();
			// The label is set after AddComponent, so the tester's Awake and OnEnable have already
			// run without it. Only later calls, such as button clicks, see the label.
			tester.consoleLabel = Builders.Child(canvas.transform, "Console", typeof(Text)).GetComponent<Text>();
			Builders.Child(canvas.transform, "House", typeof(Button)).GetComponent<Button>().onClick.AddListener(tester.TestHouse);
			Builders.Child(canvas.transform, "Interstitial", typeof(Button)).GetComponent<Button>().onClick.AddListener(tester.TestInterstitial);
			Builders.Child(canvas.transform, "Continue", typeof(Button)).GetComponent<Button>().onClick.AddListener(tester.TestContinue);
		}
	}
}
