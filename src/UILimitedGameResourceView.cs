/*
 * Shows a bounded resource as an icon plus a range bar of its min, max and current amount,
 * refreshing on that resource's count-change events while enabled.
 */
using UnityEngine;

public class UILimitedGameResourceView : MonoBehaviour
{
	[SerializeField]
	LimitedGameResourceInfo _resource;

	[SerializeField]
	UISprite _icon;

	[SerializeField]
	UIRangeValueView _value;

	/// <summary>
	/// Set after Start, so OnEnable refreshes only when the view is enabled again. The first enable
	/// comes before Start, when a resource may not be assigned yet.
	/// </summary>
	bool _started = false;

	public void SetResource(LimitedGameResourceInfo resource)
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
		_value.SetValues(_resource.min, _resource.max, _resource.now);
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
