using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Something that can be fought at sea (a ship). Every enabled, living target is listed, so that
/// a target can look up its enemies: living targets of another side, by horizontal distance. A
/// target announces itself with CreateTarget when it starts, and leaves the list when it dies
/// (the OnDie message) or is disabled.
/// </summary>
public class Target : MonoBehaviour
{
	public enum EventType
	{
		CreateTarget = 0,
	}

	private static readonly List<Target> _targets = new List<Target>();

	/// <summary>
	/// Side of a target that is not the player's ship; the player's ship takes the sail
	/// controller's player party.
	/// </summary>
	[SerializeField]
	private Party _party = Party.Enemy;

	private bool _alive = true;
	private SailShip _ship;

	/// <summary>
	/// Every enabled, living target.
	/// </summary>
	public static IEnumerable<Target> targets { get { return _targets; } }

	public Party party
	{
		get
		{
			if (_ship == null)
			{
				_ship = GetComponent<SailShip>();
			}
			if (_ship != null && _ship.isPlayerShip)
			{
				return SailController.instance != null ? SailController.instance.playerParty : Party.Player;
			}
			return _party;
		}
	}

	private void OnEnable()
	{
		if (_alive && !_targets.Contains(this))
		{
			_targets.Add(this);
		}
	}

	private void OnDisable()
	{
		_targets.Remove(this);
	}

	private void Start()
	{
		Messenger.Invoke(EventType.CreateTarget, this);
	}

	private void OnDie()
	{
		_alive = false;
		_targets.Remove(this);
	}

	public bool IsEnemy(Target other)
	{
		if (other == this)
		{
			return false;
		}
		Party my = party;
		Party their = other.party;
		return my != Party.None && their != Party.None && my != their;
	}

	private float SqrDistance(Target other)
	{
		Vector3 offset = other.transform.position - transform.position;
		offset.y = 0f;
		return offset.sqrMagnitude;
	}

	public IEnumerable<Target> GetEnemiesUnsorted(float radius)
	{
		float sqrRadius = radius * radius;
		List<Target> result = new List<Target>();
		foreach (Target target in _targets)
		{
			if (IsEnemy(target) && SqrDistance(target) <= sqrRadius)
			{
				result.Add(target);
			}
		}
		return result;
	}

	/// <summary>
	/// The closest enemy within range, or null.
	/// </summary>
	public Target GetNearestEnemy(float range)
	{
		Target nearest = null;
		float nearestSqrDistance = range * range;
		foreach (Target target in _targets)
		{
			if (!IsEnemy(target))
			{
				continue;
			}
			float sqrDistance = SqrDistance(target);
			if (sqrDistance <= nearestSqrDistance)
			{
				nearestSqrDistance = sqrDistance;
				nearest = target;
			}
		}
		return nearest;
	}
}
