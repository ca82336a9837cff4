/*
 * A toggle view for music that shows the active or the inactive root to match Music.Enabled. It
 * flips that setting when ChangeEnable is called and reports each shown state to analytics.
 */
using UnityEngine;

public class UIMusicView :  MonoBehaviour
{
	[SerializeField]
	GameObject _activeRoot;

	[SerializeField]
	GameObject _inactiveRoot;

	void Start()
	{
		// Applies the current state once at start, which also fires an analytics event.
		OnMusicEnableChanged(Music.Enabled);
	}

	void OnEnable()
	{
		Messenger.AddListener<bool>(Music.EventType.MusicEnableChanged, OnMusicEnableChanged);
	}

	void OnDisable()
	{
		Messenger.RemoveListener<bool>(Music.EventType.MusicEnableChanged, OnMusicEnableChanged);
	}

	void OnMusicEnableChanged(bool enable)
	{
		GameObjectUtils.ChangeActive(_activeRoot, enable);
		GameObjectUtils.ChangeActive(_inactiveRoot, !enable);
		// The same settings action is used for both labels, so only the label tells on from off.
		string label = enable ? "Music On" : "Music Off";
		AnalyticsHelper.FireGoogleAnalyticEvent(new GAClick()
		{
			action = GAClick.ActionType.Settings,
			label = label    
		});
	}

	void ChangeEnable()
	{
		Music.Enabled = !Music.Enabled;
	}
}
