using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The hex map's data: its size in cells, the cells that hold something (ports, quest cells) and
/// the player's saved position. Cells are numbered row by row: index = row * cols + col. The
/// player's position and last visited port live in the asset's node, so they are saved with it.
/// </summary>
public class MapInfo : Asset
{
	[SerializeField]
	private int _cols = 20;
	[SerializeField]
	private int _rows = 20;
	/// <summary>
	/// The cells that hold something; every other cell is open sea.
	/// </summary>
	[SerializeField]
	private CellInfo[] _cells;
	/// <summary>
	/// Where the player's ship starts before any position is saved.
	/// </summary>
	[SerializeField]
	private int _playerCol;
	[SerializeField]
	private int _playerRow;

	private Dictionary<int, CellInfo> _cellsByIndex;

	public int cols { get { return _cols; } }

	public int rows { get { return _rows; } }

	public IEnumerable<CellInfo> cellInfoList
	{
		get
		{
			return _cells ?? new CellInfo[0];
		}
	}

	/// <summary>
	/// Saved heading of the ship on the map, in degrees.
	/// </summary>
	public int playerAngle
	{
		get { return GetInNode("playerAngle", n => n.int32, 0); }
	}

	/// <summary>
	/// The port the player entered last, or null before the first one.
	/// </summary>
	public PortCellInfo lastVisitedPort
	{
		get { return GetInNode<PortCellInfo>("lastPort", n => n.GetAsset<PortCellInfo>(), null); }
		set
		{
			if (value == null)
			{
				RemoveInNode("lastPort");
			}
			else
			{
				node["lastPort"].SetAsset(value);
			}
		}
	}

	public int ToIndex(int col, int row)
	{
		return row * _cols + col;
	}

	public void ToCoord(int index, out int col, out int row)
	{
		row = index / _cols;
		col = index % _cols;
	}

	public int GetPlayerIndex()
	{
		int col = GetInNode("playerCol", n => n.int32, _playerCol);
		int row = GetInNode("playerRow", n => n.int32, _playerRow);
		return ToIndex(col, row);
	}

	/// <summary>
	/// The cell at index, or null for open sea.
	/// </summary>
	public CellInfo GetCellInfo(int index)
	{
		if (_cellsByIndex == null)
		{
			_cellsByIndex = new Dictionary<int, CellInfo>();
			foreach (CellInfo cell in cellInfoList)
			{
				_cellsByIndex[ToIndex(cell.col, cell.row)] = cell;
			}
		}
		CellInfo result;
		_cellsByIndex.TryGetValue(index, out result);
		return result;
	}

	public void SetPlayerCoord(int col, int row, int angle)
	{
		node["playerCol"].int32 = col;
		node["playerRow"].int32 = row;
		node["playerAngle"].int32 = angle;
	}
}
