/*
 * Shows a level resource as a level number plus an experience bar for the current level's range,
 * and updates on count-change events while enabled.
 */
using UnityEngine;

public class UILevelGameResourceView : MonoBehaviour
{
	[SerializeField]
	LevelGameResourceInfo _resource;

	[SerializeField]
	UISprite _icon;

	[SerializeField]
	UIRangeValueView _expValue;

	[SerializeField]
	BaseSmoothValue _level;

	/// <summary>
	/// Lets OnEnable refresh only after Start has done the first full update.
	/// </summary>
	bool _started = false;

	public void SetResource(LevelGameResourceInfo resource)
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
		// Reacts to the level resource and also to its experience resource, because experience
		// changes move the bar.
		if (_resource != null && (resource == _resource || resource == _resource.expResource))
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
		_level.targetValue = _resource.level;
		// The bar receives the level's minimum and maximum experience and the current experience,
		// in that order.
		_expValue.SetValues(_resource.minExperiense, _resource.maxExperiense, _resource.experiense);
	}

	void OnEnable()
	{
		Messenger.AddListener<GameResourceInfo>(GameResourceInfo.EventType.ResourceCountChange, OnChangeCount);
		if (_started && _resource != null)
		{
			UpdateView();
		}
	}

	void OnDisable()
	{
		Messenger.RemoveListener<GameResourceInfo>(GameResourceInfo.EventType.ResourceCountChange, OnChangeCount);
	}
}
