/*
 * Shows the player's continue-token count. Start updates the label from the reactive count until
 * the object is destroyed, and OnEnable resets the label from the current value each time it is
 * enabled. Instance is set only by Setup and cleared on destroy.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using TMPro;

namespace Brinonor.OilHunt2
{
	public class UITokenCounter : MonoBehaviour
	{
        /// <summary>
        /// Stays null until Setup is called, and returns to null when this counter is destroyed.
        /// </summary>
        public static UITokenCounter Instance {get;protected set;}
		[SerializeField] protected TextMeshProUGUI labelCount;


		public void Setup()
		{ 
			Instance = this; 
		}

		private void OnDestroy()
		{
			Instance = null;
		}

		private void Start()
		{
			if(AppManager.Instance != null)
			{
				AppManager.Instance.PlayerData.continueTokenCount
				.TakeUntilDestroy(this)
				.Subscribe(x=>HandleCountUpdate(x));
			}
		}

		private void OnEnable()
		{
			if(AppManager.Instance != null){
				HandleCountUpdate(AppManager.Instance.PlayerData.continueTokenCount.Value);
			}
		}

		private void HandleCountUpdate(int tokenCount)
		{	
			if(labelCount != null) { labelCount.text = tokenCount.ToString(); }
		}

		public void Show(bool show)
		{
			gameObject.SetActive(show);
		}
	}
}
