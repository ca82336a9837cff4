/*
 * The game's chat messenger: friends are GameFriendPlayers, and battle invites go to them as
 * private GameInvite messages that live _inviteLifeTime seconds. An invite the player discards is
 * marked viewed, which ends it for GetInviteTo and for the friend entry's countdown.
 */
using System;
using UnityEngine;
using Vellatix.Photon;

public class GameChatMessenger : ChatMessenger
{
	[SerializeField] private float _inviteLifeTime = 30f;

	public static new GameChatMessenger instance { get { return ChatMessenger.instance as GameChatMessenger; } }

	/// <summary>
	/// The newest invite the player sent to this friend that is still alive and not discarded, or
	/// null.
	/// </summary>
	public GameInvite GetInviteTo(GameFriendPlayer player)
	{
		return sendedMessages.SelectOfType<GameInvite>()
			.Where(i => i.receiver == player.userId && i.isAlive && !i.viewed)
			.MaxElementOrDefault(i => i.createTime);
	}

	/// <summary>
	/// Discards the earlier invite to this friend, then sends a new one for the room type.
	/// </summary>
	public void SendInvite(GameFriendPlayer player, BattleRoomInfo roomInfo)
	{
		DiscardMyInivte(player);

		var invite = ChatMessage.Create<GameInvite>(player.userId, _inviteLifeTime);
		invite.roomTypeId = roomInfo.roomTypeId;
		if (!SendChatMessage(invite))
		{
			Debug.LogWarning("Can't send invite to " + player.userId);
		}
	}

	public void DiscardMyInivte(GameFriendPlayer player)
	{
		GameInvite invite = GetInviteTo(player);
		while (invite != null)
		{
			invite.viewed = true;
			invite = GetInviteTo(player);
		}
	}

	protected override FriendPlayer CreateFriendPlayer(FriendInfo info)
	{
		return new GameFriendPlayer(info);
	}
}
