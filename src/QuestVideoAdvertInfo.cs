/// <summary>
/// Video advert quest type; its availability follows exactly the base quest rules.
/// </summary>
public class QuestVideoAdvertInfo : QuestInfo
{
    public override bool canPlay
    {
        get
        {
            return base.canPlay;
        }
    }
}
