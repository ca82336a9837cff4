using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A ship's own hold of _capacity goods. On the fleet's ships the capacity is what the ship adds to
/// the profile's hold (ProfileCargo).
/// </summary>
public class ShipCargo : MonoBehaviour, ICargo
{
	[SerializeField]
	int _capacity;

	readonly Dictionary<GoodInfo, int> _goods = new Dictionary<GoodInfo, int>();

	public int capacity { get { return _capacity; } }

	public int GetEmptySpace()
	{
		var used = 0;
		foreach (var count in _goods.Values)
		{
			used += count;
		}
		return Mathf.Max(0, _capacity - used);
	}

	public int Add(GoodInfo good, int count)
	{
		var added = Mathf.Min(count, GetEmptySpace());
		if (added <= 0)
		{
			return 0;
		}

		int now;
		_goods.TryGetValue(good, out now);
		_goods[good] = now + added;
		return added;
	}
}
