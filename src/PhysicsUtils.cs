using UnityEngine;

/// <summary>
/// Ballistics of a cannon ball under the engine's default gravity, without drag. Angles are in
/// degrees above the horizon; distances are horizontal.
/// </summary>
public static class PhysicsUtils
{
	const float Gravity = 9.81f;

	/// <summary>
	/// How far a ball launched at angle with speed lands.
	/// </summary>
	public static float GetDistance(float angle, float speed)
	{
		return speed * speed * Mathf.Sin(2f * angle * Mathf.Deg2Rad) / Gravity;
	}

	/// <summary>
	/// The launch speed that carries a ball launched at angle to distance.
	/// </summary>
	public static float GetSpeed(float distance, float angle)
	{
		return Mathf.Sqrt(distance * Gravity / Mathf.Sin(2f * angle * Mathf.Deg2Rad));
	}

	/// <summary>
	/// Where a ball fired from fromPos with speed meets a target moving with targetVel; the last
	/// estimate when the target is out of reach.
	/// </summary>
	public static Vector3 GetCollision(Vector3 targetPos, Vector3 targetVel, Vector3 fromPos, float speed)
	{
		Vector3 point;
		GetCollision(targetPos, targetVel, fromPos, speed, out point);
		return point;
	}

	/// <summary>
	/// As above; false when the meeting point lies beyond the ball's reach.
	/// </summary>
	public static bool GetCollision(Vector3 targetPos, Vector3 targetVel, Vector3 fromPos, float speed, out Vector3 point)
	{
		point = targetPos;
		for (int i = 0; i < 8; i++)
		{
			float time;
			if (!GetFlightTime(fromPos, point, speed, out time))
			{
				return false;
			}
			point = targetPos + targetVel * time;
		}
		float lastTime;
		return GetFlightTime(fromPos, point, speed, out lastTime);
	}

	/// <summary>
	/// The launch velocity of the low arc from from to to with speed; at the highest reach when
	/// to is farther.
	/// </summary>
	public static Vector3 Velocity2(Vector3 from, Vector3 to, float speed)
	{
		Vector3 flat = to - from;
		flat.y = 0f;
		float angle = LowAngle(flat.magnitude, speed);
		return flat.normalized * (speed * Mathf.Cos(angle)) + Vector3.up * (speed * Mathf.Sin(angle));
	}

	static float LowAngle(float distance, float speed)
	{
		return 0.5f * (float)System.Math.Asin(Mathf.Clamp(distance * Gravity / (speed * speed), -1f, 1f));
	}

	static bool GetFlightTime(Vector3 from, Vector3 to, float speed, out float time)
	{
		Vector3 flat = to - from;
		flat.y = 0f;
		float distance = flat.magnitude;
		time = distance / (speed * Mathf.Cos(LowAngle(distance, speed)));
		return distance * Gravity <= speed * speed;
	}
}
