/*
 * Base of the battle rooms. Each connected player becomes a BattlePlayer whose data is the hash
 * under "data" in its player properties; the local player publishes its own data when the room is
 * joined. Subclasses that add bots list them in bots, after the connected players in
 * playersAndBots.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vellatix;
using Vellatix.Photon;

public abstract class BattleRoom : GameRoom
{
	/// <summary>
	/// Player property holding the BattleRoomPlayerData hash text.
	/// </summary>
	public const string PlayerDataProperty = "data";

	public static BattleRoom instance { get { return GameRoom.instance as BattleRoom; } }

	public IBattleRoomPlayer localBattlePlayer { get { return localPlayer as IBattleRoomPlayer; } }

	public IEnumerable<IBattleRoomPlayer> playersAndBots
	{
		get { return players.SelectOfType<IBattleRoomPlayer>().Union(bots); }
	}

	/// <summary>
	/// Computer-driven participants; none unless a subclass adds them.
	/// </summary>
	protected virtual IEnumerable<IBattleRoomPlayer> bots
	{
		get { return new IBattleRoomPlayer[0]; }
	}

	protected override RoomPlayer CreatePlayer(PhotonPlayer photonPlayer)
	{
		return new BattlePlayer(photonPlayer);
	}

	protected override void OnRoomJoined()
	{
		base.OnRoomJoined();

		GameNetworkHelper helper = GameNetworkHelper.instance;
		if (helper != null)
		{
			PhotonNetwork.player.SetLocalPlayerHash(PlayerDataProperty, JsonUtils.ToJsonHash(helper.CreateLocalPlayerData()));
		}
	}

	/// <summary>
	/// A connected player of a battle room.
	/// </summary>
	public class BattlePlayer : RoomPlayer, IBattleRoomPlayer
	{
		private string _dataText;
		private BattleRoomPlayerData _data;

		public BattlePlayer(PhotonPlayer photonPlayer) : base(photonPlayer)
		{
		}

		public override string userName
		{
			get { return HasData() ? data.userName : base.userName; }
		}

		public BattleRoomPlayerData data
		{
			get
			{
				// Decoded again only when the published text changes.
				string text = photonPlayer.GetPlayerProperty<string>(PlayerDataProperty, null);
				if (text != _dataText)
				{
					_dataText = text;
					_data = string.IsNullOrEmpty(text) ? null : JsonUtils.CreateInstance<BattleRoomPlayerData>(Hash.FromString(text));
				}
				return _data;
			}
		}

		public bool HasData()
		{
			return data != null;
		}
	}
}
