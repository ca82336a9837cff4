using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Vellatix;

/// <summary>
/// Runs a static method.
/// </summary>
public class StaticCodingCommand : CodingCommand
{
	readonly Action _action;

	public StaticCodingCommand(Action action)
	{
		_action = action;
	}

	public override void Execute()
	{
		_action();
	}
}
