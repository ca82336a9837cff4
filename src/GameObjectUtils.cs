using UnityEngine;

public static class GameObjectUtils
{
	/// <summary>
	/// Moves the object and its children that are on fromLayer to toLayer.
	/// </summary>
	public static void ChangeLayer(GameObject gameObject, int fromLayer, int toLayer)
	{
		if (gameObject.layer == fromLayer)
		{
			gameObject.layer = toLayer;
		}
		foreach (Transform child in gameObject.transform)
		{
			ChangeLayer(child.gameObject, fromLayer, toLayer);
		}
	}

	/// <summary>
	/// Sets the active state only when it differs, so OnEnable/OnDisable run on real changes alone.
	/// </summary>
	public static void ChangeActive(this GameObject gameObject, bool active)
	{
		if (gameObject.activeSelf != active)
		{
			gameObject.SetActive(active);
		}
	}

	/// <summary>
	/// Sends the message to the receiver, or to self when no receiver is set.
	/// </summary>
	public static void SendToReceiverOrSelf(GameObject self, GameObject receiver, string methodName, object arg = null)
	{
		GameObject target = receiver != null ? receiver : self;
		target.SendMessage(methodName, arg, SendMessageOptions.DontRequireReceiver);
	}
}
