/*
 * One row of a server leaderboard (overall, friends or country): the place and the player's
 * public stats, as the "leaderboard*" commands answer them.
 */
using System;
using UnityEngine;
using Vellatix;

public class LeaderboardItem : IDecodingJsonHash
{
	public int place;
	public string id;
	public string userName;
	public int level;
	public int victories;
	public int experience;
	public string countryCode;
	public string facebookId;
	/// <summary>
	/// True for the requesting player's own row.
	/// </summary>
	public bool isMe;

	public void Decode(Hash hash)
	{
		hash.TryGet("place", out place, 0);
		hash.TryGet("_id", out id, null);
		hash.TryGet("userName", out userName, null);
		hash.TryGet("level", out level, 0);
		hash.TryGet("victories", out victories, 0);
		hash.TryGet("experience", out experience, 0);
		hash.TryGet("country", out countryCode, null);
		hash.TryGet("facebookId", out facebookId, null);
		hash.TryGet("isMe", out isMe, false);
	}
}
