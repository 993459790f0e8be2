/*
 * Passes analytics events to the FlurryAnalytics plugin and then to DebugLogEvent; LogEvent gives
 * DebugLogEvent an empty parameter dictionary. StartSession hands only the Android key to the
 * plugin.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;

public static class FlurryMultiplatformWrapper 
{

	public static void StartSession(string apiKey_ios,string apiKey_android,string apiKey_wp8,string apiKey_amazon)
	{
		FlurryAnalytics.startSession(apiKey_android,false);
	}

	public static void LogEvent(string eventName, bool isTimed)
	{
		FlurryAnalytics.logEvent(eventName,isTimed);
		DebugLogEvent(eventName,new Dictionary<string, string>());
	}
	public static void LogEventWithParameters(string eventName, Dictionary<string,string> parameters,bool withTimer)
	{
		FlurryAnalytics.logEvent(eventName,parameters,withTimer);
		DebugLogEvent(eventName,parameters);
	}
	

	static void DebugLogEvent(string eventName, Dictionary<string,string> parameters)
	{
	}
}
