/// <summary>
/// Plain data holder that pairs an ActorInfo with a string key.
/// </summary>
public class DialogMessage
{
	public ActorInfo actor;
	public string key;
}
