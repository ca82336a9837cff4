using System.Reflection;
using UnityEngine;

namespace ClrUnity
{
	public static class MessageUtils
	{
		/// <summary>
		/// Sends the message to an active object; on an inactive one, which messages don't reach,
		/// the components' methods of that name are invoked directly.
		/// </summary>
		public static void InvokeOrMessage(GameObject target, string methodName, object arg, SendMessageOptions options)
		{
			if (target.activeInHierarchy)
			{
				target.SendMessage(methodName, arg, options);
				return;
			}
			bool received = false;
			foreach (MonoBehaviour behaviour in target.GetComponents<MonoBehaviour>())
			{
				received |= behaviour.TryInvoke(methodName, arg);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!", target);
			}
		}
	}
}
