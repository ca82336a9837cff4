/*
 * What a battle participant shows of itself: name, chosen avatar and Facebook id. It travels as a
 * hash (userName, facebookId, userAvatar by asset name) in the player's room properties.
 */
using System;
using UnityEngine;
using Vellatix;
using Vellatix.Social;

public class BattleRoomPlayerData : ICodingJsonHash, IDecodingJsonHash
{
	private string _userName;
	private string _facebookId;
	private ProfileAvatarInfo _userAvatar;

	public BattleRoomPlayerData()
	{
	}

	public BattleRoomPlayerData(string userName, string facebookId, ProfileAvatarInfo userAvatar)
	{
		_userName = userName;
		_facebookId = facebookId;
		_userAvatar = userAvatar;
	}

	public string userName { get { return _userName; } }
	public string facebookId { get { return _facebookId; } }
	public ProfileAvatarInfo userAvatar { get { return _userAvatar; } }

	/// <summary>
	/// Calls back with the player's Facebook picture when the player has a Facebook id and
	/// Facebook is logged in here; otherwise, or when no picture comes, it does not call back and
	/// the avatar icon stays.
	/// </summary>
	public void CheckAvatar(Action<Texture2D> callback)
	{
		if (string.IsNullOrEmpty(_facebookId) || SocialController.instance == null)
		{
			return;
		}
		SocialPlatformInfo platformInfo = SocialController.GetFacebookPlatform();
		if (platformInfo == null || !platformInfo.Supported())
		{
			return;
		}
		ISocial facebook = SocialPlatforms.GetSocial(platformInfo);
		if (facebook == null || !facebook.isInitialized || !facebook.isLoggedIn)
		{
			return;
		}
		facebook.GetAvatar(_facebookId, texture =>
		{
			if (texture != null)
			{
				callback.SafeInvoke(texture);
			}
		});
	}

	public void Encode(Hash hash)
	{
		hash.Set("userName", _userName);
		hash.Set("facebookId", _facebookId);
		hash.Set("userAvatar", _userAvatar);
	}

	public void Decode(Hash hash)
	{
		hash.TryGet("userName", out _userName, null);
		hash.TryGet("facebookId", out _facebookId, null);
		_userAvatar = hash.GetDBItem<ProfileAvatarInfo>("userAvatar");
	}
}
