/// <summary>
/// What MapWorld draws on a cell while it is in view: the item (null for none), its height offset
/// and its rotation around the vertical axis in degrees.
/// </summary>
public interface IMapCellGraphics
{
	CellItemInfo GetItem();
	int GetHeightOffset();
	int GetRotation();
}
