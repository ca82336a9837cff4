/*
 * Wraps a Photon FriendInfo with a chat status that ChatMessenger sets from status updates. Online
 * and room flags come straight from the FriendInfo.
 */
using System;
using UnityEngine;

namespace Vellatix.Photon
{
	public class FriendPlayer
	{
		public static event Action<FriendPlayer> statusChanged;

		public readonly FriendInfo friendInfo;

		private int _status;

		public FriendPlayer(FriendInfo friendInfo)
		{
			this.friendInfo = friendInfo;
		}

		public int status
		{
			get { return _status; }
			set
			{
				_status = value;
				// Fires on every assignment, even when the value is unchanged, and the static
				// event receives the changed player.
				statusChanged.SafeInvoke(this);
			}
		}

		public bool isInRoom { get { return friendInfo.IsInRoom; } }
		public bool isOnLine { get { return friendInfo.IsOnline; } }

		public virtual string userName { get { return friendInfo.Name; } }
		/// <summary>
		/// ChatMessenger keys its friend dictionary by this value. It equals the name unless a
		/// subclass overrides it.
		/// </summary>
		public virtual string userId { get { return friendInfo.Name; } }
	}
}
