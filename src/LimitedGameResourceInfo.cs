using System;
using UnityEngine;

/// <summary>
/// A resource with a range. The maximum is the configured _max plus what the fleet adds
/// (Profile.UpdateGameResources sets increaseMaxCount from the ready ships). The amount itself is
/// not clamped: pickups may overshoot the maximum (see Harvester) and spending may go to zero.
/// </summary>
public class LimitedGameResourceInfo : GameResourceInfo
{
	[SerializeField]
	int _min;

	[SerializeField]
	int _max;

	/// <summary>
	/// Runtime only: recomputed from the fleet on every profile load.
	/// </summary>
	int _increaseMaxCount;

	public int min { get { return _min; } }

	public int max { get { return _max + _increaseMaxCount; } }

	public int increaseMaxCount
	{
		set
		{
			_increaseMaxCount = value;
			// Range views redraw on the count event, so a new maximum is announced the same way.
			SendChange();
		}
	}
}
