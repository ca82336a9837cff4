/*
 * Describes one resolution variant of the UI assets. The current variant is the registered one
 * with the greatest screenHeight that the screen supports.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UILodInfo : Asset {
    public bool isDefault;
    public string resourceCode;
    public int screenHeight;

    /// <summary>
    /// A variant counts as supported when the screen is at least its screenHeight tall; an
    /// isDefault variant counts as supported at any height.
    /// </summary>
    public bool supported {
        get { return Screen.height >= this.screenHeight || this.isDefault; }
    }

    public static UILodInfo GetCurrentLod() {
        UILodInfo currentLod = ClrUnityUtils.MaxElement(GetSupportedLods(), (UILodInfo l) => l.screenHeight);
        Debug.LogWarning("CurrentLod: " + currentLod);

        return currentLod;
    }

    public static IEnumerable<UILodInfo> GetSupportedLods() {
        return ClrUnityUtils.Where(Assets.GetItems<UILodInfo>(), (UILodInfo l) => l.supported);
    }
}
