using System;
using UnityEngine;

/// <summary>
/// The port scene's controller. Its port is the one set in the data or else the port on the
/// player's saved map cell (the map puts the ship on the port's cell before loading this scene).
/// Entering records the port as the last visited one and sends Enter with it.
/// </summary>
public class Port : MonoBehaviour
{
	public enum EventType
	{
		Enter = 0,
	}

	private static Port _instance;

	[SerializeField]
	private PortCellInfo _portCellInfo;

	public static Port instance { get { return _instance; } }

	public PortCellInfo portCellInfo { get { return _portCellInfo; } }

	private MapInfo _mapInfo;

	private void Awake()
	{
		this.CheckInstance(ref _instance);
		_mapInfo = Assets.GetItems<MapInfo>().First();
		if (_portCellInfo == null)
		{
			_portCellInfo = _mapInfo.GetCellInfo(_mapInfo.GetPlayerIndex()) as PortCellInfo;
		}
	}

	private void Start()
	{
		if (_portCellInfo == null)
		{
			Debug.LogWarning("No port on the player's cell");
			return;
		}
		_mapInfo.lastVisitedPort = _portCellInfo;
		Messenger.Invoke(EventType.Enter, _portCellInfo);
	}

	private void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}
}
