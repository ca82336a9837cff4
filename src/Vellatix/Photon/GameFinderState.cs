/*
 * Where a GameFinder's search stands: None while searching or idle, Stop while it is being
 * cancelled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Vellatix;

namespace Vellatix.Photon
{
	public enum GameFinderState
	{
		None = 0,
		Stop = 1,
	}
}
