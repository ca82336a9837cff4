/*
 * Unity component that forwards leaderboard, score and invite requests to GameServer, wrapping
 * each one in StartWaitForActionCallback and passing the result to the caller's callback. When
 * useTestLeaderboards is set, leaderboard calls parse the assigned text assets instead of calling
 * the server and answer synchronously. Friend leaderboards and invites first wait for the Facebook
 * social platform to initialize and need a login. Each friend's last invite time is saved in
 * global game data and compared against GameServer's server clock.
 */
using System;
using System.Collections;
using Vellatix;
using Vellatix.Social;
using UnityEngine;

public class OnlineGameServerManager : MonoBehaviour
{
	public TextAsset testLeaderboardTopPlayers;
	public TextAsset testLeaderboardFriendsPlayers;

	public bool useTestLeaderboards = false;

	private static OnlineGameServerManager _instance;
	static public OnlineGameServerManager instance {get {return _instance;}}

	void Awake()
	{
		this.CheckGlobalInstance(ref _instance);
	}

	#region Game invites

	// time between invites for each player
	public float timeBetweenGameInvites = 60f;

	/// <summary>
	/// Returns the seconds left before this friend can be invited again; zero or less means ready.
	/// Example: an invite 45 s ago with the default of 60 gives 15.
	/// </summary>
	public float GetTimeleftForGameInvite(GameFriendPlayer player)
	{
		var node = RegistryGame.LoadGlobalGameData()["OnlineGameServerInvites"];
		DateTime lastInvite = node[player.facebookId].dateTime;

		TimeSpan span = GameServer.GetCurrentServerTime() - lastInvite;
		return timeBetweenGameInvites - (float) span.TotalSeconds;
	}

	/// <summary>
	/// Stores the invite time under the friend's Facebook id and saves global data at once.
	/// </summary>
	private void SetTimeForGameInvite(GameFriendPlayer player, DateTime dateTime)
	{
		var node = RegistryGame.LoadGlobalGameData()["OnlineGameServerInvites"];
		node[player.facebookId].dateTime = dateTime;

		RegistryGame.SaveGlobalData();
	}

	#endregion Game invites

	#region Leaderboard

	public Coroutine GetTopLeaderboardPlayers(Action<OnlineLeaderboardRecord[]> resultCallback)
	{
		if (this.useTestLeaderboards)
		{
			// The test path parses the text asset in place of a server reply and calls back before
			// returning, so no coroutine runs and null is returned.
			var hash = Hash.FromString(this.testLeaderboardTopPlayers.text);
			var array = hash.GetChildren("result").Select(h => JsonUtils.CreateInstance <OnlineLeaderboardRecord>(h)).ToArray();
			GameServer.MakeSameNames(array);
			resultCallback.SafeInvoke(array);

			return null;
		}
		else
		{
			
			return this.StartWaitForActionCallback<OnlineLeaderboardRecord[]>(callback => {
				GameServer.GetTopLeaderboardPlayers(callback);
			}, 30, new OnlineLeaderboardRecord[0], resultCallback);
		}
	}

	public Coroutine GetFriendsLeaderboardPlayers(Action<OnlineLeaderboardRecord[]> callback)
	{
		if (this.useTestLeaderboards)
		{
			var hash = Hash.FromString(this.testLeaderboardFriendsPlayers.text);
			var array = hash.GetChildren("result").Select(h => JsonUtils.CreateInstance <OnlineLeaderboardRecord>(h)).ToArray();
			GameServer.MakeSameNames(array);
			callback.SafeInvoke(array);

			return null;
		}
		else
		{
			return this.StartCoroutine(C_LoadFriendsRecords(callback));
		}
	}

	private IEnumerator C_LoadFriendsRecords(Action<OnlineLeaderboardRecord[]> resultCallback)
	{
		var platform = SocialController.GetFacebookPlatform();
		if (!IAppPlatformableUtils.Supported(platform))
		{
			Debug.Log("Can't get friends records, facebook doesn't supported");
			resultCallback.SafeInvoke(new OnlineLeaderboardRecord[0]);
			yield break;
		}
		
		var social = SocialPlatforms.GetSocial(platform);
		while (!social.isInitialized) yield return 0;
		if (!social.isLoggedIn)
		{
			Debug.Log("Can't get friends records, facebook not logged in");
			resultCallback.SafeInvoke(new OnlineLeaderboardRecord[0]);
			yield break;
		}

		var myId = social.playerId;

		string[] friends = null;
		// The lambda captures friends and sets it when this wait finishes; the leaderboard request
		// below starts only afterwards, so it sees the fetched list.
		yield return this.StartWaitForActionCallback<string[]>(callback => {
			social.GetFriends(callback);
		}, 10f, new string[0], ids => {
			friends = ids;
		});

		yield return this.StartWaitForActionCallback<OnlineLeaderboardRecord[]>(callback => {
			GameServer.GetFriendsLeaderboardPlayers(myId, friends, callback);
		}, 15, new OnlineLeaderboardRecord[0], resultCallback);
	}

	public Coroutine PostScores(BattleRoomResult result, Action<bool> resultCallback)
	{
		// ids and names stay index-aligned, one entry per player in result.players; a missing
		// score reads as 0.
		string[] ids = result.players.Select(p => p.facebookId).ToArray();
		string[] names = result.players.Select(p => p.userName).ToArray();
		int scores = result.customData.GetInt32("infiniteBattleScores", 0);
		return this.StartWaitForActionCallback<bool>(callback => {
			GameServer.PostScores(ids, names, scores, callback);
		}, 15, false, resultCallback);
	}

	#endregion Leaderboard

	#region Invite

	public Coroutine InvitePlayer(GameFriendPlayer player, Action<bool> resultCallback)
	{
		return this.StartCoroutine(C_InvitePlayer(player, resultCallback));
	}

	private IEnumerator C_InvitePlayer(GameFriendPlayer player, Action<bool> resultCallback)
	{
		var platform = SocialController.GetFacebookPlatform();
		if (!IAppPlatformableUtils.Supported(platform))
		{
			Debug.Log("Can't get friends records, facebook doesn't supported");
			resultCallback.SafeInvoke(false);
			yield break;
		}
		
		var social = SocialPlatforms.GetSocial(platform);
		while (!social.isInitialized) yield return 0;
		if (!social.isLoggedIn)
		{
			Debug.Log("Can't get friends records, facebook not logged in");
			resultCallback.SafeInvoke(false);
			yield break;
		}
		
		var myId = social.playerId;
		var myName = social.playerName;

		// The cooldown starts before the request is sent, so it applies even if the invite fails.
		SetTimeForGameInvite(player, GameServer.GetCurrentServerTime());

		yield return this.StartWaitForActionCallback<bool>((callback) => {
			GameServer.InvitePlayer(myId, myName, player.facebookId, callback);
		}, 15, false, resultCallback);
	}

	#endregion Invite
}
