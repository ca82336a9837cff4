// The host program's part of the start (stand-in for Unity's player): runs the game server
// stand-in on a free loopback port (with the profiles and events of the state file, when one is
// named and exists), points the game at it through the "GameSettings" text resource, and creates
// the first scene's objects from the prefabs under Resources/Boot.
using System.IO;
using ServerStandIn;
using UnityEngine;

namespace Host
{
	public static class GameHost
	{
		static GameServerHost _server;

		/// <summary>The server stand-in's state file (profiles, events), or null: loaded at the start.</summary>
		public static string serverState;

		/// <summary>The server stand-in, started once per process.</summary>
		public static GameServerHost server
		{
			get
			{
				if (_server == null)
				{
					_server = new GameServerHost().Start();
					if (serverState != null && File.Exists(serverState)) _server.Load(serverState);
					string settings = "{\"serverPath\": \"" + _server.gameServerUrl + "\", \"graphUri\": \"" + _server.graphUrl
						+ "\", \"pingAddress\": \"127.0.0.1\"}";
					Resources.Register("GameSettings", new TextAsset(settings));
				}
				return _server;
			}
		}

		/// <summary>
		/// Starts the game as the player's device would: on the given platform, with its saved data
		/// in dataPath, the world emptied first, then the boot prefabs cloned (sorted by path) and
		/// their first frame run.
		/// </summary>
		public static void Boot(RuntimePlatform platform, string dataPath)
		{
			GameServerHost started = server;
			PlayerLoop.Reset();
			PhotonCloud.Reset();
			PluginStandIn.Reset();
			Application.platform = platform;
			Directory.CreateDirectory(dataPath);
			Application.persistentDataPath = dataPath;
			foreach (GameObject prefab in Resources.LoadAll<GameObject>("Boot"))
			{
				// The boot objects are the game's global ones: they live through scene loads.
				Object clone = Object.Instantiate(prefab);
				clone.name = prefab.name;
				Object.DontDestroyOnLoad(clone);
			}
			PlayerLoop.RunFrame();
		}
	}
}
