using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The map's 3D world. It holds the root for views placed over cells (cellsViewRoot) and, while a
/// cell is in the camera's view, shows the item that the cell's graphics ask for (IMapCellGraphics,
/// as quest cells have), raised by its height offset and turned by its rotation.
/// </summary>
public class MapWorld : MonoBehaviour
{
	[SerializeField]
	private Transform _cellsViewRoot;

	private Dictionary<int, GameObject> _items = new Dictionary<int, GameObject>();

	/// <summary>
	/// Without a root set in the data, views go under the world itself.
	/// </summary>
	public Transform cellsViewRoot { get { return _cellsViewRoot != null ? _cellsViewRoot : transform; } }

	private void OnEnable()
	{
		Messenger.AddListener<int>(Map.EventType.ShowCell, OnShowCell);
		Messenger.AddListener<int>(Map.EventType.HideCell, OnHideCell);
	}

	private void OnDisable()
	{
		Messenger.RemoveListener<int>(Map.EventType.ShowCell, OnShowCell);
		Messenger.RemoveListener<int>(Map.EventType.HideCell, OnHideCell);
	}

	private void OnShowCell(int index)
	{
		OnHideCell(index);
		Map map = Map.instance;
		IMapCellGraphics graphics = map.mapInfo.GetCellInfo(index) as IMapCellGraphics;
		if (graphics == null)
		{
			return;
		}
		CellItemInfo item = graphics.GetItem();
		if (item == null)
		{
			return;
		}
		GameObject prefab = item.LoadPrefab();
		if (prefab == null)
		{
			return;
		}
		GameObject go = prefab.Clone();
		Transform t = go.transform;
		t.parent = transform;
		t.position = map.CellPosition(index) + Vector3.up * graphics.GetHeightOffset();
		t.rotation = Quaternion.Euler(0f, graphics.GetRotation(), 0f);
		_items[index] = go;
	}

	private void OnHideCell(int index)
	{
		GameObject go;
		if (_items.TryGetValue(index, out go))
		{
			_items.Remove(index);
			Destroy(go);
		}
	}
}
