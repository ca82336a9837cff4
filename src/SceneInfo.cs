/*
 * A scene: the level that Application.LoadLevel loads (its asset name unless _sceneName is set),
 * and whether it takes part in the saved scene stack (map and port do, battles do not).
 */
using System;
using UnityEngine;

public class SceneInfo : Asset
{
	[SerializeField]
	private string _sceneName;

	[SerializeField]
	private bool _stack;

	public string sceneName
	{
		get
		{
			return string.IsNullOrEmpty(_sceneName) ? name : _sceneName;
		}
	}

	public bool stack
	{
		get
		{
			return _stack;
		}
	}
}
