/*
 * Google Analytics back end (AnalyticsHelper.FireGoogleAnalyticEvent).
 * It has no SDK here: it registers itself as the service of its type and logs each event it
 * is given.
 */
using System;
using UnityEngine;

public class GoogleAnalyticsService : AbstractAnalyticsService
{
	public override Enum eventType { get { return AnalyticsHelper.EventType.GoogleAnalytics; } }

	void Awake()
	{
		services[GetType()] = this;
	}

	public override void ProcessEvent(GAEvent e)
	{
		Debug.Log("[GoogleAnalyticsService] " + e);
	}
}
