/*
 * The outcome of a finished battle room: who played, and the game's own figures in customData
 * (for example "infiniteBattleScores").
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vellatix;

public class BattleRoomResult
{
	private readonly BattleRoomPlayerData[] _players;
	private readonly Hash _customData;

	public BattleRoomResult(IEnumerable<BattleRoomPlayerData> players, Hash customData)
	{
		_players = players.ToArray();
		_customData = customData ?? new Hash();
	}

	public IEnumerable<BattleRoomPlayerData> players { get { return _players; } }
	public Hash customData { get { return _customData; } }
}
