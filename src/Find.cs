using UnityEngine;

public static class Find
{
	/// <summary>
	/// The first live object of type T, or null.
	/// </summary>
	public static T First<T>() where T : Object
	{
		return (T)Object.FindObjectOfType(typeof(T));
	}
}
