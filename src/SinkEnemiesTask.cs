using System.Linq;

/// <summary>
/// A battle's task: completed once no enemy of the player's side is left afloat (every enemy
/// Target has sunk), which wins the battle through SailQuestTasks.
/// </summary>
public class SinkEnemiesTask : GameTask
{
	public override void StartTask()
	{
	}

	public override bool IsCompleted()
	{
		Party player = SailController.instance != null ? SailController.instance.playerParty : Party.Player;
		return !Target.targets.Any(t => t.party != player && t.party != Party.None);
	}

	public override void FinishTask()
	{
	}
}
