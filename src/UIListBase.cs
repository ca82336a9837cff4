/*
 * A list of entries cloned from _itemPrefab under _itemsRoot, one per item, placed _itemOffset
 * apart. Clones are reused when the list is rebuilt. When the selection changes, or an entry is
 * picked (even the selected one again), SelectedItemChanged(list) goes to _receiver, or up the
 * hierarchy from the list when no receiver is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIListBase : MonoBehaviour
{
	[SerializeField]
	private UIListItem _itemPrefab;

	[SerializeField]
	private Transform _itemsRoot;

	[SerializeField]
	private Vector3 _itemOffset = new Vector3(0, -100, 0);

	/// <summary>
	/// The scrolled content; resetting the position puts it back where it started.
	/// </summary>
	[SerializeField]
	private Transform _scrollRoot;

	[SerializeField]
	private GameObject _receiver;

	private readonly List<UIListItem> _items = new List<UIListItem>();
	private int _itemCount;
	private int _selectedIndex = -1;
	private bool _scrollStartSaved;
	private Vector3 _scrollStart;

	public object selectedItem
	{
		get
		{
			return _selectedIndex >= 0 ? _items[_selectedIndex].item : null;
		}
		set
		{
			int index = -1;
			for(int i = 0; i < _itemCount; ++i)
			{
				if(Equals(_items[i].item, value))
				{
					index = i;
					break;
				}
			}
			if(index != _selectedIndex)
			{
				SetSelectedIndex(index);
			}
		}
	}

	public void UpdateListImmediate(IEnumerable items, bool resetPosition = true, int selectedIndex = -1)
	{
		Transform root = _itemsRoot != null ? _itemsRoot : transform;

		int count = 0;
		foreach(object item in items)
		{
			if(count == _items.Count)
			{
				UIListItem clone = ObjectUtils.Clone(_itemPrefab);
				TransformUtils.ResetPRS(clone.transform, root);
				_items.Add(clone);
			}
			UIListItem view = _items[count];
			GameObjectUtils.ChangeActive(view.gameObject, true);
			view.transform.localPosition = _itemOffset * count;
			view.SetSelected(false);
			view.SetItem(this, item);
			++count;
		}
		_itemCount = count;

		// Clones beyond the items are kept hidden for the next rebuild.
		for(int i = count; i < _items.Count; ++i)
		{
			GameObjectUtils.ChangeActive(_items[i].gameObject, false);
		}

		if(resetPosition && _scrollRoot != null)
		{
			if(!_scrollStartSaved)
			{
				_scrollStart = _scrollRoot.localPosition;
				_scrollStartSaved = true;
			}
			_scrollRoot.localPosition = _scrollStart;
		}

		SetSelectedIndex(selectedIndex >= 0 && selectedIndex < count ? selectedIndex : -1);
	}

	/// <summary>
	/// Sent by an entry when the player picks it.
	/// </summary>
	public void OnItemSelect(UIListItem item)
	{
		int index = _items.IndexOf(item);
		if(index >= 0 && index < _itemCount)
		{
			SetSelectedIndex(index);
		}
	}

	void SetSelectedIndex(int index)
	{
		_selectedIndex = index;
		for(int i = 0; i < _itemCount; ++i)
		{
			_items[i].SetSelected(i == index);
		}

		if(_receiver != null)
		{
			_receiver.SendMessage("SelectedItemChanged", this, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			SendMessageUpwards("SelectedItemChanged", this, SendMessageOptions.DontRequireReceiver);
		}
	}
}
