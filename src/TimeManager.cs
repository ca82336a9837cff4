using System;
using UnityEngine;

/// <summary>
/// The game clock for quest repeat timing: the device's local time.
/// </summary>
public static class TimeManager
{
	public static DateTime now { get { return DateTime.Now; } }
}
