/*
 * Asset describing one social platform, with its app platforms exposed through IAppPlatformable.
 */
using Vellatix;
using UnityEngine;

public class SocialPlatformInfo : Asset, IAppPlatformable
{
    public ImplementationAppPlatforms appPlatforms;
#region IAppPlatformable implementation
    ImplementationAppPlatforms IAppPlatformable.platforms { get { return appPlatforms; } }
#endregion
}    
