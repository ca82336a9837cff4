/*
 * In-app purchase events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Vellatix;

public class GAIAP : GAEvent
{
	public GAIAP.ActionType action;

	public override string actionName { get { return action.ToString(); } }

	public enum ActionType
	{
		Cheater = 0,
	}
}
