using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Vellatix;

/// <summary>
/// A hit, sent upwards from what was hit as the OnDamage message: how hard, by whom, and where.
/// </summary>
public class Damage
{
	public float power;
	public Target sender;
	public Vector3 point;
}
