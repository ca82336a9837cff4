public enum QuestState
{
	None = 0,
	Active = 1,
	Completed = 2,
	/// <summary>
	/// Another name for None (not yet activated), as ProfileSynchronizer calls it.
	/// </summary>
	Undone = None,
}
