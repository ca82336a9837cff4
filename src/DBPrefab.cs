using UnityEngine;

/// <summary>
/// Marks a prefab, and every clone of it, with the asset it belongs to, so that
/// AssetResourceUtils.GetAsset finds the asset from a scene object.
/// </summary>
public class DBPrefab : MonoBehaviour
{
	public Asset asset;
}
