/// <summary>
/// A hold that goods can be put into.
/// </summary>
public interface ICargo
{
	int GetEmptySpace();

	/// <summary>
	/// Stores as much of count as fits and returns the amount stored.
	/// </summary>
	int Add(GoodInfo good, int count);
}
