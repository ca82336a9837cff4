/*
 * A frame: its prefab is the asset's "prefab" resource (AssetUtils.LoadPrefab), shown on its
 * layer (the UI's default layer when none is set).
 */
using System;
using UnityEngine;

public class UIFrameInfo : Asset
{
	[SerializeField]
	private UILayerInfo _layer;

	public UILayerInfo layer
	{
		get
		{
			return _layer;
		}
	}
}
