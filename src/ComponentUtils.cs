using UnityEngine;

public static class ComponentUtils
{
	/// <summary>
	/// The first T on the component's own object or on one of its parents, or null.
	/// </summary>
	public static T GetParentComponent<T>(this Component component) where T : Component
	{
		for (Transform t = component.transform; t != null; t = t.parent)
		{
			T found = t.GetComponent<T>();
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}
}
