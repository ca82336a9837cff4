/*
 * Button click events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Vellatix;

public class GAClick : GAEvent
{
	public GAClick.ActionType action;

	public override string actionName { get { return action.ToString(); } }

	public enum ActionType
	{
		Settings = 0,
		MoreResources = 1,
	}
}
