/*
 * A splash notice (UIGame's splash queue): OnParams gets {text, header, time[, sprite asset]}, and
 * a tap on it (OnClick, or a button sending Skip) ends it early.
 */
using System;
using UnityEngine;

public class UIMessageSplash : MonoBehaviour
{
	[SerializeField]
	private UILabel _textLabel;

	[SerializeField]
	private UILabel _headerLabel;

	[SerializeField]
	private UISprite _sprite;

	private bool _skiped;

	public bool skiped
	{
		get
		{
			return _skiped;
		}
	}

	void OnParams(object[] args)
	{
		if(_textLabel != null)
		{
			_textLabel.text = (string)args[0];
		}
		if(_headerLabel != null)
		{
			_headerLabel.text = (string)args[1];
		}
		Asset asset = args.Length > 3 ? args[3] as Asset : null;
		if(_sprite != null && asset != null)
		{
			UIGameUtils.UpdateSpriteByAsset(_sprite, asset);
		}
	}

	void OnClick()
	{
		Skip();
	}

	void Skip()
	{
		_skiped = true;
	}
}
