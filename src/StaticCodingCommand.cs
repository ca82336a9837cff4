using System;
using UnityEngine;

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
