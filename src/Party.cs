using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Vellatix;

/// <summary>
/// Side of a Target in a sea battle. Targets of two different sides are enemies; None sides with
/// nobody and fights nobody.
/// </summary>
public enum Party
{
	None = 0,
	Player = 1,
	Enemy = 2,
}
