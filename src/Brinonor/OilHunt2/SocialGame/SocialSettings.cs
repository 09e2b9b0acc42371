/*
 * Sign-in timeout and score-report retry limit, loaded on first use from the Resources asset
 * SocialSettings and cached in a static field.
 */
using UnityEngine;

namespace Brinonor.OilHunt2.SocialGame
{
	public class SocialSettings : ScriptableObject
	{
		private static SocialSettings _instance;

		[Tooltip("Seconds to wait for the sign-in")]
		public float timeout = 10f;
		public int reportRetryLimit = 3;

		public static SocialSettings Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = Resources.Load<SocialSettings>("SocialSettings");
				}
				return _instance;
			}
		}
	}
}
