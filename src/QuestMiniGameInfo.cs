/// <summary>
/// Mini-game quest: the scene to load and its money and special-resource price.
/// </summary>
public class QuestMiniGameInfo : QuestInfo
{
    public SceneInfo scene;

    public int moneyPrice;

    public int specResPrice;
}
