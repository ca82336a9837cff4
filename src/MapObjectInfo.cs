using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Vellatix;

/// <summary>
/// Something placed on a cell of the hex map (quests point to it through QuestInfo.cell).
/// </summary>
public class MapObjectInfo : Asset
{
	[SerializeField]
	private int _col;
	[SerializeField]
	private int _row;

	public int col { get { return _col; } }
	public int row { get { return _row; } }
}
