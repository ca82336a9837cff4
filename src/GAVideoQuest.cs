/*
 * Video advert quest events.
 */

public class GAVideoQuest : GAEvent
{
	public GAVideoQuest.ActionType action;

	/// <summary>
	/// A new event's action defaults to VideoClick, the zero member, and logs by name.
	/// </summary>
	public override string actionName { get { return action.ToString(); } }

	public enum ActionType
	{
		VideoClick = 0,
	}
}
