/*
 * One entry of AnalyticsController's service list: the service component to subscribe.
 */
using System;
using UnityEngine;

[Serializable]
public class AnalyticsServiceInfo
{
	public AbstractAnalyticsService service;
}
