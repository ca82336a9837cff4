using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Vellatix;

/// <summary>
/// A command handed to a message or question frame; the frame calls Execute when the player
/// accepts (or declines, for the decline command).
/// </summary>
public abstract class CodingCommand
{
	public abstract void Execute();
}
