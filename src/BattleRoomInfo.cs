/*
 * A battle room type: the GameRoomInfo data plus the entry price and the resource it is paid in.
 * Title, description and icon come from the asset like any other (AssetUtils).
 */
using System;
using UnityEngine;
using Vellatix.Photon;

public class BattleRoomInfo : GameRoomInfo
{
	[SerializeField] private int _price;
	[SerializeField] private Asset _resource;

	public int price { get { return _price; } }
	public Asset resource { get { return _resource; } }
}
