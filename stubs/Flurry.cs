// Stand-in for Prime31's Flurry Analytics plugin: writes each event to the log and sends nothing.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prime31
{
	public static class FlurryAnalytics
	{
		public static void startSession(string apiKey, bool enableCrashReporting)
		{
			Debug.Log("Flurry: session started");
		}

		public static void logEvent(string eventName, bool isTimed)
		{
			Debug.Log("Flurry event: " + eventName + (isTimed ? " (timed)" : ""));
		}

		public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
		{
			string text = parameters == null ? "" : string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
			Debug.Log("Flurry event: " + eventName + " {" + text + "}" + (isTimed ? " (timed)" : ""));
		}
	}
}
