/*
 * A social platform as the game reaches it (SocialPlatforms keeps one per supported platform):
 * its state and player, login and logout, avatars, friends, leaderboards and achievements.
 */
using System;
using UnityEngine;

namespace Vellatix.Social
{
	public interface ISocial
	{
		SocialPlatformInfo platformInfo { get; }
		bool isInitialized { get; }
		bool isLoggedIn { get; }
		string playerId { get; }
		string playerName { get; }
		event Action LoggedIn;
		void Login();
		void Logout();
		void GetAvatar(Action<Texture2D> completed);
		void GetAvatar(string socialId, Action<Texture2D> completed);
		void GetFriends(Action<string[]> completed);
		void ReportScore(int score, string leaderboardId, Action<bool> callback);
		void ShowLeaderboards();
		void InitAchievements();
		void SyncAchievments();
		void ShowAchievments();
		void UnlockAchievment(string id, Action<bool> callback);
		void ReportAchievment(string id, int currentValue, int maxValue, Action<bool> callback);
	}
}
