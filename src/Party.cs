/// <summary>
/// Side of a Target in a sea battle. Targets of two different sides are enemies; None sides with
/// nobody and fights nobody.
/// </summary>
public enum Party
{
	None = 0,
	Player = 1,
	Enemy = 2,
}
