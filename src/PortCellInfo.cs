using System;
using UnityEngine;

/// <summary>
/// A port on the map. It keeps a stock of battle and travel resources, up to the maxima set in
/// its data; the stock left is saved in the asset's node.
/// </summary>
public class PortCellInfo : CellInfo
{
	[SerializeField]
	private int _battleResMax = 50;
	[SerializeField]
	private int _travelResMax = 50;

	private PortResourceValue _battleResValue;
	private PortResourceValue _travelResValue;

	public PortResourceValue battleResValue
	{
		get
		{
			if (_battleResValue == null)
			{
				_battleResValue = new PortResourceValue(this, "battleRes", _battleResMax);
			}
			return _battleResValue;
		}
	}

	public PortResourceValue travelResValue
	{
		get
		{
			if (_travelResValue == null)
			{
				_travelResValue = new PortResourceValue(this, "travelRes", _travelResMax);
			}
			return _travelResValue;
		}
	}

	/// <summary>
	/// A stock never set reads as full.
	/// </summary>
	public int GetResourceCount(string key, int max)
	{
		return GetInNode(key, n => n.int32, max);
	}

	public void SetResourceCount(string key, int count)
	{
		node[key].int32 = count;
	}
}
