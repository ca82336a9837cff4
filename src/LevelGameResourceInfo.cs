using System;
using UnityEngine;

/// <summary>
/// Player level driven by experience. The experience amount is kept in its own resource
/// (_expResource); this resource's amount mirrors the level. _levelExperience[i] is the experience
/// at which level i + 2 starts (level 1 starts at 0), e.g. {100, 250} gives level 1 for 0..99,
/// level 2 for 100..249 and level 3 from 250 on.
/// </summary>
public class LevelGameResourceInfo : GameResourceInfo
{
	[SerializeField]
	GameResourceInfo _expResource;

	[SerializeField]
	int[] _levelExperience = new int[0];

	public int level { get { return LevelFor(experiense); } }

	public int experiense
	{
		get { return _expResource.now; }
		set
		{
			_expResource.now = value;
			now = level;
		}
	}

	/// <summary>
	/// Experience at which the current level started.
	/// </summary>
	public int minExperiense
	{
		get
		{
			var l = level;
			return l >= 2 ? _levelExperience[l - 2] : 0;
		}
	}

	/// <summary>
	/// Experience at which the next level starts; at the last level it equals minExperiense.
	/// </summary>
	public int maxExperiense
	{
		get
		{
			var l = level;
			return l - 1 < _levelExperience.Length ? _levelExperience[l - 1] : minExperiense;
		}
	}

	public GameResourceInfo expResource { get { return _expResource; } }

	int LevelFor(int exp)
	{
		var l = 1;
		while (l - 1 < _levelExperience.Length && exp >= _levelExperience[l - 1])
		{
			++l;
		}
		return l;
	}
}
