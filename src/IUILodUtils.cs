/*
 * Loads a resolution-specific variant of an asset by adding the chosen variant's resourceCode to
 * the key.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public static class IUILodUtils {
    /// <summary>
    /// Takes the supported variant with the greatest screenHeight, or the lowest one if none is
    /// supported, and then loads "bg$hd" for key "bg" and resourceCode "hd".
    /// </summary>
    public static T LoadLod<T>(this IUILod asset, string key) where T : Object {
        UILodInfo maxLod = ClrUnityUtils.MaxElementOrDefault(ClrUnityUtils.Where(asset.lods,
                                      new Func<UILodInfo, bool>(l => l.supported)),
                                      (UILodInfo l) => l.screenHeight);

        if (maxLod == null) {
            maxLod = ClrUnityUtils.MinElement(asset.lods,
                                              (UILodInfo l) => l.screenHeight);
        }

        Asset lodAsset = (Asset) (object) asset;

        return lodAsset.Load<T>(key + "$" + maxLod.resourceCode);
    }
}
