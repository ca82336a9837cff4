/*
 * Opening battle quest. On play it resets the profile to the single start ship and refills battle
 * and travel resources before the base play runs. It logs when completed.
 */
using UnityEngine;

public class QuestFirstInfo : BattleInfo
{
    public ShipInfo startShip;
    public ShipInfo endShip;
    public SceneInfo scene;

    protected override void OnPlay ()
    {
        Profile profile = Profile.instance;

        profile.SetShips(new [] { startShip });
        profile.battleRes = profile.maxBattleRes;
        profile.travelRes = profile.maxTravelRes;

        base.OnPlay();
    }

    protected override void OnComplete()
    {
        Debug.Log("First quest completed!");
        base.OnComplete();
    }
}
