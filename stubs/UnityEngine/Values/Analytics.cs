// Stand-in for UnityEngine.Analytics, not the real service: it keeps the events it gets.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		// Stand-in only: the events received since the last EngineLoop.Reset (data null when none was given).
		public static readonly List<(string name, IDictionary<string, object> data)> Events = new List<(string name, IDictionary<string, object> data)>();

		static Analytics()
		{
			EngineLoop.OnReset += () => Events.Clear();
		}

		public static void CustomEvent(string customEventName)
		{
			Events.Add((customEventName, null));
		}

		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			Events.Add((customEventName, eventData == null ? null : new Dictionary<string, object>(eventData)));
		}
	}
}
