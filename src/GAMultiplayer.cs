/*
 * Multiplayer events.
 */

public class GAMultiplayer : GAEvent
{
	public GAMultiplayer.ActionType action;

	/// <summary>
	/// A default event logs as "GAMultiplayer:DuelVSFriend::0", because DuelVSFriend is zero.
	/// </summary>
	public override string actionName { get { return action.ToString(); } }

	public enum ActionType
	{
		DuelVSFriend = 0,
	}
}
