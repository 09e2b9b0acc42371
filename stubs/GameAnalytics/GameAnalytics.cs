// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK), not the real SDK: it keeps what it is given in lists a test can read.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
	public enum GAErrorSeverity
	{
		Info
	}

	/// <summary>
	/// This stub's enum is empty, while the SDK's has Source and Sink, so here a flow type can only
	/// be a cast number.
	/// </summary>
	public enum GAResourceFlowType
	{
	}

	/// <summary>
	/// The SDK also has Start (and Undefined), which this stub lacks.
	/// </summary>
	public enum GAProgressionStatus
	{
		Complete,
		Fail
	}

	public class GameAnalytics : MonoBehaviour
	{
		public static readonly List<string> CustomDimensions01 = new List<string>();
		public static readonly List<(string eventName, float? eventValue)> DesignEvents = new List<(string, float?)>();
		public static readonly List<(GAProgressionStatus status, string progression01, string progression02)> ProgressionEvents = new List<(GAProgressionStatus, string, string)>();
		public static readonly List<(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)> ResourceEvents = new List<(GAResourceFlowType, string, float, string, string)>();
		public static readonly List<(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)> BusinessEvents = new List<(string, int, string, string, string, string, string)>();
		public static readonly List<(GAErrorSeverity severity, string message)> ErrorEvents = new List<(GAErrorSeverity, string)>();

		static GameAnalytics()
		{
			EngineLoop.OnReset += () =>
			{
				CustomDimensions01.Clear();
				DesignEvents.Clear();
				ProgressionEvents.Clear();
				ResourceEvents.Clear();
				BusinessEvents.Clear();
				ErrorEvents.Clear();
			};
		}

		public static void SetCustomDimension01(string customDimension)
		{
			CustomDimensions01.Add(customDimension);
		}

		public static void NewDesignEvent(string eventName)
		{
			DesignEvents.Add((eventName, null));
		}

		public static void NewDesignEvent(string eventName, float eventValue)
		{
			DesignEvents.Add((eventName, eventValue));
		}

		public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02)
		{
			ProgressionEvents.Add((progressionStatus, progression01, progression02));
		}

		public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
		{
			ResourceEvents.Add((flowType, currency, amount, itemType, itemId));
		}

		public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
		{
			BusinessEvents.Add((currency, amount, itemType, itemId, cartType, receipt, signature));
		}

		public static void NewErrorEvent(GAErrorSeverity severity, string message)
		{
			ErrorEvents.Add((severity, message));
		}
	}
}

namespace GameAnalyticsSDK.Events
{
	public class GA_SpecialEvents : MonoBehaviour
	{
	}
}
