/*
 * Launches one fresh projectile from this point toward _targetPoint with horizontal scatter and
 * random spin, and gives it to the caller.
 */
using UnityEngine;

public class DropPoint : MonoBehaviour
{
	[SerializeField]
	public Transform _targetPoint;

	/// <summary>
	/// Horizontal scatter can reach 8 units per second on each axis but only 1 vertically. Clone
	/// makes a new projectile every call, and the sender is the nearest Target above this point.
	/// </summary>
	public Projectile Drop(Projectile ballSource, float power, float startSpeed)
	{
		float spread = 8f;
		Vector3 spreadScale = new Vector3(spread, 1f, spread);
		Target sender = ComponentUtils.GetParentComponent<Target>(this);
		Vector3 aimVelocity = PhysicsUtils.Velocity2(base.transform.position, this._targetPoint.position, startSpeed);
		Projectile projectile = ballSource.Clone<Projectile>();
		Vector3 scatter = Vector3.Scale(Random.insideUnitSphere, spreadScale);
		Vector3 v = aimVelocity + scatter;
		// The spawn offset follows the direction of the launch velocity v that Reset assigns.
		Vector3 pos = base.transform.position + v.normalized * Random.Range(1f, 2f);
		projectile.rigidbody.angularVelocity = Random.onUnitSphere * 10f;
		projectile.sender = sender;
		projectile.power = power;
		projectile.Reset(pos, Time.time, v);
		return projectile;
	}

	private void OnDrawGizmos()
	{
		// Saves and restores the gizmo colour so other gizmo drawing is unaffected.
		Color color = Gizmos.color;
		Gizmos.color = Color.red;
		Gizmos.DrawSphere(base.transform.position, 0.5f);
		Gizmos.DrawRay(base.transform.position, base.transform.forward * 2f);
		if (this._targetPoint)
		{
			Gizmos.DrawSphere(this._targetPoint.position, 0.2f);
		}
		Gizmos.color = color;
	}
}
