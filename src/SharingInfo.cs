/*
 * Asset for one sharing option: the platforms it supports and its reward, marked with DBPrefab for
 * SharingBase.
 */
using Vellatix;
using UnityEngine;

[DBPrefab(typeof(SharingBase))]
public class SharingInfo : Asset, IAppPlatformable
{
    public ImplementationAppPlatforms appPlatforms;
    public ActionRewardInfo reward;
#region IAppPlatformable implementation
    ImplementationAppPlatforms IAppPlatformable.platforms { get { return appPlatforms; } }
#endregion
}
