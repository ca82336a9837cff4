/*
 * A frame shown through UI. BeforeShow and BeforeHide play its show and hide animation: an
 * optional smooth value (the frame's alpha) going from 0 to 1 or back. Hide closes the frame; the
 * frame's buttons send messages that end in it.
 */
using System;
using System.Collections;
using UnityEngine;

public class UIFrame : MonoBehaviour
{
	[SerializeField]
	private BaseSmoothValue _smoothValue;

	[SerializeField]
	private float _showTime = 0.25f;

	[SerializeField]
	private float _hideTime = 0.25f;

	public Coroutine BeforeShow()
	{
		return StartCoroutine(CoChange(0.0f, 1.0f, _showTime));
	}

	public Coroutine BeforeHide()
	{
		return StartCoroutine(CoChange(1.0f, 0.0f, _hideTime));
	}

	IEnumerator CoChange(float from, float to, float time)
	{
		if(_smoothValue == null) yield break;

		yield return _smoothValue.ChangeFromTo(from, to, time);
	}

	/// <summary>
	/// Closes this frame: it leaves the UI stack and the frame below it is shown again.
	/// </summary>
	public void Hide()
	{
		UI.instance.Hide(this, false);
	}
}
