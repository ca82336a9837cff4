using System;
using UnityEngine;

/// <summary>
/// A tornado that, once run, follows its target over the sea (at most _speed units per second)
/// and spins. It stays where it is when the target is gone.
/// </summary>
public class TornadoScript : MonoBehaviour
{
	[SerializeField]
	private float _speed = 20f;
	/// <summary>
	/// Degrees per second around the vertical axis.
	/// </summary>
	[SerializeField]
	private float _spinSpeed = 360f;

	private Transform _target;
	private bool _running;

	public Transform target { set { _target = value; } }

	public void Run()
	{
		_running = true;
	}

	private void Update()
	{
		if (!_running)
		{
			return;
		}
		Transform t = transform;
		if (_target != null)
		{
			Vector3 goal = _target.position;
			goal.y = t.position.y;
			t.position = Vector3.MoveTowards(t.position, goal, _speed * Time.deltaTime);
		}
		t.Rotate(new Vector3(0f, _spinSpeed * Time.deltaTime, 0f));
	}
}
