using System;
using UnityEngine;

/// <summary>
/// Battle-time behaviour of an ability, used from the ship the player is sailing. UseAbility fires
/// it when the subclass' CheckAbility allows, and announces the use.
/// </summary>
public abstract class Ability : MonoBehaviour
{
	public enum EventType
	{
		UseAbility = 0,
	}

	protected SailShip currentShip
	{
		get { return ProfileSailShips.instance != null ? ProfileSailShips.instance.currentPlayerShip : null; }
	}

	protected abstract bool CheckAbility();

	public abstract void ProcessFire();

	/// <summary>
	/// Returns false when the ability cannot be used now (no ship, no enemy...).
	/// </summary>
	public bool UseAbility()
	{
		if (!CheckAbility())
		{
			return false;
		}

		ProcessFire();
		Messenger.Invoke(EventType.UseAbility, this);
		return true;
	}
}
