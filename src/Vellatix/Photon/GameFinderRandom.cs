/*
 * Finds a game of one room type at random: once in the lobby it joins a random open room of that
 * type with a free slot, and when there is none, or the join fails, it creates an open, visible
 * room of the type. The search ends with true once the player is in a room. StopFindGame (in
 * GameFinder) cancels it and leaves a room it got into.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Vellatix.Photon
{
	public class GameFinderRandom : GameFinder
	{
		/// <summary>
		/// The room type to find a game of.
		/// </summary>
		public class Options : GameFinderOptions
		{
			public BattleRoomInfo roomInfo;

			public Options(BattleRoomInfo roomInfo)
			{
				this.roomInfo = roomInfo;
			}
		}

		protected override IEnumerator C_StartFindGame(GameFinderOptions options)
		{
			var roomInfo = ((Options)options).roomInfo;

			while (!gameNetwork.photonConnected || !gameNetwork.inLobby)
			{
				yield return null;
			}

			bool done = false;
			bool result = false;
			Action<bool> finished = r =>
			{
				result = r;
				done = true;
			};

			RoomInfo room = GetRooms(roomInfo).Where(r => gameNetwork.CanJoinRoom(r)).RandomItem();
			if (room != null && gameNetwork.JoinRoom(room, finished))
			{
				while (!done)
				{
					yield return null;
				}
			}

			if (!result)
			{
				done = false;
				if (!gameNetwork.CreateRoom(roomInfo, true, true, finished))
				{
					FinishFinding(false);
					yield break;
				}
				while (!done)
				{
					yield return null;
				}
			}

			// The creator is in the room only when Photon's OnJoinedRoom follows the creation.
			while (result && !gameNetwork.inRoom && gameNetwork.photonConnected)
			{
				yield return null;
			}

			FinishFinding(result && gameNetwork.inRoom);
		}

		/// <summary>
		/// The lobby's rooms of this room type (matched by the "RID" room property).
		/// </summary>
		public IEnumerable<RoomInfo> GetRooms(BattleRoomInfo info)
		{
			var network = gameNetwork ?? GameNetwork.instance;
			return network.GetFindedRooms().Where(r => r.GetRoomProperty<int>("RID", 0) == info.roomTypeId);
		}
	}
}
