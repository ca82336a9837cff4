/// <summary>
/// A kind of trade good carried in cargo holds; its title, description and icon come from the
/// asset's texts and resources.
/// </summary>
public class GoodInfo : Asset
{
}
