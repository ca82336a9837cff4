using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class Storyline
{
	/// <summary>
	/// Rebuilds a quest group after one of its quests was won, in place of a port load (see
	/// CoCompleteQuest). The group's quests that are still None and can now be played are activated:
	/// first those that follow the won quest's own prev quests (prevs: its alternatives), then the
	/// others, each in treeHeight order, so the first one shown by default takes over the view. Then
	/// the shown quest is checked again, the map is loaded (QuestGroupInfo.noCells only skips the
	/// port-building step, which is not this one) and the profile is saved as it is there.
	/// </summary>
	IEnumerator C_CreateQuestGroup(QuestGroupInfo group, List<QuestInfo> prevs)
	{
		var quests = new List<QuestInfo>(group.quests);
		quests.Sort((a, b) =>
		{
			var byPrev = FollowsAny(a, prevs).CompareTo(FollowsAny(b, prevs));
			return byPrev != 0 ? -byPrev : a.treeHeight.CompareTo(b.treeHeight);
		});

		foreach (var quest in quests)
		{
			if (quest.state == QuestState.None && quest.canPlay)
			{
				quest.Activate();
			}
		}

		UpdateActiveQuest();

		yield return ScenesGame.instance.LoadMap();
		Profile.instance.Save();
	}

	static bool FollowsAny(QuestInfo quest, List<QuestInfo> prevs)
	{
		foreach (var p in quest.prev)
		{
			if (prevs.Contains(p))
			{
				return true;
			}
		}
		return false;
	}
}
