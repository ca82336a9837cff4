using UnityEngine;

public static class GetActiveUtils
{
	/// <summary>
	/// Lets every ObjectActive under the component, hidden ones too, ask its source again.
	/// </summary>
	public static void RefreshActive(Component component)
	{
		foreach (ObjectActive objectActive in component.GetComponentsInChildren<ObjectActive>(true))
		{
			objectActive.Refresh();
		}
	}
}
