/*
 * A count picker that keeps an integer between minCount and maxCount in step with a slider and a
 * label. It reports each change, OK and Cancel by sending the named functions to receiver or to
 * itself. Plus, minus, slider and property changes all go through SetCount, which clamps the value
 * and notifies.
 */
using UnityEngine;

public class UICountView : MonoBehaviour
{
	public GameObject receiver;
	public string countFunction = "CountChange";
	public string okFunction = "Ok";
	public string cancelFunction = "Cancel";

	public int maxCount = 100;
	public int minCount;

	public object content;
	public GameObject owner;

	[SerializeField]
	UISlider _countGoodsSlider;

	[SerializeField]
	UILabel _countLabel;

	int _countNow;

	float _sliderValueNow;

	public int count
	{
		get
		{
			return _countNow;
		}
		set
		{
			SetCount(value);
		}
	}

	public void UpdateCount()
	{
		SetCount(_countNow);
	}

	void SetCount(int count)
	{
		// The value is clamped first. For example, with min 0 and max 100 a request of 120 stores
		// 100 and a slider value of 1.0.
		_countNow = Mathf.Clamp(count, minCount, maxCount);
		_sliderValueNow = CountToSlider(_countNow, minCount, maxCount);
		// The slider is written only when it maps to a different count, so a slider already on the
		// right count keeps its exact position.
		if (SliderToCount(_countGoodsSlider.sliderValue, minCount, maxCount) != _countNow)
		{
			_countGoodsSlider.sliderValue = _sliderValueNow;
		}
		if (_countLabel != null)
		{
			_countLabel.text = _countNow.ToString();
		}
		OnSetCount(_countNow);
		GameObjectUtils.SendToReceiverOrSelf(gameObject, receiver, countFunction, this);
	}

	protected virtual void OnSetCount(int count)
	{
	}

	void IncCount()
	{
		SetCount(_countNow + 1);
	}

	void DecCount()
	{
		SetCount(_countNow - 1);
	}

	void OnSliderChange(float v)
	{
		// Moves under 0.01 from the last set position are ignored, as are moves that round to the
		// current count.
		if (Mathf.Abs(_sliderValueNow - v) < 0.01f)
		{
			return;
		}
		int cnt = SliderToCount(v, minCount, maxCount);
		if (cnt == _countNow)
		{
			return;
		}
		SetCount(cnt);
	}

	static int SliderToCount(float sliderValue, int min, int max)
	{
		// A max of zero or less gives count 0 here and slider 0 in CountToSlider.
		if (max <= 0)
		{
			return 0;
		}
		// For example, slider 0.37 with min 0 and max 10 gives RoundToInt(3.7) = 4.
		return Mathf.Clamp(Mathf.RoundToInt(sliderValue * (max - min) + min), min, max);
	}

	static float CountToSlider(int count, int min, int max)
	{
		if (max <= 0)
		{
			return 0;
		}
		return Mathf.Clamp01((float)(count - min) / (float)(max - min));
	}

	void Ok()
	{
		GameObjectUtils.SendToReceiverOrSelf(gameObject, receiver, okFunction, this);
	}

	void Cancel()
	{
		GameObjectUtils.SendToReceiverOrSelf(gameObject, receiver, cancelFunction, this);
	}
}
