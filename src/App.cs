/*
 * Application state: the game pause (time stopped, Time.timeScale 0) and internet access as the
 * network monitor (AppNetwork) last found it. App starts that monitor.
 */
using System;
using UnityEngine;
using Vellatix.Photon;

public class App : MonoBehaviour
{
	private static App _instance;

	public static App instance
	{
		get
		{
			return _instance;
		}
	}

	public bool pause
	{
		get
		{
			return Time.timeScale <= 0;
		}
	}

	public bool hasInternet
	{
		get
		{
			AppNetwork network = AppNetwork.instance;
			return network != null && network.connected;
		}
	}

	void Awake()
	{
		this.CheckGlobalInstance(ref _instance);
	}

	void Start()
	{
		AppNetwork network = AppNetwork.instance;
		if(network != null && !network.updating)
		{
			network.StartUpdate();
		}
	}

	public void Unpause()
	{
		Time.timeScale = 1.0f;
	}
}
