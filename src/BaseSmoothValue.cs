/*
 * A number that moves smoothly to its target: shown as a whole number on _label and, on
 * _widgets, as their alpha. targetValue moves the value at _speed units a second (at once when
 * _speed is zero or less); ChangeFromTo runs it from one value to another over a time, in real
 * time so a paused game still fades.
 */
using System;
using System.Collections;
using UnityEngine;

public class BaseSmoothValue : MonoBehaviour
{
	[SerializeField]
	private float _speed;

	[SerializeField]
	private UILabel _label;

	[SerializeField]
	private string _format = "{0}";

	[SerializeField]
	private UIWidget[] _widgets;

	private float _value;
	private float _target;
	private bool _hasValue;
	private bool _changing;

	public float targetValue
	{
		set
		{
			_target = value;
			_changing = false;
			this.StopCoroutine<Vector3>(CoChangeFromTo);
			// The first value is shown as it is, without counting up from zero.
			if(!_hasValue || _speed <= 0 || !gameObject.activeInHierarchy)
			{
				SetValue(value);
			}
		}
	}

	public Coroutine ChangeFromTo(float from, float to, float time)
	{
		_target = to;
		return this.RestartCoroutine(CoChangeFromTo, new Vector3(from, to, time));
	}

	IEnumerator CoChangeFromTo(Vector3 fromToTime)
	{
		float from = fromToTime.x;
		float to = fromToTime.y;
		float time = fromToTime.z;

		_changing = true;
		float start = Time.realtimeSinceStartup;
		SetValue(from);
		while(Time.realtimeSinceStartup - start < time)
		{
			yield return null;
			SetValue(Mathf.Lerp(from, to, (Time.realtimeSinceStartup - start) / time));
		}
		SetValue(to);
		_changing = false;
	}

	void Update()
	{
		if(_changing || _value == _target) return;

		SetValue(Mathf.MoveTowards(_value, _target, _speed * Time.deltaTime));
	}

	void SetValue(float value)
	{
		_value = value;
		_hasValue = true;

		if(_label != null)
		{
			_label.text = string.Format(_format, Mathf.RoundToInt(value));
		}

		if(_widgets != null)
		{
			foreach(UIWidget widget in _widgets)
			{
				Color color = widget.color;
				color.a = Mathf.Clamp01(value);
				widget.color = color;
			}
		}
	}
}
