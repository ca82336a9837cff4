/*
 * Stand-in for the Facebook Graph API paths the game calls under "<GraphURI>/" (the host's
 * graphUrl): "v2.2/me", "v2.2/me/friends" (FacebookSocialMobile.FacebookGet),
 * "<id>/scores" (ReportScore posts score; GET lists scores), and "v2.2/<id>/picture" (FacebookSocial
 * .GetAvatar; the answer is a small PNG). A leading version segment is optional. All but the
 * picture need access_token == graphAccessToken; any other token gets a Graph-style OAuthException
 * (HTTP 400, {"error":{"message","type","code"}}). Only the single test player (graphPlayer) signs
 * in; graphFriends are the friends who use the app.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

namespace ServerStandIn
{
	public partial class GameServerHost
	{
		private static Answer GraphError(int code, string type, string message)
		{
			return Json(400, new JsonObject
			{
				["error"] = new JsonObject { ["message"] = message, ["type"] = type, ["code"] = code }
			});
		}

		private Answer HandleGraph(string method, string path, Dictionary<string, string> args)
		{
			var segments = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).ToList();
			if (segments.Count > 0 && segments[0].Length > 1 && segments[0][0] == 'v' && char.IsDigit(segments[0][1]))
				segments.RemoveAt(0);

			lock (syncRoot)
			{
				log.Add(method + " graph/" + string.Join("/", segments));
				if (segments.Count == 0)
					return GraphError(100, "GraphMethodException", "Unsupported get request.");

				// The picture is public on the real Graph: no token is needed.
				if (segments.Count == 2 && segments[1] == "picture" && method == "GET")
					return Picture(segments[0], args);

				string token;
				args.TryGetValue("access_token", out token);
				if (string.IsNullOrEmpty(token))
					return GraphError(2500, "OAuthException", "An active access token must be used to query information about the current user.");
				if (graphPlayer == null || token != graphAccessToken)
					return GraphError(190, "OAuthException", "Invalid OAuth access token.");

				string id = segments[0] == "me" ? graphPlayer.id : segments[0];
				if (segments.Count == 1 && method == "GET")
					return Me(id);
				if (segments.Count == 2 && segments[1] == "friends" && method == "GET")
					return Friends(id);
				if (segments.Count == 2 && segments[1] == "scores")
					return method == "POST" ? PostGraphScore(id, args) : GetGraphScores(id);
				return GraphError(2500, "OAuthException", "Unknown path components: /" + string.Join("/", segments.Skip(1)));
			}
		}

		private GraphUser FindGraphUser(string id)
		{
			if (graphPlayer != null && graphPlayer.id == id) return graphPlayer;
			return graphFriends.FirstOrDefault(f => f.id == id);
		}

		private static Answer UnknownObject(string id)
		{
			return GraphError(803, "OAuthException", "(#803) Some of the aliases you requested do not exist: " + id);
		}

		/// <summary>A user object: {"id","name"} (what GetMe reads).</summary>
		private Answer Me(string id)
		{
			var user = FindGraphUser(id);
			if (user == null) return UnknownObject(id);
			return Json(200, new JsonObject { ["id"] = user.id, ["name"] = user.name });
		}

		/// <summary>{"data":[{"id","name"}...],"summary":{"total_count":n}}; only the player's own list.</summary>
		private Answer Friends(string id)
		{
			if (id != graphPlayer.id)
				return GraphError(200, "OAuthException", "(#200) Can only read the friends of the current user.");
			var data = new JsonArray();
			foreach (var f in graphFriends) data.Add(new JsonObject { ["id"] = f.id, ["name"] = f.name });
			return Json(200, new JsonObject
			{
				["data"] = data,
				["summary"] = new JsonObject { ["total_count"] = graphFriends.Count }
			});
		}

		/// <summary>POST "score": stores it for the player; answers {"success": true}.</summary>
		private Answer PostGraphScore(string id, Dictionary<string, string> args)
		{
			if (id != graphPlayer.id)
				return GraphError(200, "OAuthException", "(#200) A user may only post their own score.");
			string text;
			int score;
			if (!args.TryGetValue("score", out text) || !int.TryParse(text, out score))
				return GraphError(100, "OAuthException", "(#100) Param score must be an integer");
			graphScores[id] = score;
			return Json(200, new JsonObject { ["success"] = true });
		}

		/// <summary>GET "&lt;user&gt;/scores" gives that user's score; "&lt;graphAppId&gt;/scores" gives
		/// the player's and the friends' scores, best first. {"data":[{"user":{"id","name"},
		/// "score":n,"application":{"id"}}]}</summary>
		private Answer GetGraphScores(string id)
		{
			IEnumerable<GraphUser> users;
			if (id == graphAppId)
				users = new[] { graphPlayer }.Concat(graphFriends);
			else
			{
				var user = FindGraphUser(id);
				if (user == null) return UnknownObject(id);
				users = new[] { user };
			}
			var data = new JsonArray();
			foreach (var u in users.Where(u => graphScores.ContainsKey(u.id)).OrderByDescending(u => graphScores[u.id]))
			{
				data.Add(new JsonObject
				{
					["user"] = new JsonObject { ["id"] = u.id, ["name"] = u.name },
					["score"] = graphScores[u.id],
					["application"] = new JsonObject { ["id"] = graphAppId }
				});
			}
			return Json(200, new JsonObject { ["data"] = data });
		}

		/// <summary>A square PNG in a colour taken from the id; size from width/height or type
		/// (square/small 50, normal 100, large 200), clamped to 1..256.</summary>
		private Answer Picture(string id, Dictionary<string, string> args)
		{
			int size = 50;
			string text;
			if (args.TryGetValue("type", out text))
				size = text == "large" ? 200 : text == "normal" ? 100 : 50;
			int w, h;
			if (args.TryGetValue("width", out text) && int.TryParse(text, out w)) size = w;
			if (args.TryGetValue("height", out text) && int.TryParse(text, out h)) size = Math.Max(size, h);
			size = Math.Max(1, Math.Min(256, size));

			uint hash = 2166136261;
			foreach (char c in id) hash = (hash ^ c) * 16777619;
			var png = SolidPng(size, (byte)(hash >> 16), (byte)(hash >> 8), (byte)hash);
			return new Answer { contentType = "image/png", body = png };
		}

		//=== PNG ==============================================================================
		/// <summary>An 8-bit RGB PNG of one colour.</summary>
		public static byte[] SolidPng(int size, byte red, byte green, byte blue)
		{
			var raw = new byte[size * (1 + size * 3)];
			for (int y = 0; y < size; y++)
			{
				int row = y * (1 + size * 3);
				raw[row] = 0; // filter: none
				for (int x = 0; x < size; x++)
				{
					raw[row + 1 + x * 3] = red;
					raw[row + 2 + x * 3] = green;
					raw[row + 3 + x * 3] = blue;
				}
			}
			byte[] compressed;
			using (var buffer = new MemoryStream())
			{
				using (var zlib = new ZLibStream(buffer, CompressionLevel.Optimal, true))
					zlib.Write(raw, 0, raw.Length);
				compressed = buffer.ToArray();
			}

			var header = new byte[13];
			WriteBigEndian(header, 0, (uint)size);
			WriteBigEndian(header, 4, (uint)size);
			header[8] = 8;  // bit depth
			header[9] = 2;  // colour type: RGB
			using (var png = new MemoryStream())
			{
				png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
				WriteChunk(png, "IHDR", header);
				WriteChunk(png, "IDAT", compressed);
				WriteChunk(png, "IEND", new byte[0]);
				return png.ToArray();
			}
		}

		private static void WriteChunk(Stream png, string type, byte[] data)
		{
			var bytes = new byte[12 + data.Length];
			WriteBigEndian(bytes, 0, (uint)data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, bytes, 4);
			Buffer.BlockCopy(data, 0, bytes, 8, data.Length);
			WriteBigEndian(bytes, 8 + data.Length, Crc32(bytes, 4, 4 + data.Length));
			png.Write(bytes, 0, bytes.Length);
		}

		private static void WriteBigEndian(byte[] bytes, int offset, uint value)
		{
			bytes[offset] = (byte)(value >> 24);
			bytes[offset + 1] = (byte)(value >> 16);
			bytes[offset + 2] = (byte)(value >> 8);
			bytes[offset + 3] = (byte)value;
		}

		private static uint Crc32(byte[] bytes, int offset, int count)
		{
			uint crc = 0xFFFFFFFF;
			for (int i = offset; i < offset + count; i++)
			{
				crc ^= bytes[i];
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			return ~crc;
		}
	}
}
