using System;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// A shot in flight (cannon balls). Reset launches it from a point with a velocity; its body then
/// flies it. The first solid collider it enters (its own collider is a trigger) takes the hit: an
/// OnDamage message with a Damage is sent upwards from that collider, its sender's own ship
/// excepted. A hit is critical with chance critRateK and then deals _critMultiplier times the
/// power. A shot that falls into the sea throws up a spray; either way, and after _lifeTime
/// seconds from its launch time at the latest, it deactivates itself, which frees it for
/// GameObjectPool.
/// </summary>
public class Projectile : MonoBehaviour
{
	[SerializeField]
	private float _critMultiplier = 2f;
	[SerializeField]
	private float _lifeTime = 10f;

	private Target _sender;
	private float _power;
	private float _critRateK;
	private double _launchTime;
	private bool _flying;

	public Vector3 velocity { get { return rigidbody.velocity; } }
	public Target sender { set { _sender = value; } }
	public float power { set { _power = value; } }
	public float critRateK { set { _critRateK = value; } }

	/// <summary>
	/// time is when the shot left position (Time.time for a shot fired now).
	/// </summary>
	public void Reset(Vector3 position, double time, Vector3 velocity)
	{
		gameObject.SetActive(true);
		transform.position = position;
		Rigidbody body = rigidbody;
		body.position = position;
		body.velocity = velocity;
		_launchTime = time;
		_flying = true;
	}

	private void Update()
	{
		if (!_flying)
		{
			return;
		}
		Vector3 position = transform.position;
		if (position.y < 0f && rigidbody.velocity.y < 0f)
		{
			if (SailWorld.instance != null)
			{
				SailWorld.instance.WaterSpray(position);
			}
			Stop();
		}
		else if (Time.time - _launchTime > _lifeTime)
		{
			Stop();
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		if (!_flying || other.isTrigger)
		{
			return;
		}
		Target target = ComponentUtils.GetParentComponent<Target>(other);
		if (target != null && target == _sender)
		{
			return;
		}
		Damage damage = new Damage();
		damage.power = Random.value < _critRateK ? _power * _critMultiplier : _power;
		damage.sender = _sender;
		damage.point = transform.position;
		other.SendMessageUpwards("OnDamage", damage, SendMessageOptions.DontRequireReceiver);
		Stop();
	}

	private void Stop()
	{
		_flying = false;
		rigidbody.velocity = Vector3.zero;
		gameObject.SetActive(false);
	}
}
