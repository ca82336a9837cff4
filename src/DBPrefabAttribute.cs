using System;
using UnityEngine;

/// <summary>
/// Names the component type that the asset's "prefab" resource carries.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = true)]
public class DBPrefabAttribute : Attribute
{
	readonly Type _componentType;

	public DBPrefabAttribute(Type componentType)
	{
		_componentType = componentType;
	}

	public Type componentType { get { return _componentType; } }
}
