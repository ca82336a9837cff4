using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Vellatix;

/// <summary>
/// A map cell that holds something (a port, quests); listed in MapInfo.
/// </summary>
public class CellInfo : MapObjectInfo
{
}
