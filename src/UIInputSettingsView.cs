/*
 * A toggle view for tilt control. It shows the active or the inactive root to match
 * InputSettings.accelEnabled, and flips that setting when ChangeEnable is called. Each state it
 * shows is reported to analytics.
 */
using UnityEngine;

public class UIInputSettingsView : MonoBehaviour
{
	[SerializeField]
	GameObject _activeRoot;

	[SerializeField]
	GameObject _inactiveRoot;

	void Start()
	{
		// Start applies the current state once, which also sends an analytics event without any
		// user action.
		OnAccelEnableChanged(InputSettings.accelEnabled);
	}

	void OnEnable()
	{
		// Listens only while enabled, so a change made while disabled is shown only at the next
		// Start or event.
		Messenger.AddListener<bool>(InputSettings.EventType.AccelEnableChanged, OnAccelEnableChanged);
	}

	void OnDisable()
	{
		Messenger.RemoveListener<bool>(InputSettings.EventType.AccelEnableChanged, OnAccelEnableChanged);
	}

	void OnAccelEnableChanged(bool enable)
	{
		GameObjectUtils.ChangeActive(_activeRoot, enable);
		GameObjectUtils.ChangeActive(_inactiveRoot, !enable);
		string label = enable ? "Tilt On" : "Tilt Off";
		AnalyticsHelper.FireGoogleAnalyticEvent(new GAClick()
		{
			action = GAClick.ActionType.Settings,
			label = label
		});
	}

	void ChangeEnable()
	{
		InputSettings.accelEnabled = !InputSettings.accelEnabled;
	}
}
