using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The fleet's common hold, on the Profile object. Its capacity is the sum of the ShipCargo
/// capacities of the fleet's ready ships. The goods are saved in the profile node under "cargo"
/// (one child per good, named after it, holding the count) through the Encode/Decode messages that
/// Profile sends. Every change sends Profile.EventType.CargoChanged.
/// </summary>
public class ProfileCargo : MonoBehaviour, ICargo
{
	readonly Dictionary<GoodInfo, int> _goods = new Dictionary<GoodInfo, int>();

	public IEnumerable<KeyValuePair<GoodInfo, int>> goods { get { return _goods; } }

	public int capacity
	{
		get
		{
			var result = 0;
			foreach (var ship in Profile.instance.ships)
			{
				if (!ship.createTime.ready)
				{
					continue;
				}
				var shipCargo = ship.GetComponent<ShipCargo>();
				if (shipCargo != null)
				{
					result += shipCargo.capacity;
				}
			}
			return result;
		}
	}

	public int GetEmptySpace()
	{
		var used = 0;
		foreach (var count in _goods.Values)
		{
			used += count;
		}
		return Mathf.Max(0, capacity - used);
	}

	public int Add(GoodInfo good, int count)
	{
		var added = Mathf.Min(count, GetEmptySpace());
		if (added <= 0)
		{
			return 0;
		}

		_goods[good] = GetCount(good) + added;
		Messenger.Invoke(Profile.EventType.CargoChanged);
		return added;
	}

	/// <summary>
	/// Takes away up to count of the good. A negative count (a quest prize that takes goods) takes
	/// away as many.
	/// </summary>
	public void Remove(GoodInfo good, int count)
	{
		var left = GetCount(good) - Mathf.Abs(count);
		if (left > 0)
		{
			_goods[good] = left;
		}
		else
		{
			_goods.Remove(good);
		}
		Messenger.Invoke(Profile.EventType.CargoChanged);
	}

	public void RemoveAll()
	{
		_goods.Clear();
		Messenger.Invoke(Profile.EventType.CargoChanged);
	}

	public int GetCount(GoodInfo good)
	{
		int count;
		return _goods.TryGetValue(good, out count) ? count : 0;
	}

	void Encode(Node node)
	{
		var cargoNode = node["cargo"];
		foreach (var kvp in _goods)
		{
			cargoNode[kvp.Key.name].int32 = kvp.Value;
		}
	}

	/// <summary>
	/// Loaded as saved, whatever the capacity; goods without an asset any more are dropped.
	/// </summary>
	void Decode(Node node)
	{
		_goods.Clear();
		foreach (var child in node["cargo"].children)
		{
			var good = Assets.GetItem<GoodInfo>(child.name);
			if (good != null && child.int32 > 0)
			{
				_goods[good] = child.int32;
			}
		}
		Messenger.Invoke(Profile.EventType.CargoChanged);
	}
}
