/*
 * Shows one game resource's icon and amount, and refreshes when a ResourceCountChange event names
 * that resource. It can optionally hide both icon and amount when the amount is zero.
 */
using UnityEngine;

public class UIGameResourceView : MonoBehaviour
{
	[SerializeField]
	GameResourceInfo _resource;

	[SerializeField]
	UISprite _icon;

	[SerializeField]
	BaseSmoothValue _value;

	[SerializeField]
	bool _hideIfZero;

	/// <summary>
	/// Set once Start has run, so OnEnable refreshes only on later enables. The first refresh
	/// happens in Start, after a resource may have been assigned.
	/// </summary>
	bool _started = false;

	public void SetResource(GameResourceInfo resource)
	{
		_resource = resource;
		FullUpdateView();
	}

	private void Start()
	{
		if (_resource != null)
		{
			FullUpdateView();
		}
		_started = true;
	}

	void OnChangeCount(GameResourceInfo resource)
	{
		if (resource == _resource)
		{
			UpdateView();
		}
	}

	void FullUpdateView()
	{
		if (_icon != null)
		{
			UIGameUtils.UpdateSpriteByAsset(_icon, _resource);
		}
		UpdateView();
	}

	void UpdateView()
	{
		int amount = _resource.now;
		// The amount becomes the smooth value's target. When _hideIfZero is set and the amount is
		// zero or less, the icon and the value are hidden.
		_value.targetValue = amount;
		if (_hideIfZero)
		{
			if (_icon)
				GameObjectUtils.ChangeActive(_icon.gameObject, amount > 0);
			GameObjectUtils.ChangeActive(_value.gameObject, amount > 0);
		}
	}

	void OnEnable()
	{
		Messenger.AddListener<GameResourceInfo>(GameResourceInfo.EventType.ResourceCountChange, OnChangeCount);
		if (_started)
		{
			UpdateView();
		}
	}

	void OnDisable()
	{
		Messenger.RemoveListener<GameResourceInfo>(GameResourceInfo.EventType.ResourceCountChange, OnChangeCount);
	}
}
