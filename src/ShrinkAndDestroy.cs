using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Grows an object from nothing to its own scale (RunForward) or shrinks it back to nothing
/// (RunBackward) over _duration seconds; the flag destroys the object when that ends.
/// </summary>
public class ShrinkAndDestroy : MonoBehaviour
{
	[SerializeField]
	private float _duration = 1f;

	private Transform _transform;
	private Vector3 _scale;

	private void Awake()
	{
		_transform = transform;
		_scale = _transform.localScale;
	}

	public void RunForward(bool destroyAtEnd)
	{
		StopAllCoroutines();
		StartCoroutine(CoScale(Vector3.zero, _scale, destroyAtEnd));
	}

	public void RunBackward(bool destroyAtEnd)
	{
		StopAllCoroutines();
		StartCoroutine(CoScale(_transform.localScale, Vector3.zero, destroyAtEnd));
	}

	private IEnumerator CoScale(Vector3 from, Vector3 to, bool destroyAtEnd)
	{
		float time = 0f;
		_transform.localScale = from;
		while (time < _duration)
		{
			yield return null;
			time += Time.deltaTime;
			_transform.localScale = Vector3.Lerp(from, to, time / _duration);
		}
		_transform.localScale = to;
		if (destroyAtEnd)
		{
			Destroy(gameObject);
		}
	}
}
