/*
 * A friend in the chat friends list. Friends are added by Facebook id, so the chat user id is the
 * Facebook id. The game status follows the chat status when one has arrived (Photon Chat's
 * numbers: 0 offline, 2 online, 6 playing) and otherwise what Photon's friend lookup said.
 */
using Vellatix.Photon;

public class GameFriendPlayer : FriendPlayer
{
	private const int ChatStatusOnline = 2;
	private const int ChatStatusPlaying = 6;

	public GameFriendPlayer(FriendInfo friendInfo) : base(friendInfo)
	{
	}

	public string facebookId { get { return userId; } }

	public GameChatStatus gameStatus
	{
		get
		{
			switch (status)
			{
				case ChatStatusOnline:
					return isInRoom ? GameChatStatus.InRoom : GameChatStatus.Online;
				case ChatStatusPlaying:
					return GameChatStatus.InRoom;
				default:
					if (isInRoom) return GameChatStatus.InRoom;
					return isOnLine ? GameChatStatus.Online : GameChatStatus.Offline;
			}
		}
	}
}
