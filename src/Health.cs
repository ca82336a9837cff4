using System;
using UnityEngine;

/// <summary>
/// A floating repair pickup that a Harvester picks up: it repairs life points of a damaged ship and
/// gives battle resource to the player.
/// </summary>
public class Health : MonoBehaviour
{
	[SerializeField]
	private float _life = 20f;
	[SerializeField]
	private int _battleRes = 1;

	public float life { get { return _life; } }
	public int battleRes { get { return _battleRes; } }
}
