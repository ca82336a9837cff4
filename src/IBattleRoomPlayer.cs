/*
 * A participant of a battle room, a connected player or a bot; its data is there once HasData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Vellatix;

public interface IBattleRoomPlayer
{
	BattleRoomPlayerData data { get; }
	bool HasData();
}
