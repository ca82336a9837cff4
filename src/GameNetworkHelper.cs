/*
 * Multiplayer glue on one global object that also carries the random game finder: it builds the
 * local player's battle data from the profile and Facebook, and clears the multiplayer
 * invitations the player has received.
 */
using System;
using UnityEngine;
using Vellatix.Social;

public class GameNetworkHelper : MonoBehaviour
{
	private static GameNetworkHelper _instance;

	public static GameNetworkHelper instance { get { return _instance; } }

	void Awake()
	{
		this.CheckGlobalInstance(ref _instance);
	}

	/// <summary>
	/// The profile's name and avatar, with the Facebook id when Facebook is logged in (else empty).
	/// </summary>
	public BattleRoomPlayerData CreateLocalPlayerData()
	{
		Profile profile = Profile.instance;
		string facebookId = string.Empty;
		if (SocialController.instance != null)
		{
			SocialPlatformInfo platformInfo = SocialController.GetFacebookPlatform();
			if (platformInfo != null)
			{
				facebookId = SocialController.GetSocialId(platformInfo);
			}
		}
		return new BattleRoomPlayerData(profile.userName, facebookId, profile.userAvatar);
	}

	/// <summary>
	/// Marks every received chat invite as viewed, so none is pending any more.
	/// </summary>
	public void ClearMultiplayerInvitations()
	{
		GameChatMessenger messenger = GameChatMessenger.instance;
		if (messenger == null)
		{
			return;
		}
		foreach (GameInvite invite in messenger.receivedMessages.SelectOfType<GameInvite>())
		{
			invite.viewed = true;
		}
	}
}
