/// <summary>
/// Graphics item shown on a map cell (QuestCellInfo.activeItem); its prefab is loaded through
/// AssetUtils.LoadPrefab.
/// </summary>
public class CellItemInfo : Asset
{
}
