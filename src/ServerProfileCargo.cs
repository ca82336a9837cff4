/// <summary>
/// Pairs a good with a count; plain fields with no checks.
/// </summary>
public class ServerProfileCargo
{
	public GoodInfo goodInfo;
	public int count;
}
