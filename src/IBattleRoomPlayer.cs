/*
 * A participant of a battle room, a connected player or a bot; its data is there once HasData.
 */

public interface IBattleRoomPlayer
{
	BattleRoomPlayerData data { get; }
	bool HasData();
}
