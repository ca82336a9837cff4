/*
 * One entry of a UIListBase. The list hands it its item and calls UpdateItem, which subclasses
 * override to draw it. The entry's button sends Select, which makes it the list's selected entry;
 * _selectedRoot, when set, shows while it is selected.
 */
using System;
using UnityEngine;

public class UIListItem : MonoBehaviour
{
	[SerializeField]
	private GameObject _selectedRoot;

	private UIListBase _list;
	private object _item;

	public object item
	{
		get
		{
			return _item;
		}
	}

	/// <summary>
	/// Called by the list when it gives this entry an item.
	/// </summary>
	public void SetItem(UIListBase list, object item)
	{
		_list = list;
		_item = item;
		UpdateItem();
	}

	public void SetSelected(bool selected)
	{
		if(_selectedRoot != null)
		{
			GameObjectUtils.ChangeActive(_selectedRoot, selected);
		}
	}

	protected virtual void UpdateItem()
	{
	}

	void Select()
	{
		if(_list != null)
		{
			_list.OnItemSelect(this);
		}
	}
}
