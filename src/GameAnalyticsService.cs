/*
 * GameAnalytics back end (AnalyticsHelper.FireGameAnalyticsEvent).
 * It has no SDK here: it registers itself as the service of its type and logs each event it
 * is given.
 */
using System;
using UnityEngine;

public class GameAnalyticsService : AbstractAnalyticsService
{
	public override Enum eventType { get { return AnalyticsHelper.EventType.GameAnalytics; } }

	void Awake()
	{
		services[GetType()] = this;
	}

	public override void ProcessEvent(GAEvent e)
	{
		Debug.Log("[GameAnalyticsService] " + e);
	}
}
