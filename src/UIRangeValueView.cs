/*
 * Shows a value inside a range: the slider at the value's place between min and max, and the
 * label as "value/max" (or _format with {0} value, {1} max, {2} min).
 */
using System;
using UnityEngine;

public class UIRangeValueView : MonoBehaviour
{
	[SerializeField]
	private UISlider _slider;

	[SerializeField]
	private UILabel _label;

	[SerializeField]
	private string _format = "{0}/{1}";

	public void SetValues(float min, float max, float value)
	{
		if(_slider != null)
		{
			_slider.sliderValue = max > min ? Mathf.Clamp01((value - min) / (max - min)) : 1.0f;
		}

		if(_label != null)
		{
			_label.text = string.Format(_format, Mathf.RoundToInt(value), Mathf.RoundToInt(max), Mathf.RoundToInt(min));
		}
	}
}
