/// <summary>
/// Action that, when invoked, replaces the player profile's ships with the configured ship list.
/// </summary>
public class ActionSetProfileShips : ActionInfo
{
    public ShipInfo[] ships;

    protected override void OnInvoke()
    {
        Profile.instance.SetShips(ships);
    }
}
