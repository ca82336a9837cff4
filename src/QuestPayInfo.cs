/// <summary>
/// Quest completed by paying money and special resource; Storyline checks and deducts both.
/// </summary>
public class QuestPayInfo : QuestInfo
{
    public int payMoney;
    public int paySpecialResource;
}
