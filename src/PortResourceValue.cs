using System;
using UnityEngine;

/// <summary>
/// One resource stock of a port: its maximum and the count left, kept in the port's node.
/// </summary>
public class PortResourceValue
{
	private readonly PortCellInfo _port;
	private readonly string _key;
	private readonly int _max;

	public PortResourceValue(PortCellInfo port, string key, int max)
	{
		_port = port;
		_key = key;
		_max = max;
	}

	public int max { get { return _max; } }

	public int count { get { return _port.GetResourceCount(_key, _max); } }

	/// <summary>
	/// Kept within 0 to max.
	/// </summary>
	public void SetCount(int count)
	{
		_port.SetResourceCount(_key, Mathf.Clamp(count, 0, _max));
	}
}
