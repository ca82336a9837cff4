using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Vellatix;

/// <summary>
/// The game clock for quest repeat timing: the device's local time.
/// </summary>
public static class TimeManager
{
	public static DateTime now { get { return DateTime.Now; } }
}
