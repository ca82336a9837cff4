/*
 * Entry points for analytics. Each Fire* raises the Messenger event of one analytics back end
 * (EventType) with the GAEvent as its argument; AnalyticsController subscribes the service
 * registered for that event type. With no controller the event reaches no one.
 */

public static class AnalyticsHelper
{
	public static void FireFlurryEvent(GAEvent e)
	{
		Messenger.Invoke<GAEvent>(EventType.Flurry, e);
	}

	public static void FireGoogleAnalyticEvent(GAEvent e)
	{
		Messenger.Invoke<GAEvent>(EventType.GoogleAnalytics, e);
	}

	public static void FireGameAnalyticsEvent(GAEvent e)
	{
		Messenger.Invoke<GAEvent>(EventType.GameAnalytics, e);
	}

	/// <summary>
	/// The player opened the store for more of a resource; the label tells which resource and the
	/// frame it was opened from.
	/// </summary>
	public static void FireMoreResourcesEvent(UI ui, string resourceName)
	{
		UIFrameInfo frame = ui != null ? ui.currentFrameInfo : null;
		FireGoogleAnalyticEvent(new GAClick()
		{
			action = GAClick.ActionType.MoreResources,
			label = resourceName + " from " + (frame != null ? frame.name : "none")
		});
	}

	/// <summary>
	/// After a spending at source, reports each of money and special resource that has run out
	/// and so needs replenishing.
	/// </summary>
	public static void CheckResourceReplenished(string source)
	{
		Profile profile = Profile.instance;
		if (profile.money <= 0)
		{
			FireGameAnalyticsEvent(new GAProfile() { action = GAProfile.ActionType.ResourceEnded, label = source + "/Money", value = profile.money });
		}
		if (profile.specRes <= 0)
		{
			FireGameAnalyticsEvent(new GAProfile() { action = GAProfile.ActionType.ResourceEnded, label = source + "/SpecRes", value = profile.specRes });
		}
	}

	/// <summary>
	/// A quest or quest group was completed; the player's balances at that moment go with it.
	/// </summary>
	public static void NotifyQuestComplete(string name, int specRes, int money)
	{
		FireGameAnalyticsEvent(new GAProfile() { action = GAProfile.ActionType.QuestComplete, label = name + "/Money", value = money });
		FireGameAnalyticsEvent(new GAProfile() { action = GAProfile.ActionType.QuestComplete, label = name + "/SpecRes", value = specRes });
	}

	/// <summary>
	/// The analytics back ends; each service answers to one of them (its eventType).
	/// </summary>
	public enum EventType
	{
		GoogleAnalytics,
		GameAnalytics,
		Flurry,
		AppsFlyer,
	}
}
