/// <summary>
/// An action configured on a quest (activate or complete actions) or elsewhere; subclasses say what
/// it does in OnInvoke.
/// </summary>
public class ActionInfo : Asset
{
	/// <summary>
	/// Runs the action.
	/// </summary>
	public void Inoke()
	{
		OnInvoke();
	}

	protected virtual void OnInvoke()
	{
		// nop
	}
}
