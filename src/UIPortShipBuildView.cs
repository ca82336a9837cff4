/*
 * Port shipyard view; its time format is shared by the other countdowns.
 */
using System;
using UnityEngine;

public class UIPortShipBuildView : MonoBehaviour
{
	/// <summary>
	/// "m:ss" under an hour, "h:mm:ss" from an hour on: 75 s gives "1:15", 3725 s gives "1:02:05".
	/// </summary>
	public static string TimeToText(TimeSpan time)
	{
		if(time.TotalHours >= 1)
		{
			return string.Format("{0}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
		}
		return string.Format("{0}:{1:00}", time.Minutes, time.Seconds);
	}
}
