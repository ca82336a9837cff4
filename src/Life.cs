using System;
using UnityEngine;

/// <summary>
/// A ship's hit points as the damage taken out of _life. Hits arrive as the OnDamage message (sent
/// upwards from a Target). Reaching _life kills the ship: OnDie is broadcast to its parts. Hits on
/// and the death of the player's ship are also announced through Messenger.
/// </summary>
public class Life : MonoBehaviour
{
	public enum EventType
	{
		DamageDealToPlayer = 0,
		PlayerShipDie = 1,
	}

	[SerializeField]
	float _life = 100f;

	float _damage;

	public bool isAlive { get { return _damage < _life; } }

	public float damage { get { return _damage; } }

	public void ClearDamage()
	{
		_damage = 0f;
	}

	public void Repair(float amount)
	{
		_damage = Mathf.Max(0f, _damage - amount);
	}

	void OnDamage(Damage dmg)
	{
		// A sunk ship takes no more hits.
		if (!isAlive)
		{
			return;
		}

		_damage = Mathf.Min(_life, _damage + dmg.power);

		bool player = IsPlayerShip();
		if (player)
		{
			Messenger.Invoke(EventType.DamageDealToPlayer, Mathf.RoundToInt(dmg.power));
		}

		if (!isAlive)
		{
			BroadcastMessage("OnDie", null, SendMessageOptions.DontRequireReceiver);
			if (player)
			{
				Messenger.Invoke(EventType.PlayerShipDie);
			}
		}
	}

	bool IsPlayerShip()
	{
		// The SailShip is on this object, below it (fleet ship) or above it.
		var sailShip = GetComponentInChildren<SailShip>();
		if (sailShip == null)
		{
			sailShip = ComponentUtils.GetParentComponent<SailShip>(this);
		}
		return sailShip != null && sailShip.isPlayerShip;
	}
}
