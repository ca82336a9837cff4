/// <summary>
/// Keeps the map's ship out of cells: Map.GetBlock asks every one in the scene.
/// </summary>
public interface IBlocker
{
	bool GetBlock(int index);
}
