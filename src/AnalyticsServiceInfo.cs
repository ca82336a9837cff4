/*
 * One entry of AnalyticsController's service list: the service component to subscribe.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Vellatix;

[Serializable]
public class AnalyticsServiceInfo
{
	public AbstractAnalyticsService service;
}
