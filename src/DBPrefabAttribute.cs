using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Vellatix;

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
