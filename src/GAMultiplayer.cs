/*
 * Multiplayer events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Vellatix;

public class GAMultiplayer : GAEvent
{
	public GAMultiplayer.ActionType action;

	public override string actionName { get { return action.ToString(); } }

	public enum ActionType
	{
		DuelVSFriend = 0,
	}
}
