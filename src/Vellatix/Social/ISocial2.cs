/*
 * The rest of a social platform's contract beside ISocial: the login-state events other than
 * LoggedIn, score posting to the main leaderboard, one leaderboard by id, and friend invites.
 * SocialBase implements it, and FacebookSocial names it again.
 */
using System;
using UnityEngine;

namespace Vellatix.Social
{
	public interface ISocial2
	{
		event Action LoggedOut;
		event Action LoginFailed;
		event Action Initialized;
		void ReportScore(int score, Action<bool> callback);
		void ShowLeaderboard(string leaderboardId);
		void InviteFriends();
		void AddFriend(string otherPlayerId);
	}
}
