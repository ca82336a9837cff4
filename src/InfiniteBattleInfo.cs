/// <summary>
/// Бесконечный бой.
/// </summary>
public class InfiniteBattleInfo : BattleInfo
{
	/// <summary>
	/// Лучший счет в бесконечном бою. 
	/// </summary>
	public int bestScore
	{
		// Read and written straight through the quest's node under the key bestScores. Nothing
		// here keeps it at or above lastScore.
		get { return node["bestScores"].int32; }
		set { node["bestScores"].int32 = value; }
	}
	/// <summary>
	/// Последний счет в бесконечном бою.
	/// </summary>
	public int lastScore
	{
		// Kept under lastScores in the same node, separate from bestScore.
		get { return node["lastScores"].int32; }
		set { node["lastScores"].int32 = value; }
	}
	/// <summary>
	/// Таблица лидеров для бесконечного боя.
	/// </summary>
	public LeaderboardInfo leaderboard;
}
