/*
 * Two stateless helpers: an even-number test and a look-direction rotation.
 */
using UnityEngine;

public static class MathUtils
{
	public static bool Even(int value)
	{
		return value % 2 == 0;
	}

	public static Quaternion DirectionToRotation(Vector3 direction)
	{
		return Quaternion.LookRotation(direction);
	}
}
