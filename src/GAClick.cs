/*
 * Button click events.
 */

public class GAClick : GAEvent
{
	public GAClick.ActionType action;

	/// <summary>
	/// Logs the member's name, e.g. "GAClick:MoreResources:" followed by the label and the value.
	/// </summary>
	public override string actionName { get { return action.ToString(); } }

	public enum ActionType
	{
		Settings = 0,
		MoreResources = 1,
	}
}
