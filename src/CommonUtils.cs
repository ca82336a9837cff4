using System;

/// <summary>
/// Invokes a delegate only when it is set.
/// </summary>
public static class CommonUtils
{
	public static void SafeInvoke(this Action action)
	{
		if (action != null)
		{
			action();
		}
	}

	public static void SafeInvoke<T>(this Action<T> action, T arg)
	{
		if (action != null)
		{
			action(arg);
		}
	}
}
