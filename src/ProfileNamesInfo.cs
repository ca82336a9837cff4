/// <summary>
/// One word list for generated player names; Profile takes a random word from each list, lists
/// ordered by asset name.
/// </summary>
public class ProfileNamesInfo : Asset
{
	public string[] names;
}
