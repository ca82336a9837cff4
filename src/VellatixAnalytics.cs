/*
 * The game's own session statistics: a session is counted at each start and each resume of the
 * app. The count is kept in the global game data under "VellatixAnalytics".
 */
using System;
using UnityEngine;

public class VellatixAnalytics : MonoBehaviour
{
	private static VellatixAnalytics _instance;

	private int _sessions;

	public static VellatixAnalytics instance { get { return _instance; } }

	public int sessions { get { return _sessions; } }

	void Awake()
	{
		if (this.CheckGlobalInstance(ref _instance))
		{
			_sessions = RegistryGame.LoadGlobalGameData()["VellatixAnalytics"]["sessions"].int32;
		}
	}

	void Start()
	{
		AddSession();
	}

	void OnApplicationPause(bool pause)
	{
		if (!pause)
		{
			AddSession();
		}
	}

	void AddSession()
	{
		// Only the global instance counts, so a second copy does not count sessions twice.
		if (_instance != this)
		{
			return;
		}
		_sessions++;
		RegistryGame.LoadGlobalGameData()["VellatixAnalytics"]["sessions"].int32 = _sessions;
		RegistryGame.SaveGlobalData();
	}
}
