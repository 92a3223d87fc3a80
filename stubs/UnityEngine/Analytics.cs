// Stand-in for the Unity engine's UnityEngine.Analytics: events are recorded, with their data, and logged.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			StandIn.mAnalyticsEvents.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
			Debug.Log("Analytics event: " + customEventName);
		}
	}
}
