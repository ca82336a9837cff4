using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Vellatix;

/// <summary>
/// Gives count of a resource, e.g. the reward for sharing.
/// </summary>
public class ActionRewardInfo : ActionInfo
{
	public GameResourceInfo resource;
	public int count;

	protected override void OnInvoke()
	{
		resource.now += count;
	}
}
