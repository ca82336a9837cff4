using UnityEngine;

public static class ObjectUtils
{
	/// <summary>
	/// A copy of the object (for a component: the copy of its whole object), keeping its name.
	/// </summary>
	public static T Clone<T>(this T original) where T : Object
	{
		T clone = (T)Object.Instantiate(original);
		clone.name = original.name;
		return clone;
	}
}
