/*
 * The saved-state tree (RegistryGame's roots, each asset's node, the profile). A node has a name,
 * an optional text value and ordered children; names may repeat (Add always appends) and an empty
 * child still counts, its name being data. The indexer returns the first child of that name and
 * creates it when missing. Typed accessors keep their value as text: bool "true"/"false", numbers
 * invariant, DateTime ISO 8601 round trip ("o"), enums by name, assets by name.
 *
 * JSON form (ToString/FromJson): a node with children is an object of its children in order
 * (repeated names repeat the key), a value-only node is a string, an empty node is null; a node
 * with both a value and children writes the value under "$value". Numbers and bools are read as
 * their text.
 *
 * Game objects (the profile's fleet): SetGameObjectChildren adds one child per object holding
 * "asset" = the asset it was made from (GetAsset<Asset>()), then sends "Encode" with that child
 * to the object's components; DecodeGameObject clones the asset's "prefab" resource and sends
 * "Decode" with the node, so components keep their own keys beside "asset".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using ClrUnity;
using Object = UnityEngine.Object;
using Vellatix;

public class Node
{
	const string ValueKey = "$value";
	const string AssetKey = "asset";
	const string PrefabKey = "prefab";

	readonly string _name;
	string _value;
	readonly List<Node> _children = new List<Node>();

	public Node() : this(string.Empty)
	{
	}

	Node(string name)
	{
		_name = name;
	}

	/// <summary>
	/// The first child named key, created (empty) when there is none.
	/// </summary>
	public Node this[string key]
	{
		get
		{
			var child = Find(key);
			return child ?? Add(key);
		}
	}

	public string name { get { return _name; } }

	public bool boolean
	{
		get
		{
			bool b;
			if(bool.TryParse(_value, out b)) return b;
			return _value == "1";
		}
		set { _value = value ? "true" : "false"; }
	}

	public int int32
	{
		get
		{
			int i;
			if(int.TryParse(_value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
			double d;
			if(double.TryParse(_value, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return (int)d;
			return 0;
		}
		set { _value = value.ToString(CultureInfo.InvariantCulture); }
	}

	public string text { get { return _value; } set { _value = value; } }

	/// <summary>
	/// An empty or unreadable value gives default(DateTime).
	/// </summary>
	public DateTime dateTime
	{
		get
		{
			DateTime dt;
			if(DateTime.TryParse(_value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out dt)) return dt;
			return default(DateTime);
		}
		set { _value = value.ToString("o", CultureInfo.InvariantCulture); }
	}

	public Asset asset { set { SetAsset(value); } }

	public Node[] children { get { return _children.ToArray(); } }

	public Node Add(string name)
	{
		var child = new Node(name ?? string.Empty);
		_children.Add(child);
		return child;
	}

	public void RemoveAll()
	{
		_children.Clear();
	}

	/// <summary>
	/// Makes this node's children a deep copy of source's (the ones here before are dropped).
	/// </summary>
	public void CopyChildren(Node source)
	{
		_children.Clear();
		foreach(var child in source._children) _children.Add(child.Copy());
	}

	/// <summary>
	/// getter applied to the child named key, or defaultValue when that child is missing or empty.
	/// </summary>
	public T GetInChildOrDefault<T>(string key, Func<Node, T> getter, T defaultValue)
	{
		var child = Find(key);
		if(child == null || child.isEmpty) return defaultValue;

		return getter(child);
	}

	/// <summary>
	/// The value read as a name (or number) of T; default(T) when empty or unknown.
	/// </summary>
	public T GetEnum<T>()
	{
		if(string.IsNullOrEmpty(_value)) return default(T);

		try
		{
			return (T)Enum.Parse(typeof(T), _value, true);
		}
		catch(ArgumentException)
		{
			Debug.LogWarning("Unknown " + typeof(T) + " value " + _value);
			return default(T);
		}
	}

	public void SetEnum<T>(T value)
	{
		_value = value.ToString();
	}

	public T GetAsset<T>() where T : Asset
	{
		if(string.IsNullOrEmpty(_value)) return null;

		return Assets.GetItem<T>(_value);
	}

	/// <summary>
	/// Stores the asset's name; null clears the value.
	/// </summary>
	public void SetAsset(Asset asset)
	{
		_value = asset != null ? asset.name : null;
	}

	/// <summary>
	/// Clones the "prefab" resource of the asset named in this node's "asset" child and sends the
	/// clone "Decode" with this node. Null when the asset is unknown.
	/// </summary>
	public GameObject DecodeGameObject()
	{
		var asset = this[AssetKey].GetAsset<Asset>();
		if(asset == null)
		{
			Debug.LogWarning("Can't decode game object, unknown asset " + this[AssetKey].text);
			return null;
		}

		var prefab = asset.Load<GameObject>(PrefabKey);
		if(prefab == null)
		{
			Debug.LogWarning("Can't decode game object, no prefab in " + asset.name, asset);
			return null;
		}

		var gameObject = (GameObject)Object.Instantiate(prefab);
		MessageUtils.InvokeOrMessage(gameObject, "Decode", this, SendMessageOptions.DontRequireReceiver);

		return gameObject;
	}

	/// <summary>
	/// Replaces the children by one per object: its asset under "asset", then whatever its
	/// components write on "Encode".
	/// </summary>
	public void SetGameObjectChildren(IEnumerable<GameObject> gameObjects)
	{
		RemoveAll();

		foreach(var gameObject in gameObjects)
		{
			var asset = AssetResourceUtils.GetAsset<Asset>(gameObject);
			var child = Add(asset != null ? asset.name : gameObject.name);

			child[AssetKey].SetAsset(asset);
			MessageUtils.InvokeOrMessage(gameObject, "Encode", child, SendMessageOptions.DontRequireReceiver);
		}
	}

	public static Node FromJson(string json)
	{
		var node = new Node();
		node.ReadJson(JsonUtils.Parse(json));
		return node;
	}

	public override string ToString()
	{
		var sb = new StringBuilder();
		WriteJson(sb, 0);
		return sb.ToString();
	}

	#region Helpers

	bool isEmpty { get { return _value == null && _children.Count == 0; } }

	Node Find(string key)
	{
		foreach(var child in _children)
		{
			if(child._name == key) return child;
		}
		return null;
	}

	/// <summary>
	/// Drops every child named key.
	/// </summary>
	internal void Remove(string key)
	{
		_children.RemoveAll(c => c._name == key);
	}

	Node Copy()
	{
		var copy = new Node(_name);
		copy._value = _value;
		foreach(var child in _children) copy._children.Add(child.Copy());
		return copy;
	}

	void ReadJson(object json)
	{
		var obj = json as List<KeyValuePair<string, object>>;
		if(obj != null)
		{
			foreach(var pair in obj)
			{
				if(pair.Key == ValueKey) _value = ValueText(pair.Value);
				else Add(pair.Key).ReadJson(pair.Value);
			}
			return;
		}

		var array = json as List<object>;
		if(array != null)
		{
			// Not written by ToString; items become unnamed children.
			foreach(var item in array) Add(string.Empty).ReadJson(item);
			return;
		}

		_value = ValueText(json);
	}

	static string ValueText(object json)
	{
		if(json == null) return null;
		if(json is bool) return (bool)json ? "true" : "false";
		if(json is string) return (string)json;
		return JsonUtils.NumberToString(json);
	}

	void WriteJson(StringBuilder sb, int indent)
	{
		if(_children.Count == 0)
		{
			JsonUtils.WriteString(sb, _value);
			return;
		}

		sb.Append('{');
		bool first = true;

		if(_value != null)
		{
			NewLine(sb, indent + 1);
			JsonUtils.WriteString(sb, ValueKey);
			sb.Append(": ");
			JsonUtils.WriteString(sb, _value);
			first = false;
		}

		foreach(var child in _children)
		{
			if(!first) sb.Append(',');
			first = false;

			NewLine(sb, indent + 1);
			JsonUtils.WriteString(sb, child._name);
			sb.Append(": ");
			child.WriteJson(sb, indent + 1);
		}

		NewLine(sb, indent);
		sb.Append('}');
	}

	static void NewLine(StringBuilder sb, int indent)
	{
		sb.Append('\n');
		sb.Append('\t', indent);
	}

	#endregion
}
