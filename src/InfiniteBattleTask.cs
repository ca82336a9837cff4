/// <summary>
/// The task of an infinite battle: it sends Start when it starts and never completes, so the
/// battle goes on until the player's fleet is lost.
/// </summary>
public class InfiniteBattleTask : GameTask
{
	public enum EventType
	{
		Start = 0,
	}

	public override void StartTask()
	{
		Messenger.Invoke(EventType.Start);
	}

	public override bool IsCompleted()
	{
		return false;
	}

	public override void FinishTask()
	{
	}
}
