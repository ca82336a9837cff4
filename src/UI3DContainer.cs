/*
 * Keeps a UI element over a point of the world: every frame the point goes through the world
 * camera to the screen and back through the UI camera (the camera above this object, as in
 * NGUI's hierarchy, when none is set).
 */
using System;
using UnityEngine;

public class UI3DContainer : MonoBehaviour
{
	[SerializeField]
	private Camera _worldCamera;

	[SerializeField]
	private Camera _uiCamera;

	private Vector3 _target;
	private bool _hasTarget;

	public void SetTarget(Vector3 position)
	{
		_target = position;
		_hasTarget = true;
		UpdatePosition();
	}

	void LateUpdate()
	{
		if(_hasTarget)
		{
			UpdatePosition();
		}
	}

	void UpdatePosition()
	{
		Camera worldCamera = _worldCamera != null ? _worldCamera : Camera.main;
		Camera uiCamera = _uiCamera != null ? _uiCamera : this.GetParentComponent<Camera>();
		if(worldCamera == null || uiCamera == null) return;

		Vector3 screen = worldCamera.WorldToScreenPoint(_target);
		Vector3 position = uiCamera.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0));
		position.z = transform.position.z;
		transform.position = position;
	}
}
