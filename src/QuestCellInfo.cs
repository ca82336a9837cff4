/*
 * Map cell that holds quests and tells the map renderer, through IMapCellGraphics, what to draw
 * and how to place it. activeItem is returned only while at least one of the cell's quests can be
 * played. Otherwise, including when there are no quests, the cell shows no item.
 */
using System.Linq;

public class QuestCellInfo : CellInfo, IMapCellGraphics
{
	public QuestInfo[] quests;

    public CellItemInfo activeItem;
    public int heightOffset;
    public int rotation;

    public CellItemInfo GetItem()
    {
        if (ArrayUtils.IsNullOrEmpty(quests))
        {
            return null;
        }

        if (quests.Any(q => q.canPlay))
        {
            return activeItem;
        }

        return null;
    }

    public int GetHeightOffset()
    {
        return heightOffset;
    }

    public int GetRotation()
    {
        return rotation;
    }
}
