/*
 * The view of the loading frame that Storyline shows after a won quest (UIGame.ShowLoadingScreen):
 * the frame closes itself once the scene that is loading has come in, before that scene's objects
 * start and show their own frames, or at once when no scene is loading.
 */
using UnityEngine;

public class UILoadingView : MonoBehaviour
{
	void OnShow()
	{
		if (!Scenes.instance.sceneLoading)
		{
			GetComponent<UIFrame>().Hide();
		}
	}

	void OnLevelWasLoaded(int level)
	{
		GetComponent<UIFrame>().Hide();
	}
}
