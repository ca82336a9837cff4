using System;
using UnityEngine;

/// <summary>
/// The port scene's controller. Its port is the one set in the data or else the port on the
/// player's saved map cell (the map puts the ship on the port's cell before loading this scene).
/// Entering records the port as the last visited one and sends Enter with it. The Hud's buttons
/// send Refill (supplies from the port's stock, for money) and BackToSea (the map).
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

	/// <summary>
	/// Paid in money; the Refill button is given this price and checks the money first.
	/// </summary>
	[SerializeField]
	private int _refillPrice = 20;

	[SerializeField]
	private UIBuyButtonView _refillButton;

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
		_refillButton.SetPrice(_refillPrice);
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

	/// <summary>
	/// Tops travel and battle up to their maximum from the port's stock, which goes down by what
	/// is taken (the player short of 5 travel with 3 in stock gets 3, and the stock 0). Nothing to
	/// take costs nothing, and a supply at or above its maximum is left as it is.
	/// </summary>
	private void Refill()
	{
		Profile profile = Profile.instance;
		PortResourceValue travelStock = _portCellInfo.travelResValue;
		PortResourceValue battleStock = _portCellInfo.battleResValue;
		int travel = Mathf.Max(0, Mathf.Min(profile.maxTravelRes - profile.travelRes, travelStock.count));
		int battle = Mathf.Max(0, Mathf.Min(profile.maxBattleRes - profile.battleRes, battleStock.count));
		if (travel <= 0 && battle <= 0)
		{
			Debug.Log("Nothing to refill in " + _portCellInfo.name);
			return;
		}
		profile.money -= _refillPrice;
		profile.travelRes += travel;
		profile.battleRes += battle;
		travelStock.SetCount(travelStock.count - travel);
		battleStock.SetCount(battleStock.count - battle);
		profile.Save();
	}

	/// <summary>
	/// Loads the map with the ship on the port's cell; it enters the port again only by sailing in.
	/// </summary>
	private void BackToSea()
	{
		_mapInfo.SetPlayerCoord(_portCellInfo.col, _portCellInfo.row, _mapInfo.playerAngle);
		ScenesGame.instance.LoadMap();
	}

	private void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}
}
