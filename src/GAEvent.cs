/*
 * An analytics event: its kind is the subclass (the category) and its action, with an optional
 * label and value. ToString gives "category:action:label:value" for the services' logs.
 */

public class GAEvent
{
	public string label;
	public int value;

	public virtual string category { get { return GetType().Name; } }
	public virtual string actionName { get { return string.Empty; } }

	public override string ToString()
	{
		return category + ":" + actionName + ":" + label + ":" + value;
	}
}
