/*
 * Profile progress events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Vellatix;

public class GAProfile : GAEvent
{
	public GAProfile.ActionType action;

	public override string actionName { get { return action.ToString(); } }

	public enum ActionType
	{
		LevelUp = 0,
		QuestComplete = 1,
		ResourceEnded = 2,
	}
}
