using UnityEngine;

/// <summary>
/// The asset that a scene object was cloned from: the DBPrefab mark on its object or a parent.
/// </summary>
public static class AssetResourceUtils
{
	public static T GetAsset<T>(this Component component) where T : Asset
	{
		DBPrefab mark = ComponentUtils.GetParentComponent<DBPrefab>(component);
		return mark != null ? mark.asset as T : null;
	}

	public static T GetAsset<T>(this GameObject gameObject) where T : Asset
	{
		return GetAsset<T>(gameObject.transform);
	}
}
