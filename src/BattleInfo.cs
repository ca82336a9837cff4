/// <summary>
/// Quest that is played as a battle, with its battle event identifiers and a flag that lets the
/// player continue after a defeat.
/// </summary>
public class BattleInfo : QuestInfo
{
    public enum EventType
    {
        ContinueBattle,
        SimpleBattleMoneyEarn,
        SocialBattleMoneyEarn,
    }

    public bool canContinueIfLose = true;
}
