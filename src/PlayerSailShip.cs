/// <summary>
/// A ship of the player's fleet at sea: isPlayerShip is true for it, and its Target takes the
/// sail controller's player party.
/// </summary>
public class PlayerSailShip : SailShip
{
}
