/// <summary>
/// Gives count of a resource, e.g. the reward for sharing.
/// </summary>
public class ActionRewardInfo : ActionInfo
{
	public GameResourceInfo resource;
	public int count;

	protected override void OnInvoke()
	{
		resource.now += count;
	}
}
