/// <summary>
/// A map cell that holds something (a port, quests); listed in MapInfo.
/// </summary>
public class CellInfo : MapObjectInfo
{
}
