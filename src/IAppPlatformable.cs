/// <summary>
/// Exposes the platform flags that IAppPlatformableUtils.Supported checks against the running
/// platform.
/// </summary>
public interface IAppPlatformable
{
	ImplementationAppPlatforms platforms { get; }
}
