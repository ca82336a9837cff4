/*
 * Lets a type expose a sequence of UILodInfo entries through lods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public interface IUILod
{
	IEnumerable<UILodInfo> lods { get; }
}
