/*
 * A chat message that serializes itself to and from a Hash. Fixed header fields are stored at the
 * top level, and the subclass payload goes under a "data" child through the EncodeData and
 * DecodeData hooks. The type field holds the concrete class name, which the receiver uses to pick
 * the class it instantiates.
 */
using System;
using UnityEngine;

namespace Vellatix.Photon
{
	public class ChatMessage : ICodingJsonHash, IDecodingJsonHash
	{
		public string guid;
		public string type;
		public string sender;
		public string receiver;
		public double createTime;
		public float lifeLength;
		/// <summary>
		/// Local flag only; Encode and Decode do not carry it.
		/// </summary>
		public bool viewed;

		public bool isAlive
		{
			// With createTime 100 and lifeLength 30, the message is alive until PhotonNetwork.time
			// reaches 130, and timeLeft at time 120 is 10.
			get { return PhotonNetwork.time <= createTime + lifeLength; }
		}
		
		public double timeLeft
		{
			get { return createTime + lifeLength - PhotonNetwork.time; }
		}
		
		public bool isFromLocal
		{
			get { return sender == PhotonNetwork.playerName; }
		}
		
		public bool isToLocal
		{
			get { return receiver == PhotonNetwork.playerName; }
		}

		
		private Hash _data;
		

		public void Decode(Hash hash)
		{
			hash.TryGet("guid", out guid);
			hash.TryGet("sender", out sender);
			hash.TryGet("receiver", out receiver);
			hash.TryGet("createTime", out createTime);
			hash.TryGet("lifeLength", out lifeLength);
			hash.TryGet("type", out type);
			
			// The data child is read before DecodeData runs, so subclasses see only their own
			// payload.
			_data = hash.GetChild("data", true);
			DecodeData(_data);
		}

		protected virtual void DecodeData(Hash data)
		{
		}
		
		
		
		public void Encode(Hash hash)
		{
			hash.Set("guid", guid);
			hash.Set("type", type);
			hash.Set("sender", sender);
			hash.Set("receiver", receiver);
			hash.Set("createTime", createTime);
			hash.Set("lifeLength", lifeLength);

			// A fresh Hash is built on every Encode, so the payload reflects the subclass fields
			// at the moment of encoding.
			_data = new Hash();
			EncodeData(_data);
			
			hash.Set("data", _data);
		}

		protected virtual void EncodeData(Hash data)
		{
		}

		
		
		public static T Create<T>(string receiver, float lifeTime) where T : ChatMessage, new()
		{
			var result = new T
			{
				guid = Guid.NewGuid().ToString(),
				type = typeof(T).FullName,
				sender = PhotonNetwork.playerName,
				receiver = receiver,
				createTime = PhotonNetwork.time,
				lifeLength = lifeTime
			};

			return result;
		}
	}
}
