using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses clones of a prefab: an inactive clone is free. A clone returns to the pool by
/// deactivating itself.
/// </summary>
public static class GameObjectPool
{
	static readonly Dictionary<GameObject, List<GameObject>> _pools = new Dictionary<GameObject, List<GameObject>>();

	/// <summary>
	/// A free clone of the prefab, activated, or a new clone when none is free.
	/// </summary>
	public static GameObject GetOrAddFree(GameObject prefab)
	{
		List<GameObject> pool;
		if (!_pools.TryGetValue(prefab, out pool))
		{
			pool = new List<GameObject>();
			_pools.Add(prefab, pool);
		}
		pool.RemoveAll(item => item == null);
		GameObject free = pool.Find(item => !item.activeSelf);
		if (free == null)
		{
			free = prefab.Clone();
			pool.Add(free);
		}
		free.SetActive(true);
		return free;
	}
}
