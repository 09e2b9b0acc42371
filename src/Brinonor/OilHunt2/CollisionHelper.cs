/*
 * Re-raises Unity's 2D trigger callbacks for this object's collider as C# events, so other
 * components can react to enter, stay and exit without their own MonoBehaviour.
 */
using System;
using UnityEngine;

namespace Brinonor.OilHunt2
{
	/// <summary>
	/// Forwards the 2D trigger messages of its collider as events.
	/// </summary>
	public class CollisionHelper : MonoBehaviour
	{
		public event Action<Collider2D> OnTrigger;
		public event Action<Collider2D> OnTriggerStay;
		public event Action<Collider2D> OnTriggerExit;

		void OnTriggerEnter2D(Collider2D other)
		{
			// Unity calls these with or without subscribers, so the null check skips unhandled
			// messages.
			if (OnTrigger != null)
			{
				OnTrigger(other);
			}
		}

		void OnTriggerStay2D(Collider2D other)
		{
			if (OnTriggerStay != null)
			{
				OnTriggerStay(other);
			}
		}

		void OnTriggerExit2D(Collider2D other)
		{
			if (OnTriggerExit != null)
			{
				OnTriggerExit(other);
			}
		}
	}
}
