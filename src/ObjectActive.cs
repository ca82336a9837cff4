using UnityEngine;

/// <summary>
/// Shows its object only while the IGetActive on its parents allows it; GetActiveUtils.RefreshActive
/// asks again after a change.
/// </summary>
public class ObjectActive : MonoBehaviour
{
	public void Refresh()
	{
		for (Transform t = transform.parent; t != null; t = t.parent)
		{
			foreach (MonoBehaviour behaviour in t.GetComponents<MonoBehaviour>())
			{
				IGetActive source = behaviour as IGetActive;
				if (source != null)
				{
					GameObjectUtils.ChangeActive(gameObject, source.GetActive(this));
					return;
				}
			}
		}
	}
}
