/*
 * Loads a resolution-specific variant of an asset by adding the chosen variant's resourceCode to
 * the key.
 */
using UnityEngine;
using Object = UnityEngine.Object;

public static class IUILodUtils {
    /// <summary>
    /// Takes the supported variant with the greatest screenHeight, or the lowest one if none is
    /// supported, and then loads "bg$hd" for key "bg" and resourceCode "hd".
    /// </summary>
    public static T LoadLod<T>(this IUILod asset, string key) where T : Object {
        UILodInfo maxLod = asset.lods.Where(l => l.supported).MaxElementOrDefault(l => l.screenHeight);

        if (maxLod == null) {
            maxLod = asset.lods.MinElement(l => l.screenHeight);
        }

        Asset lodAsset = (Asset) asset;

        return lodAsset.Load<T>(key + "$" + maxLod.resourceCode);
    }
}
