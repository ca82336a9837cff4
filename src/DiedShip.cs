/*
 * Makes a sunk ship sink slowly. It moves the ship to another layer, takes it under the scene root
 * and tilts it with a random centre of mass. It throws up water spray until it is destroyed after
 * 20 seconds, and strong drag keeps it from sliding away.
 */
using System.Collections;

using UnityEngine;

using Random = UnityEngine.Random;

public class DiedShip : MonoBehaviour
{
	private Rigidbody _rigidbody;
	private Transform _transform;

	private void Start()
	{
		GameObjectUtils.ChangeLayer(base.gameObject, LayerMask.NameToLayer("Default"),
		                            LayerMask.NameToLayer("RefractionAndDefault"));

		this._transform = base.transform;
		Scene.AttachToScene(this._transform);

		this._rigidbody = base.rigidbody;
		// A small random offset of the centre of mass, at most 0.1, makes the hull roll in an
		// unpredictable direction.
		this._rigidbody.centerOfMass = Random.onUnitSphere * 0.1f;
		// Destroying the object after 20 seconds also ends the endless spray coroutine.
		Destroy(base.gameObject, 20f);

		base.StartCoroutine(this.boobles());
	}

	private IEnumerator boobles()
	{
		for (; ; )
		{
			SailWorld.instance.WaterSpray(this._transform.position + Random.insideUnitSphere * 5f);
			yield return new WaitForSeconds(Random.Range(0.2f, 0.6f));
		}
	}

	private void FixedUpdate()
	{
		// Acceleration opposite the velocity, five times its size, damps any drift quickly
		// whatever the mass.
		this._rigidbody.AddForceAtPosition(-this._rigidbody.velocity * 5f,
		                                   this._transform.position, ForceMode.Acceleration);
	}
}
