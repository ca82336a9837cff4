/*
 * In-app purchase events.
 */

public class GAIAP : GAEvent
{
	public GAIAP.ActionType action;

	/// <summary>
	/// With Cheater set, the action part of ToString reads "Cheater".
	/// </summary>
	public override string actionName { get { return action.ToString(); } }

	public enum ActionType
	{
		Cheater = 0,
	}
}
