/*
 * Shows the configured UI frame through UI.instance when the chosen key is pressed, or when Show
 * is called.
 */
using UnityEngine;

using System;

using P31;

using Object = UnityEngine.Object;

public class TestShowUIFrame : MonoBehaviour
{
	public UIFrameInfo	frameInfo;
	public KeyCode		keyCode;

	void Update()
	{
		if(Input.GetKeyDown(keyCode))
		{
			Show();
		}
	}

	public void Show()
	{
		UI.instance.Show(frameInfo);
	}
}
