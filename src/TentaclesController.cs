using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The sea monster's tentacles: from Run on they can stun for _stunnableTime (the ability's loop
/// ends as soon as they can't), then sink for _sinkTime and are destroyed.
/// </summary>
public class TentaclesController : MonoBehaviour
{
	[SerializeField]
	private float _stunnableTime = 3f;
	[SerializeField]
	private float _sinkTime = 1f;

	private bool _isStunnable;

	public bool isStunnable { get { return _isStunnable; } }

	public void Run()
	{
		StartCoroutine(CoRun());
	}

	private IEnumerator CoRun()
	{
		_isStunnable = true;
		yield return new WaitForSeconds(_stunnableTime);
		_isStunnable = false;
		yield return new WaitForSeconds(_sinkTime);
		Destroy(gameObject);
	}
}
