using System;
using UnityEngine;

/// <summary>
/// A hit, sent upwards from what was hit as the OnDamage message: how hard, by whom, and where.
/// </summary>
public class Damage
{
	public float power;
	public Target sender;
	public Vector3 point;
}
