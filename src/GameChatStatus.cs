/*
 * A friend's state as the friends list shows it.
 */

public enum GameChatStatus
{
	Online = 0,
	InRoom = 1,
	Offline = 2,
}
