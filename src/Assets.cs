/*
 * Every data asset of the game: all Asset objects under Resources/DB (see Asset.cs), loaded once
 * on first use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Assets
{
	const string Folder = "DB";

	static Asset[] _items;

	static Asset[] items
	{
		get
		{
			if(_items == null) _items = Resources.LoadAll<Asset>(Folder);
			return _items;
		}
	}

	/// <summary>
	/// Every asset of type T or a subclass, in load order.
	/// </summary>
	public static IEnumerable<T> GetItems<T>() where T : Asset
	{
		var result = new List<T>();
		foreach(var item in items)
		{
			var t = item as T;
			if(t != null) result.Add(t);
		}
		return result;
	}

	/// <summary>
	/// The asset of type T with that name, or null.
	/// </summary>
	public static T GetItem<T>(string name) where T : Asset
	{
		foreach(var item in items)
		{
			var t = item as T;
			if(t != null && t.name == name) return t;
		}
		return null;
	}

	/// <summary>
	/// The one asset of type T (the first when there are several), or null.
	/// </summary>
	public static T GetSingleton<T>() where T : Asset
	{
		foreach(var item in items)
		{
			var t = item as T;
			if(t != null) return t;
		}

		Debug.LogWarning("No asset " + typeof(T).Name);
		return null;
	}
}
