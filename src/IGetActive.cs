/// <summary>
/// Returns a bool active state for the ObjectActive it is asked about.
/// </summary>
public interface IGetActive
{
	bool GetActive(ObjectActive objActive);
}
