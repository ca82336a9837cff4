using System;
using UnityEngine;

/// <summary>
/// A ship type: its class level, price, what it adds to the travel and battle resources, how long it
/// takes to build, and its fleet prefab (the asset's "prefab" resource).
/// </summary>
public class ShipInfo : Asset
{
	[SerializeField]
	int _level;

	[SerializeField]
	float _price;

	/// <summary>
	/// Travel capacity (the best ship's counts) and its use per map step.
	/// </summary>
	[SerializeField]
	int _travelRes;

	[SerializeField]
	int _travelResPerStep = 1;

	/// <summary>
	/// Battle capacity (the fleet's ships add up).
	/// </summary>
	[SerializeField]
	int _battleRes;

	/// <summary>
	/// Seconds from creation until the ship is ready; 0 makes it ready at once.
	/// </summary>
	[SerializeField]
	float _createSeconds;

	public int level { get { return _level; } }

	public int travelRes { get { return _travelRes; } }

	public int travelResPerStep { get { return _travelResPerStep; } }

	public int battleRes { get { return _battleRes; } }

	public float price { get { return _price; } }

	public float createSeconds { get { return _createSeconds; } }

	/// <summary>
	/// The prefab itself; callers clone it.
	/// </summary>
	public GameObject GetShip()
	{
		return Load<GameObject>("prefab");
	}
}
