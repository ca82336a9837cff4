using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Vellatix;

/// <summary>
/// Can refuse a tapped cell as the ship's target: Map asks every one in the scene.
/// </summary>
public interface IMapBlocker
{
	bool CanSetTarget(int index);
}
