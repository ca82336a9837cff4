/*
 * Collects floating crates and health pickups that touch a trigger. OnTriggerEnter starts a
 * coroutine that pulls the item's body toward the parent transform and then applies it. Crates go
 * into the ship's cargo, and health repairs the ship or adds battle resources. Start must have
 * cached the parent before any trigger fires. An item is destroyed only when it is used up or
 * marked to be destroyed when cargo is full.
 */
using System.Collections;

using UnityEngine;

public class Harvester : MonoBehaviour
{
	[SerializeField]
	private AudioClip _collectSound;

	private Transform _transform;

	public bool collectGoods = true;
	public bool collectHealth;

	private void Start()
	{
		// The parent, not this trigger object, is the point bodies are pulled toward and where
		// sounds play.
		this._transform = this.transform.parent;
	}

	private void OnTriggerEnter(Collider coll)
	{
		// Crates are checked first, so an object with both a Crate and a Health parent is
		// harvested as a crate.
		if (this.collectGoods)
		{
			Crate crate = ComponentUtils.GetParentComponent<Crate>(coll);
			if (crate)
			{
				base.StartCoroutine(harvest(crate));
				return;
			}
		}
		if (this.collectHealth)
		{
			Health health = ComponentUtils.GetParentComponent<Health>(coll);
			if (health)
			{
				base.StartCoroutine(harvest(health));
				return;
			}
		}
	}

	private IEnumerator pull(Rigidbody body)
	{
		float force = 3f;
		// The collider is disabled while pulling so the item can't enter triggers again or collide
		// on the way in. It is re-enabled afterwards if the body still exists.
		body.collider.enabled = false;
		while (body)
		{
			// Pull strength starts at 3 and grows by 5 per second of fixed time, so after 2
			// seconds it is 13.
			force += Time.fixedDeltaTime * 5f;
			Vector3 dist = this._transform.position - body.position;
			body.AddForceAtPosition(dist.normalized * force, body.position, ForceMode.Acceleration);
			// Stops once within 3 units (squared distance 9) or when the body is destroyed during
			// the pull.
			if (dist.sqrMagnitude < 9f)
			{
				break;
			}
			yield return new WaitForFixedUpdate();
		}
		if (body != null && body.collider != null)
		{
			body.collider.enabled = true;
		}
	}

	private IEnumerator harvest(Health health)
	{
		yield return base.StartCoroutine(this.pull(health.rigidbody));
		// The pickup may have been destroyed during the pull, by another harvester for example.
		if(!health)
		{
			yield break;
		}
		Life life = ComponentUtils.GetParentComponent<Life>(this);
		bool isPlayer = ComponentUtils.GetParentComponent<PlayerSailShip>(base.transform) != null;
		Profile profile = Profile.instance;
		bool used = false;
		// Repairs only a living ship that has taken damage. Battle resources go only to the player
		// ship below its maximum and may overshoot that maximum by one pickup.
		if (life != null && life.isAlive && life.damage > 0f)
		{
			life.Repair(health.life);
			SailWorld.instance.ShowHealth(ComponentUtils.GetParentComponent<SailShip>(this).gameObject,
			                              Mathf.RoundToInt(health.life));
			used = true;
		}
		if (isPlayer && profile.battleRes < profile.maxBattleRes)
		{
			profile.battleRes += health.battleRes;
			used = true;
		}
		// An unused pickup stays afloat with its collider on again, so it can be collected later.
		if (used)
		{
			this.PlaySfx();
			Destroy(health.gameObject);
		}
	}

	private IEnumerator harvest(Crate crate)
	{
		// Profile cargo takes priority over ship cargo. With neither, the crate is left alone.
		ICargo cargo = ComponentUtils.GetParentComponent<ProfileCargo>(this);
		if (cargo == null)
		{
			cargo = ComponentUtils.GetParentComponent<ShipCargo>(this);
		}
		if (cargo == null)
		{
			yield break;
		}
		// With no free space the crate is still pulled in if destroyIfFull, so it is consumed even
		// though nothing fits.
		if (cargo.GetEmptySpace() == 0 && !crate.destroyIfFull)
		{
			yield break;
		}
		yield return base.StartCoroutine(this.pull(crate.rigidbody));
		if (cargo != null && crate != null)
		{
			GoodInfo good = AssetResourceUtils.GetAsset<GoodInfo>(crate);
			// Add returns how much was actually stored. The rest stays in the crate, which is kept
			// unless destroyIfFull discards it.
			int added = cargo.Add(good, crate.count);
			crate.count -= added;
			if (this.collectHealth)
			{
				SailWorld.instance.ShowGood(base.gameObject, good, added);
			}
			this.PlaySfx();
			if (crate.count == 0 || crate.destroyIfFull)
			{
				Destroy(crate.gameObject);
			}
		}
	}

	private void PlaySfx()
	{
		SailShip ship = ComponentUtils.GetParentComponent<SailShip>(this._transform);
		// Only the ship the player is currently sailing plays the collect sound.
		if (ship != null && ProfileSailShips.instance.currentPlayerShip == ship)
		{
			Sfx.PlayClipAtPoint(this._collectSound, this._transform.position);
		}
	}
}
