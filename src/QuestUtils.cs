/*
 * Extension helpers for quest relations. A quest's group is found by scanning every group asset.
 * Two quests can be compared by group. A quest's prev links can be walked recursively.
 */
using System.Collections.Generic;
using System.Linq;

public static class QuestUtils 
{
	public static QuestGroupInfo GetGroup(this QuestInfo quest)
	{
        return Assets.GetItems<QuestGroupInfo>().FirstOrDefault(g => g.quests.Contains(quest));
	}

	public static bool IsSameGroup(this QuestInfo quest1, QuestInfo quest2)
	{
		QuestGroupInfo group1 = quest1.GetGroup();
		QuestGroupInfo group2 = quest2.GetGroup();
		// Quests without a group never count as being in the same group, even as each other.
		return group1 != null && group1 == group2;
	}

	public static IEnumerable<QuestInfo> GetPrevQuests(this QuestInfo quest)
	{
		// Depth-first walk, direct prev first and then its ancestors. A quest reachable by two
		// paths is yielded more than once.
		foreach (var prev in quest.prev)
		{
			yield return prev;
			foreach (var q in prev.GetPrevQuests())
			{
				yield return q;
			}
		}
	}
}
