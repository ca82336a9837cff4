/*
 * Base of every data asset.
 *
 * Data layout (src/Resources, read by the engine stand-in):
 * - Every asset lives under Resources/DB/ (subfolders allowed); Assets loads them all with
 *   Resources.LoadAll<Asset>("DB"). An asset's name is its file name, unique per type, since
 *   saved state and server data refer to assets by name.
 * - Named resources: "_resources": [{"key": "prefab", "path": "Prefabs/Ships/Brig"}, ...]. Each
 *   path is a Resources path, loaded lazily by Load<T>(key) with Resources.Load; GetResourcePath(key)
 *   gives the path itself (PhotonNetwork.Instantiate takes it). Art with no file (e.g. a texture
 *   path) loads as the engine's blank placeholder. Keys the code uses: "prefab"
 *   (the object cloned for the asset; also what a saved fleet ship is rebuilt from), "icon",
 *   "avatar", "back1"/"back2" (quest dialog backs, an asset), LOD variants as "key$code".
 * - Named strings: "_strings": [{"key": "title", "value": "quest_1_title"}, ...]. GetString(key)
 *   gives the value as written. "title" is a localization key: caption is it localized (the
 *   asset's name when there is no title). A LanguageInfo's strings are its translations.
 * - Saved state: node is the child of RegistryGame.LoadProfileData() named after the asset, so
 *   Profile.Save stores it and Profile.NewGame wipes it. It is looked up on every use, never
 *   cached, so it follows the profile data when that is cleared or reloaded.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using Vellatix;

public class Asset : ScriptableObject
{
	[Serializable]
	public class ResourceEntry
	{
		public string key;
		public string path;
	}

	[Serializable]
	public class StringEntry
	{
		public string key;
		public string value;
	}

	[SerializeField] ResourceEntry[] _resources;
	[SerializeField] StringEntry[] _strings;

	public Node node { get { return RegistryGame.LoadProfileData()[name]; } }

	public string caption
	{
		get
		{
			var title = GetString("title");
			return string.IsNullOrEmpty(title) ? name : title.Localize();
		}
	}

	/// <summary>
	/// The resource under key as T: the object itself, or for a component type the component on
	/// the prefab's root. Null (with a warning) when the key or resource is missing.
	/// </summary>
	public T Load<T>(string key) where T : Object
	{
		var path = GetResourcePath(key);
		if(path == null)
		{
			Debug.LogWarning("No resource " + key + " in " + name, this);
			return null;
		}

		var result = Resources.Load(path, typeof(T)) as T;
		if(result == null)
		{
			Debug.LogWarning("Resource " + path + " (" + key + " in " + name + ") is missing or not " + typeof(T).Name, this);
		}
		MarkPrefab(result);
		return result;
	}

	/// <summary>
	/// A prefab loaded through an asset carries a DBPrefab mark naming that asset (the first one
	/// that loads it), so its clones find the asset through AssetResourceUtils.GetAsset.
	/// </summary>
	void MarkPrefab(Object resource)
	{
		GameObject prefab = resource as GameObject;
		if(prefab == null && resource is Component)
		{
			prefab = ((Component)resource).gameObject;
		}
		if(prefab != null && prefab.GetComponent<DBPrefab>() == null)
		{
			prefab.AddComponent<DBPrefab>().asset = this;
		}
	}

	public T GetComponent<T>(string key) where T : Component
	{
		var prefab = Load<GameObject>(key);
		return prefab != null ? prefab.GetComponent<T>() : null;
	}

	/// <summary>
	/// The value of the named string, or null when there is none.
	/// </summary>
	public string GetString(string key)
	{
		if(_strings == null) return null;

		foreach(var entry in _strings)
		{
			if(entry != null && entry.key == key) return entry.value;
		}
		return null;
	}

	/// <summary>
	/// The Resources path stored under key, or null.
	/// </summary>
	public string GetResourcePath(string key)
	{
		if(_resources == null) return null;

		foreach(var entry in _resources)
		{
			if(entry != null && entry.key == key) return entry.path;
		}
		return null;
	}

	protected T GetInNode<T>(string key, Func<Node, T> getter, T defaultValue)
	{
		return node.GetInChildOrDefault(key, getter, defaultValue);
	}

	protected void RemoveInNode(string key)
	{
		node.Remove(key);
	}
}
