using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Vellatix;

/// <summary>
/// The crew of a fleet ship: it dies with the ship, so it is alive while the ship's Life is.
/// </summary>
public class ShipCrew
{
	Life _life;

	public ShipCrew(Life life)
	{
		_life = life;
	}

	public bool IsAlive()
	{
		return _life == null || _life.isAlive;
	}
}
