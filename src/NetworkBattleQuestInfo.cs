/// <summary>
/// A quest played as a network battle: Storyline opens the network battle frame for it.
/// </summary>
public class NetworkBattleQuestInfo : QuestInfo
{
}
