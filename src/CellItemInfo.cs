using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Vellatix;

/// <summary>
/// Graphics item shown on a map cell (QuestCellInfo.activeItem); its prefab is loaded through
/// AssetUtils.LoadPrefab.
/// </summary>
public class CellItemInfo : Asset
{
}
