using UnityEngine;

public static class Scene
{
	/// <summary>
	/// Detaches the object from its parent so it belongs to the loaded scene and goes with it.
	/// </summary>
	public static void AttachToScene(Transform transform)
	{
		transform.parent = null;
	}
}
