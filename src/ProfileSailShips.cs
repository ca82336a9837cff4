using System;
using UnityEngine;

/// <summary>
/// The player's ships at sea in a battle scene, placed below this object. The current one is the
/// first player ship still there (sunk ships leave the hierarchy or are deactivated).
/// </summary>
public class ProfileSailShips : MonoBehaviour
{
	static ProfileSailShips _instance;

	public static ProfileSailShips instance { get { return _instance; } }

	public SailShip currentPlayerShip
	{
		get
		{
			foreach (var ship in GetComponentsInChildren<SailShip>())
			{
				if (ship.isPlayerShip)
				{
					return ship;
				}
			}
			return null;
		}
	}

	void Awake()
	{
		this.CheckInstance(ref _instance);
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}
}
