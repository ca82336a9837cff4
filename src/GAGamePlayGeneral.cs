/*
 * General gameplay events.
 */

public class GAGamePlayGeneral : GAEvent
{
	public GAGamePlayGeneral.ActionType action;

	/// <summary>
	/// With action Social, ToString gives "GAGamePlayGeneral:Social:" followed by the label and the
	/// value.
	/// </summary>
	public override string actionName { get { return action.ToString(); } }

	public enum ActionType
	{
		Social = 0,
	}
}
