using System;
using UnityEngine;

namespace Brinonor.OilHunt2.Tutorial
{
	/// <summary>
	/// Guides the first play through the menu and the first level; lives across scene loads.
	/// </summary>
	public class TutorialSystem : MonoBehaviour
	{
		public static bool IsRunning { get; private set; }

		public AppManager App { get; set; }

		public event Action<TutorialSystem> OnComplete;

		public void StartTutorial()
		{
			IsRunning = true;
		}

		void OnDestroy()
		{
			IsRunning = false;
		}
	}
}
