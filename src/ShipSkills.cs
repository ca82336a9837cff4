using System;
using UnityEngine;

/// <summary>
/// A ship's upgrade level. A change is broadcast as OnLevelChange so the ship's parts (Battery)
/// recompute their skill factors.
/// </summary>
public class ShipSkills : MonoBehaviour
{
	[SerializeField]
	int _shipLevel;

	[SerializeField]
	int _maxShipLevel;

	public int shipLevel
	{
		get { return _shipLevel; }
		set
		{
			_shipLevel = value;
			BroadcastMessage("OnLevelChange", null, SendMessageOptions.DontRequireReceiver);
		}
	}

	public int maxShipLevel { get { return _maxShipLevel; } }

	// Saved state of a fleet ship, read and written with the ship's node.
	void Encode(Node node)
	{
		node["shipLevel"].int32 = _shipLevel;
	}

	void Decode(Node node)
	{
		_shipLevel = node.GetInChildOrDefault("shipLevel", n => n.int32, _shipLevel);
	}
}
