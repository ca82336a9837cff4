/*
 * Profile progress events.
 */

public class GAProfile : GAEvent
{
	public GAProfile.ActionType action;

	/// <summary>
	/// Uses the member's name, so ResourceEnded (2) logs as "ResourceEnded", not as its number.
	/// </summary>
	public override string actionName { get { return action.ToString(); } }

	public enum ActionType
	{
		LevelUp = 0,
		QuestComplete = 1,
		ResourceEnded = 2,
	}
}
