/*
 * General gameplay events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Vellatix;

public class GAGamePlayGeneral : GAEvent
{
	public GAGamePlayGeneral.ActionType action;

	public override string actionName { get { return action.ToString(); } }

	public enum ActionType
	{
		Social = 0,
	}
}
