/*
 * Level progression analytics: each completed quest is reported with the player's level and
 * experience at that moment.
 */

public static class LevelProgression
{
	public static void QuestCompleteProfileData(QuestInfo quest, int experience, int level)
	{
		AnalyticsHelper.FireFlurryEvent(new GAProfile()
		{
			action = GAProfile.ActionType.QuestComplete,
			label = quest.name + "/Level " + level,
			value = experience
		});
	}
}
