using System;
using UnityEngine;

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
