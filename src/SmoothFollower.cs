using UnityEngine;

/// <summary>
/// Eases a position toward a moving target: each update closes the gap by the share of
/// smoothingTime that passed, so the lag stays about smoothingTime.
/// </summary>
public class SmoothFollower
{
	readonly float _smoothingTime;
	Vector3 _position;

	public SmoothFollower(float smoothingTime)
	{
		_smoothingTime = smoothingTime;
	}

	public void Reset(Vector3 position)
	{
		_position = position;
	}

	public Vector3 Update(Vector3 target, float deltaTime)
	{
		float k = _smoothingTime > 0f ? Mathf.Clamp01(deltaTime / _smoothingTime) : 1f;
		_position = _position + (target - _position) * k;
		return _position;
	}
}
