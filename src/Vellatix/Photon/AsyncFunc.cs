/*
 * Guards a single pending asynchronous operation: Start marks it running and stores the callback,
 * AddListner attaches more callbacks while it runs, and Finish delivers one result to all of them.
 */
using System;
using UnityEngine;

namespace Vellatix.Photon
{
	public class AsyncFunc<TResult>
	{
		private event Action<TResult> _callback;

		public bool executed { get; private set; }

		public bool Start(Action<TResult> callback)
		{
			if (executed)
			{
				Debug.LogError("Already executed");
				return false;
			}

			executed = true;
			_callback += callback;
			return true;
		}

		public bool Finish(TResult result)
		{
			if (!executed)
			{
				Debug.LogWarning("Not executed");
				return false;
			}

			// State is cleared before the callbacks run, so a callback can call Start again
			// without being rejected.
			var callback = _callback;
			_callback = null;
			executed = false;
			callback.SafeInvoke(result);
			
			return true;
		}

		public bool AddListner(Action<TResult> callback)
		{
			if (!executed)
			{
				Debug.LogWarning("Not executed");
				return false;
			}

			_callback += callback;
			return true;
		}
	}
}
