/// <summary>
/// Pairs an ability with a flag telling whether it is unlocked.
/// </summary>
public class ServerProfileAbility
{
	public AAbility ability;
	public bool isUnlock;
}
