using UnityEngine;

public static class VectorUtils
{
	public static Vector3 ChangeY(this Vector3 v, float y)
	{
		return new Vector3(v.x, y, v.z);
	}

	public static Vector3 ChangeZ(this Vector3 v, float z)
	{
		return new Vector3(v.x, v.y, z);
	}

	/// <summary>
	/// (1 / x, 1 / y): the factor that undoes a scale.
	/// </summary>
	public static Vector2 InversValues(this Vector2 v)
	{
		return new Vector2(1f / v.x, 1f / v.y);
	}
}
