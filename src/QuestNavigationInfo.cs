/// <summary>
/// Navigation quest type, carrying its treasure-money event identifier.
/// </summary>
public class QuestNavigationInfo : QuestInfo
{
    public enum EventType
    {
        GetMoneyFromTreasures,
    }
}
