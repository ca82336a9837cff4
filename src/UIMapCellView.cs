/*
 * A cell's marker on the full map: its title and its sprite.
 */
using System;
using UnityEngine;

public class UIMapCellView : MonoBehaviour
{
	[SerializeField]
	private UILabel _title;

	[SerializeField]
	private UISprite _icon;

	public void SetCell(CellInfo cell)
	{
		if(_title != null)
		{
			_title.text = cell.GetTitle();
		}
		if(_icon != null)
		{
			UIGameUtils.UpdateSpriteByAsset(_icon, cell);
		}
	}
}
