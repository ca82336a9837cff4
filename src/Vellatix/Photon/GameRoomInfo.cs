/*
 * Asset data for a room type: its numeric id and player limit.
 */
using System;

namespace Vellatix.Photon {
	[DBPrefab(typeof(GameRoom))]
	public class GameRoomInfo : Asset {
		public Int32 roomTypeId;
		public Int32 maxPlayers;
	}
}
