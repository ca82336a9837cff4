/*
 * Creates one SharingBase instance per supported SharingInfo from that info's prefab and places
 * each under this object. GetSharing returns null for infos that are unsupported or unknown; Add
 * throws if the same info appears twice.
 */
using System.Collections.Generic;
using UnityEngine;
using Vellatix;

public class SharingManager : MonoBehaviour
{
    readonly Dictionary<SharingInfo, SharingBase> _sharings = new Dictionary<SharingInfo, SharingBase>();

    private void Awake()
    {
        _sharings.Values.SelectNotNull().ForEach(s => Destroy(s.gameObject));
        _sharings.Clear();
        foreach (var info in Assets.GetItems<SharingInfo>())
        {
            if (info.Supported())
            {
                var clone = AssetUtils.LoadPrefab(info).Clone();
                var script = clone.GetComponent<SharingBase>();
                TransformUtils.ResetPRS(script.transform, transform);
                _sharings.Add(info, script);
            }
        }
    }

    public SharingBase GetSharing(SharingInfo item)
    {
        return _sharings.GetValue(item, null);
    }
}
