/*
 * AppsFlyer back end; FireAppsFlyerEvent is its entry point.
 * It has no SDK here: it registers itself as the service of its type and logs each event it
 * is given.
 */
using System;
using UnityEngine;

public class AppsFlyerService : AbstractAnalyticsService
{
	public override Enum eventType { get { return AnalyticsHelper.EventType.AppsFlyer; } }

	void Awake()
	{
		services[GetType()] = this;
	}

	public override void ProcessEvent(GAEvent e)
	{
		Debug.Log("[AppsFlyerService] " + e);
	}

	public static void FireAppsFlyerEvent(GAEvent e)
	{
		Messenger.Invoke<GAEvent>(AnalyticsHelper.EventType.AppsFlyer, e);
	}
}
