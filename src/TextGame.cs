/*
 * The game's messages, each built from a localized key (see the language assets under
 * Resources/DB/Languages) with its arguments. Asset names in messages are their captions; money and
 * the special resource are named by the captions of the profile's resource assets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vellatix;

public static class TextGame
{
	public static string AchievmentUnlocked(AAchievment achievment) { return "text_achievment_unlocked".Localize(achievment.caption); }
	public static string AnotherProfilesNotFound() { return "text_another_profiles_not_found".Localize(); }
	public static string ServerEventsGiftSpecialResoutce(int amount) { return "text_server_events_gift".Localize(amount, SpecialCaption()); }
	public static string ServerEventsGiftMoneyResoutce(int amount) { return "text_server_events_gift".Localize(amount, MoneyCaption()); }
	public static string ServerEventsBattle(int amount, string names) { return "text_server_events_battle".Localize(amount, names, MoneyCaption()); }
	public static string NeedBattleRes(int amount) { return "text_need_battle_res".Localize(amount); }
	public static string NeedMoreMoney(int amount) { return "text_need_more".Localize(amount, MoneyCaption()); }
	public static string NeedMoreSpecialResource(int amount) { return "text_need_more".Localize(amount, SpecialCaption()); }
	public static string QuestComplete(string caption) { return "text_quest_complete".Localize(caption); }
	public static string LevelUp(int skillPoints) { return "text_level_up".Localize(skillPoints); }
	public static string AbilityUnlock(AAbility ability) { return "text_ability_unlock".Localize(ability.caption); }
	public static string NoMoreBattleResource(PortCellInfo lastVisitedPort) { return "text_no_more_battle_resource".Localize(PortCaption(lastVisitedPort)); }
	public static string NoMoreTravelResource(PortCellInfo lastVisitedPort) { return "text_no_more_travel_resource".Localize(PortCaption(lastVisitedPort)); }
	public static string MapExit() { return "text_map_exit".Localize(); }
	public static string LockInfiniteBattleByQuests(IEnumerable<QuestInfo> quests) { return "text_lock_infinite_battle".Localize(QuestCaptions(quests)); }
	public static string LockMultiplayerByQuests(IEnumerable<QuestInfo> quests) { return "text_lock_multiplayer".Localize(QuestCaptions(quests)); }

	/// <summary>
	/// The captions of the profile's money and special resource assets.
	/// </summary>
	static string MoneyCaption()
	{
		return Profile.instance.moneyGameResource.caption;
	}

	static string SpecialCaption()
	{
		return Profile.instance.specGameResource.caption;
	}

	/// <summary>
	/// No port visited yet reads as the localized "text_port_unknown".
	/// </summary>
	static string PortCaption(PortCellInfo port)
	{
		return port != null ? port.caption : "text_port_unknown".Localize();
	}

	/// <summary>
	/// Captions joined by ", ".
	/// </summary>
	static string QuestCaptions(IEnumerable<QuestInfo> quests)
	{
		var captions = new List<string>();
		if(quests != null)
		{
			foreach(var quest in quests)
			{
				if(quest != null) captions.Add(quest.caption);
			}
		}
		return string.Join(", ", captions.ToArray());
	}
}
