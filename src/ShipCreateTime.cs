using System;
using UnityEngine;

/// <summary>
/// When a fleet ship is finished. A ship counts (for resource limits, best or active ship) only
/// once it is ready.
/// </summary>
public class ShipCreateTime
{
	DateTime _readyTime;

	public ShipCreateTime(DateTime readyTime)
	{
		_readyTime = readyTime;
	}

	public DateTime readyTime { get { return _readyTime; } }

	public bool ready { get { return TimeManager.now >= _readyTime; } }
}
