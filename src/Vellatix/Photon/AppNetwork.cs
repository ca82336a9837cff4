/*
 * Tracks whether the device can reach the network by pinging an address from GameSettings in a
 * repeating coroutine and raising static events when reachability changes. StartUpdate launches
 * the loop, and StopUpdate stops it and clears every flag. Each cycle marks the component as
 * waiting, awaits the ping or the timeout, records the result and then pauses before the next
 * ping.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Vellatix.Photon
{
	public class AppNetwork : MonoBehaviour
	{
		private static string PingAddress { get { return GameSettings.Get("pingAddress", "8.8.8.8"); } }
		
		/// <summary>
		/// Raised on the first check that succeeds, and again each time a failed state turns
		/// successful.
		/// </summary>
		public static event Action connectedNetwork;
		public static event Action disconnectedNetwork;

		[SerializeField]
		private float _updateTime;
		[SerializeField]
		private float _timeout;
		
		private bool _updating;
		private bool _connected;
		private bool _waiting;
		private bool _started;
		
		public bool connected { get { return _connected; } }
		public bool waiting { get { return _waiting; } }
		public bool started { get { return _started; } }
		public bool updating { get { return _updating; } }


		private static AppNetwork _instance;
		public static AppNetwork instance { get { return _instance; } }

		
		
		private void Awake()
		{
			this.CheckGlobalInstance(ref _instance);
		}

		public void StartUpdate()
		{
			_updating = true;
			// RestartCoroutine is used so that calling StartUpdate twice does not leave two ping
			// loops running.
			this.RestartCoroutine(C_UpdateNetworkState);
		}

		public void StopUpdate()
		{
			this.StopCoroutine(C_UpdateNetworkState);
			// Clearing _started means the first check after a restart always raises an event, even
			// if the state has not changed.
			_started = false;
			_connected = false;
			_waiting = false;
			_updating = false;
		}
		
		
		private IEnumerator C_UpdateNetworkState()
		{
			while (true)
			{
				_waiting = true;

				var ping = new Ping(PingAddress);
				// The timeout is measured in scaled game time, so it stretches or shrinks with
				// Time.timeScale, while the pause below uses real time.
				var timeout = Time.time + _timeout;
				while (!ping.isDone && Time.time < timeout)
				{
					yield return 0;
				}

				// A ping that has not finished before the timeout counts as disconnected.
				SetState(ping.isDone);
				ping.DestroyPing();
				_waiting = false;

				var nextUpdateTime = Time.realtimeSinceStartup + _updateTime;
				while (Time.realtimeSinceStartup < nextUpdateTime)
				{
					yield return 0;
				}
			}
		}

		private void SetState(bool connected)
		{
			// Events fire only on the first result or on a change. For example, connected,
			// connected, then disconnected raises connectedNetwork once and disconnectedNetwork
			// once.
			if (_started && _connected == connected) return;
			
			_started = true;
			_connected = connected;

			if (_connected)
			{
				connectedNetwork.SafeInvoke();
			}
			else
			{
				disconnectedNetwork.SafeInvoke();
			}
		}
	}
	
	
}
