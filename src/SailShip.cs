using System;
using UnityEngine;

/// <summary>
/// A ship under sail in a battle. Its sails push it forward (sailForce, applied to its body as an
/// acceleration every physics step) unless it is stunned or sunk. A stun lasts for its duration
/// or until cleared. The player's ships are PlayerSailShip.
/// </summary>
public class SailShip : MonoBehaviour
{
	/// <summary>
	/// Acceleration from full sails, in units per second squared.
	/// </summary>
	[SerializeField]
	private float _sailPower = 2f;

	private Transform _transform;
	private Rigidbody _rigidbody;
	private bool _stunned;
	private float _stunEndTime;
	private bool _sunk;

	public bool isPlayerShip { get { return this is PlayerSailShip; } }

	public bool isStunned { get { return _stunned; } }

	public Vector3 sailForce
	{
		get
		{
			if (_stunned || _sunk)
			{
				return Vector3.zero;
			}
			return transform.forward * _sailPower;
		}
	}

	protected virtual void Awake()
	{
		_transform = transform;
		_rigidbody = ComponentUtils.GetParentComponent<Rigidbody>(this);
	}

	/// <summary>
	/// Stunning again extends the stun to the later end; clearing ends it at once.
	/// </summary>
	public void SetStunned(bool stunned, float duration)
	{
		if (stunned)
		{
			float endTime = Time.time + duration;
			_stunEndTime = _stunned ? Mathf.Max(_stunEndTime, endTime) : endTime;
			_stunned = true;
		}
		else
		{
			_stunned = false;
		}
	}

	protected virtual void Update()
	{
		if (_stunned && Time.time >= _stunEndTime)
		{
			_stunned = false;
		}
	}

	protected virtual void FixedUpdate()
	{
		if (_rigidbody != null)
		{
			_rigidbody.AddForceAtPosition(sailForce, _transform.position, ForceMode.Acceleration);
		}
	}

	/// <summary>
	/// A sunk ship goes down as a DiedShip.
	/// </summary>
	private void OnDie()
	{
		_sunk = true;
		if (GetComponent<DiedShip>() == null)
		{
			gameObject.AddComponent<DiedShip>();
		}
	}
}
