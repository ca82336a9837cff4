/// <summary>
/// A good paired with its count, held in two public fields.
/// </summary>
public class MapGoodItem
{
	public GoodInfo good;
	public int count;
}
