/*
 * Gives a ship's cannon battery its aiming, firing and recharge logic. Awake takes the child
 * transforms as barrels. Start turns skill factors into range, launch speed, power, recharge time
 * and crit rate, and must finish before any aiming or firing call uses them. Callers ask
 * GetFirePoint or GetAimingPoint for a lead point on a moving target, then call FireAt. FireAt
 * starts the recharge through EmulateFire and runs a coroutine that fires two scattered volleys,
 * then plays the sound and applies recoil. _fireTime is the one piece of state that gates
 * readiness for all of these.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rand = UnityEngine.Random;
using Object = UnityEngine.Object;

public class Battery : MonoBehaviour
{
	public enum EventType {
		Fire
	}

	[SerializeField]
	private Transform[] _barrels;

	[SerializeField]
	private float _horizontalAngle = 30f;

	private float _rechargeDuration;

	[SerializeField]
	private float _startSpeed = 10f;

	[SerializeField]
	private CannonBall ballSource;

	[SerializeField]
	private AudioClip _fireClip;

	private Transform _transform;

	private Rigidbody _rigidbody;

	private float _fireTime;
	private float _rangeK;
	private float _powerK;
	private float _critRateK = 1f;
	/// <summary>
	/// Only used for the editor gizmo: the battery position, or the last lead point found within 90
	/// degrees by GetFirePoint.
	/// </summary>
	private Vector3 _yellowPoint;
	private Target _me;
	private SailShip _ship;

	public SailShip ship {
		// Looks up the parent SailShip on first use and caches it.
		get
		{
			if (this._ship == null)
			{
				this._ship = ComponentUtils.GetParentComponent<SailShip>(this);
			}
			return this._ship;
		}
	}

	/// <summary>
	/// Goes from 0 at the moment of firing to 1 once _rechargeDuration has passed; InverseLerp
	/// clamps it to that range.
	/// </summary>
	public float rechargeProgress {
		get {
			return Mathf.InverseLerp(this._fireTime, this._fireTime + this._rechargeDuration, Time.time);
		}
	}

	public bool readyToFire
	{
		get
		{
			return this._fireTime + this._rechargeDuration < Time.time;
		}
	}

	public int cannonCount
	{
		get
		{
			// Counts only non-null barrels, while cannons returns the raw array, nulls included.
			return (this._barrels != null) ? this._barrels.SelectNotNull().Count() : 0;
		}
	}

	public IEnumerable<Transform> cannons
	{
		get
		{
			return this._barrels;
		}
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawLine(base.transform.position, this._yellowPoint);
		Gizmos.DrawSphere(this._yellowPoint, 1f);
	}

	public Vector3 velocity {
		get {
			// Gives the velocity of the parent body at the battery's own position, so rotation of
			// the hull counts, or zero when there is no Rigidbody.
			return (this._rigidbody != null) ? this._rigidbody.GetPointVelocity(this._transform.position) : Vector3.zero;
		}
	}

	public Vector3 forward {
		get {
			return this._transform.forward;
		}
	}

	public float range {
		get {
			// Computed from a 45 degree launch at _startSpeed.
			return PhysicsUtils.GetDistance(45f, this._startSpeed);
		}
	}

	private void Awake()
	{
		this._transform = base.transform;
		// Replaces any barrels set in the inspector with the direct children of this transform.
		this._barrels = TransformUtils.GetChildren(this._transform).ToArray();
		this._rigidbody = ComponentUtils.GetParentComponent<Rigidbody>(this);
	}

	private void Start()
	{
		// Order matters: range reads _startSpeed before the next line overwrites it with the speed
		// for the skill-adjusted range _rangeK.
		this._rangeK = ASkill.CannonRange.GetK(this, this.range);
		this._startSpeed = PhysicsUtils.GetSpeed(this._rangeK, 45f);
		// _powerK and _rechargeDuration have no set value before this point, so the skill factor
		// is applied to their field defaults.
		this._powerK = ASkill.Damage.GetK(this, this._powerK);
		this._rechargeDuration = ASkill.CannonRecharge.GetK(this, this._rechargeDuration);
		this._me = ComponentUtils.GetParentComponent<Target>(this);
		this._critRateK = ASkill.CritRate.GetK(this._me, 0f);
	}

	private void OnLevelChange()
	{
		this._rechargeDuration = ASkill.CannonRecharge.GetK(this, this._rechargeDuration);
	}

	private void OnDie()
	{
		Object.Destroy(this);
	}

	public Vector3 GetCollision(Vector3 targetPos, Vector3 targetVel)
	{
		return PhysicsUtils.GetCollision(targetPos, targetVel, this._transform.position, this._startSpeed);
	}

	/// <summary>
	/// Unlike GetFirePoint, this ignores recharge and range and accepts any lead point less than 95
	/// degrees off the battery's forward axis in the horizontal plane.
	/// </summary>
	public bool GetAimingPoint(Vector3 targetPos, Vector3 targetVel, out Vector3 point)
	{
		if (!PhysicsUtils.GetCollision(targetPos, targetVel, this._transform.position, this._startSpeed, out point))
		{
			return false;
		}
		Vector3 localPoint = this._transform.InverseTransformPoint(point);
		localPoint.y = 0f;
		float angle = Vector3.Angle(Vector3.forward, localPoint);
		return angle < 95f;
	}

	public bool GetFirePoint(Vector3 targetPos, Vector3 targetVel, out Vector3 point)
	{
		return this.GetFirePoint(targetPos, targetVel, this._rangeK, out point);
	}

	/// <summary>
	/// Returns false while recharging. Otherwise it accepts the lead point if its horizontal
	/// distance is under range and it lies within _horizontalAngle of forward, or within 80 degrees
	/// when closer than about 3.16 units (squared distance under 10).
	/// </summary>
	public bool GetFirePoint(Vector3 targetPos, Vector3 targetVel, float range, out Vector3 point)
	{
		float sqrRange = range * range;
		if (this._fireTime + this._rechargeDuration < Time.time)
		{
			if (!PhysicsUtils.GetCollision(targetPos, targetVel, this._transform.position, this._startSpeed, out point))
			{
				return false;
			}

			this._yellowPoint = this._transform.position;
			Vector3 offset = point - this._transform.position;
			offset.y = 0f;
			if (offset.sqrMagnitude < sqrRange)
			{
				Vector3 localPoint = this._transform.InverseTransformPoint(point);
				localPoint.y = 0f;
				float angle = Vector3.Angle(Vector3.forward, localPoint);
				if (angle < 90f)
				{
					this._yellowPoint = point;
				}
				if (angle < 80f && offset.sqrMagnitude < 10f)
				{
					return true;
				}
				if (angle < this._horizontalAngle)
				{
					return true;
				}
			}
			// Fallback for targets close ahead: local z between 3 and 15 and greater than |x|
			// means inside a 45 degree cone. x is halved to pull the aim toward the bore, so a
			// target at local (4, 0, 10) is aimed at (2, 0, 10).
			Vector3 localTarget = this._transform.InverseTransformPoint(targetPos);
			if (localTarget.z > 3f && localTarget.z < 15f && localTarget.z > Mathf.Abs(localTarget.x))
			{
				localTarget.x *= 0.5f;
				point = this._transform.TransformPoint(localTarget);
				point.y = 0f;
				return true;
			}
		}
		point = Vector3.zero;
		return false;
	}

	/// <summary>
	/// Aims at full range straight ahead, shifted by the ship's horizontal sail force, which is
	/// added directly as a position offset.
	/// </summary>
	public Vector3 GetNonTargetFirePoint()
	{
		Vector3 ahead = this.forward * this.range;
		Vector3 drift = this.ship.sailForce;
		drift.y = 0f;
		return this._transform.position + drift + ahead;
	}

	public void FireAt(Vector3 targetPos)
	{
		if (this.EmulateFire())
		{
			base.StartCoroutine(this.coFireAt(targetPos));
		}
	}

	/// <summary>
	/// Consumes the shot, restarts the recharge timer and raises the Fire event for the player ship
	/// without spawning balls; FireAt relies on it as its readiness gate.
	/// </summary>
	public bool EmulateFire()
	{
		if (!this.readyToFire)
		{
			return false;
		}
		this._fireTime = Time.time;
		if (this.ship != null && this.ship.isPlayerShip)
		{
			Messenger.Invoke(EventType.Fire);
		}
		return true;
	}

	private IEnumerator coFireAt(Vector3 targetPos)
	{
		float maxRadius = 8f;
		float distance = Vector3.Distance(this._transform.position, targetPos);
		// Scatter grows linearly with distance: at _rangeK the radius is 8, at half of it 4. It is
		// horizontal only because the y scale is 0.
		float randomK = maxRadius * (distance / this._rangeK);
		Vector3 randomScale = new Vector3(randomK, 0f, randomK);
		// Every ball shares this aimed velocity, raised by 5 percent, before its own random
		// scatter is added.
		Vector3 ballV = PhysicsUtils.Velocity2(this._transform.position, targetPos, this._startSpeed) * 1.05f;
		// Two passes over every barrel, with 0.01 s between balls, so a battery of 4 barrels fires
		// 8 balls over about 0.08 s.
		for (int i = 0; i < 2; i++)
		{
			foreach (Transform barrel in this._barrels)
			{
				SailWorld.instance.CannonFire(barrel, this.velocity);
				// Takes a free pooled ball and clones the source only when the pool yields none.
				CannonBall ball = GameObjectPool.GetOrAddFree(this.ballSource.gameObject).GetComponent<CannonBall>();
				if (ball == null)
				{
					Debug.Log("No cache for ball: " + this.ballSource, this.ballSource);
					ball = this.ballSource.Clone<CannonBall>();
				}
				ball.critRateK = this._critRateK;
				ball.sender = this._me;
				ball.power = this._powerK * Rand.Range(0.75f, 1.25f);
				ball.Reset(barrel.position + ballV.normalized * Rand.Range(1f, 1.5f), Time.time, ballV + Vector3.Scale(Rand.insideUnitSphere, randomScale));
				yield return new WaitForSeconds(0.01f);
			}
		}
		SfxQueue.PlayClipAtPoint(this._fireClip, this._transform.position);
		if (this._rigidbody)
		{
			// Scaling by mass makes the impulse a backward speed change of 3 units per second
			// whatever the ship weighs.
			float force = this._rigidbody.mass * 3f;
			this._rigidbody.AddForceAtPosition(-this._transform.forward * force, this._transform.position, ForceMode.Impulse);
		}
	}

	private void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.yellow;
		foreach (Transform barrel in this._barrels)
		{
			Gizmos.DrawSphere(barrel.position, 0.1f);
			Gizmos.DrawRay(barrel.position, barrel.forward * 2f);
		}
	}
}
