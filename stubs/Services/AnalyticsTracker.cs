// Analytics stand-in (not an analytics SDK): an event is only written to the engine's log.
using UnityEngine;

public static class AnalyticsTracker
{
	public static void Log(string name) { Debug.Log("[analytics] " + name); }
}
