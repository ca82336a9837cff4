using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Vellatix;

/// <summary>
/// Keeps the map's ship out of cells: Map.GetBlock asks every one in the scene.
/// </summary>
public interface IBlocker
{
	bool GetBlock(int index);
}
