/*
 * Array helpers: a null-or-empty test for arrays and a lazily produced run of indexes.
 */
using System.Collections.Generic;

public static class ArrayUtils
{
	public static bool IsNullOrEmpty<T>(this T[] array)
	{
		return array == null || array.Length == 0;
	}

	/// <summary>
	/// 0, 1, ..., count - 1.
	/// </summary>
	public static IEnumerable<int> Range(int count)
	{
		// Zero or a negative count yields nothing.
		for (int i = 0; i < count; i++)
		{
			yield return i;
		}
	}
}
