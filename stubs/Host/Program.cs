// The start (stand-in for Unity's player): boots the game, runs the player loop at a fixed frame
// time and reads the player's input as lines; prints the log, frames shown and label texts. At the
// end it writes the server stand-in's state back to the --server file, if one is named.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
	public static class Program
	{
		const string Help = "input: run N | send OBJECT MESSAGE [ARG] | click TEXT | key KEYCODE | tap X Y | pause | resume | quit";

		public static int Main(string[] args)
		{
			RuntimePlatform platform = RuntimePlatform.WindowsEditor;
			int idleFrames = 300;
			string dataPath = Path.Combine(Path.GetTempPath(), "naval-game-" + Guid.NewGuid().ToString("N"));
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--platform") platform = args[i + 1] == "Android" ? RuntimePlatform.Android : RuntimePlatform.WindowsEditor;
				else if (args[i] == "--frames") idleFrames = int.Parse(args[i + 1]);
				else if (args[i] == "--data") dataPath = args[i + 1];
				else if (args[i] == "--device") SystemInfo.deviceUniqueIdentifier = args[i + 1];
				else if (args[i] == "--server") GameHost.serverState = args[i + 1];
			}
			UILabel.textChanged += label =>
			{
				if (label.gameObject.activeInHierarchy) Console.WriteLine("[Label] " + label.name + ": " + label.text);
			};
			GameHost.Boot(platform, dataPath);
			Console.WriteLine(Help);
			string line;
			while (!PlayerLoop.quitRequested && (line = Console.ReadLine()) != null)
			{
				try
				{
					Execute(line.Trim().Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries));
				}
				catch (Exception e)
				{
					Console.WriteLine("[Host] " + e.Message);
				}
			}
			// Without more input the game runs on until it quits or the frame limit.
			for (int i = 0; i < idleFrames && !PlayerLoop.quitRequested; i++) PlayerLoop.RunFrame();
			PlayerLoop.Quit();
			GameHost.server.Stop();
			if (GameHost.serverState != null) GameHost.server.Save(GameHost.serverState);
			return 0;
		}

		static void Execute(string[] words)
		{
			if (words.Length == 0) return;
			switch (words[0])
			{
				case "run": PlayerLoop.RunFrames(words.Length > 1 ? int.Parse(words[1]) : 1); return;
				case "send": Send(words[1], words[2], words.Length > 3 ? Argument(words[3]) : null); break;
				case "click": GUI.SimulateClick(string.Join(" ", words.Skip(1))); break;
				case "key": Input.SimulateKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true)); break;
				case "tap": Input.SimulateTap(new Vector2(float.Parse(words[1]), float.Parse(words[2]))); break;
				case "pause": PlayerLoop.Pause(true); break;
				case "resume": PlayerLoop.Pause(false); break;
				case "quit": PlayerLoop.Quit(); return;
				default: Console.WriteLine(Help); return;
			}
			PlayerLoop.RunFrame();
		}

		/// <summary>
		/// Sends the message as an NGUI button does to the live object of that name (or path).
		/// </summary>
		static void Send(string objectName, string message, object argument)
		{
			GameObject target = PlayerLoop.objects.FirstOrDefault(go => go.activeInHierarchy && (go.name == objectName || PathOf(go) == objectName));
			if (target == null) throw new ArgumentException("no active object " + objectName);
			if (argument == null) target.SendMessage(message, SendMessageOptions.DontRequireReceiver);
			else target.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
		}

		static string PathOf(GameObject go)
		{
			return go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;
		}

		/// <summary>
		/// A number, the game asset of that name, or the text itself.
		/// </summary>
		static object Argument(string text)
		{
			int number;
			float real;
			if (int.TryParse(text, out number)) return number;
			if (float.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out real)) return real;
			Object asset = Resources.LoadAll<Asset>("DB").FirstOrDefault(a => a.name == text);
			return asset != null ? (object)asset : text;
		}
	}
}
