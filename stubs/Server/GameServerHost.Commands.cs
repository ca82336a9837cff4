/*
 * Stand-in for the game's server: the commands GameServer posts to "<serverPath>/cmd". Each
 * request carries the form fields command, data (the JSON of the request Hash) and md5 (Base64 of
 * MD5 over data + salt). A bad or missing md5 gets HTTP 403, a malformed request or unknown command
 * HTTP 400, each with {"error": "..."}, so the client's Web reports hasError. A good one gets
 * HTTP 200 with {"result": ...} computed from the stored state (or {} when there is nothing to
 * give, which GetCoding/TryGetCoding read as absent).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace ServerStandIn
{
	public partial class GameServerHost
	{
		/// <summary>A request the server refuses with HTTP 400.</summary>
		private class BadRequest : Exception
		{
			public BadRequest(string message) : base(message) { }
		}

		private static readonly string[] TransportKeys = { "platform", "deviceToken" };

		private Answer HandleCommand(Dictionary<string, string> args)
		{
			string command, data, md5;
			args.TryGetValue("command", out command);
			args.TryGetValue("data", out data);
			args.TryGetValue("md5", out md5);
			if (string.IsNullOrEmpty(command)) return ServerError(400, "missing field: command");
			if (data == null) return ServerError(400, "missing field: data");
			if (md5 == null || md5 != Sign(data))
			{
				lock (syncRoot) log.Add(command + " (bad signature)");
				return ServerError(403, "bad signature");
			}

			JsonObject request;
			try { request = JsonNode.Parse(data) as JsonObject; }
			catch (Exception) { request = null; }
			if (request == null) return ServerError(400, "data is not a JSON object");

			lock (syncRoot)
			{
				log.Add(command);
				try
				{
					var answer = RunCommand(command, request);
					RememberDeviceToken(request);
					return Json(200, answer);
				}
				catch (BadRequest e)
				{
					return ServerError(400, e.Message);
				}
			}
		}

		private JsonObject RunCommand(string command, JsonObject r)
		{
			switch (command)
			{
				case "login": return Login(r);
				case "profileUpdate": return ProfileUpdate(r);
				case "profile": return GetProfile(r);
				case "profiles": return GetRivals(r);
				case "profileForSync": return ProfileForSync(r);
				case "events": return Result(ClonesOf(RequesterEvents(r)));
				case "eventCreate": return EventCreate(r);
				case "eventsRemove": return ChangeEvents(r, true);
				case "eventsConsume": return ChangeEvents(r, false);
				case "leaderboardOverall": return LeaderboardOverall(r);
				case "leaderboardFriends": return LeaderboardFriends(r);
				case "leaderboardCountry": return LeaderboardCountry(r);
				case "countrySettings": return CountrySettingsFor(r);
				case "getOnlineInfiniteBattleLeaderboardTopPlayers": return OnlineTop();
				case "getOnlineInfiniteBattleLeaderboardFriends": return OnlineFriends(r);
				case "postOnlineInfiniteBattleLeaderboardResult": return OnlinePost(r);
				case "sendMultiplayerInvite": return SendInvite(r);
				// No store can be asked here, so no purchase is ever paid.
				case "validateAndroidPurchase": return Result(false);
				default: throw new BadRequest("unknown command: " + command);
			}
		}

		private static JsonObject Result(JsonNode result)
		{
			return new JsonObject { ["result"] = result };
		}

		private static JsonArray ClonesOf(IEnumerable<JsonObject> items)
		{
			var array = new JsonArray();
			foreach (var item in items) array.Add(item.DeepClone());
			return array;
		}

		//=== Profiles =========================================================================
		private static string[] RequireIdentities(JsonObject r)
		{
			var ids = Identities(r["identities"]);
			if (ids.All(i => i == null)) throw new BadRequest("no identities");
			return ids;
		}

		/// <summary>The device slot decides when it is given (each device keeps its own profile,
		/// which profileForSync then offers to the others); otherwise the first of Facebook, Game
		/// Center and Google that matches.</summary>
		private JsonObject FindByIdentities(string[] ids)
		{
			if (ids[0] != null)
				return profiles.FirstOrDefault(p => Identities(p["identities"])[0] == ids[0]);
			for (int slot = 1; slot < 4; slot++)
			{
				if (ids[slot] == null) continue;
				var found = profiles.FirstOrDefault(p => Identities(p["identities"])[slot] == ids[slot]);
				if (found != null) return found;
			}
			return null;
		}

		/// <summary>Fills the profile's slots with the request's non-empty identities (links accounts).</summary>
		private static void LinkIdentities(JsonObject profile, string[] ids)
		{
			var stored = Identities(profile["identities"]);
			for (int i = 0; i < 4; i++)
				if (ids[i] != null) stored[i] = ids[i];
			profile["identities"] = IdentitiesNode(stored);
		}

		/// <summary>True when the profile shares any identity with the request (it is the requester's).</summary>
		private static bool SharesIdentity(JsonObject profile, string[] ids)
		{
			var stored = Identities(profile["identities"]);
			for (int i = 0; i < 4; i++)
				if (ids[i] != null && stored[i] == ids[i]) return true;
			return false;
		}

		private static JsonObject DataOf(JsonObject profile)
		{
			return profile["data"] as JsonObject ?? new JsonObject();
		}

		private JsonObject NewProfile(string[] ids)
		{
			var profile = new JsonObject
			{
				["_id"] = NewId("profile"), ["identities"] = IdentitiesNode(ids),
				["level"] = 0, ["victories"] = 0, ["banned"] = false, ["data"] = newProfileData.DeepClone()
			};
			profiles.Add(profile);
			return profile;
		}

		private JsonObject Login(JsonObject r)
		{
			var ids = RequireIdentities(r);
			var profile = FindByIdentities(ids);
			if (profile == null) profile = NewProfile(ids);
			else LinkIdentities(profile, ids);

			var now = utcNow();
			var result = (JsonObject)profile.DeepClone();
			result["serverTime"] = Stamp(now);
			result["specialOffers"] = RunningOffers(profile, now);
			return Result(result);
		}

		/// <summary>Offers that have started and not ended (timeLimit 0 never ends) and that this
		/// profile has not bought (specialOfferStats.alreadyBought).</summary>
		private JsonArray RunningOffers(JsonObject profile, DateTime now)
		{
			var stats = profile["specialOfferStats"] as JsonObject;
			var bought = new HashSet<string>(stats != null ? Strings(stats["alreadyBought"]).Where(s => s != null) : new string[0]);
			var result = new JsonArray();
			foreach (var offer in specialOffers)
			{
				if (bought.Contains(Str(offer["id"]) ?? string.Empty)) continue;
				DateTime started;
				if (TryParseStamp(Str(offer["startedAt"]), out started))
				{
					if (started > now) continue;
					int limit = Int(offer["timeLimit"], 0);
					if (limit > 0 && started.AddSeconds(limit) <= now) continue;
				}
				result.Add(offer.DeepClone());
			}
			return result;
		}

		/// <summary>Stores what LocalServerProfile.Encode sent (identities, userName, level,
		/// victories, country, data, specialOfferStats); "_id" and "banned" stay the server's.</summary>
		private JsonObject ProfileUpdate(JsonObject r)
		{
			var ids = RequireIdentities(r);
			var profile = FindByIdentities(ids) ?? NewProfile(ids);
			foreach (var pair in r.ToList())
			{
				if (pair.Key == "_id" || pair.Key == "banned" || pair.Key == "identities" || TransportKeys.Contains(pair.Key)) continue;
				profile[pair.Key] = pair.Value == null ? null : pair.Value.DeepClone();
			}
			if (!(profile["data"] is JsonObject)) profile["data"] = newProfileData.DeepClone();
			LinkIdentities(profile, ids);
			return Result(true);
		}

		/// <summary>"identities" holds one identity of any slot (or a profile _id).</summary>
		private JsonObject GetProfile(JsonObject r)
		{
			var wanted = Strings(r["identities"]).Where(s => !string.IsNullOrEmpty(s)).ToArray();
			if (wanted.Length == 0) throw new BadRequest("no identities");
			var found = profiles.FirstOrDefault(p =>
				wanted.Contains(Str(p["_id"])) || Identities(p["identities"]).Any(i => i != null && wanted.Contains(i)));
			return found == null ? new JsonObject() : Result(found.DeepClone());
		}

		/// <summary>Rivals for the map: not the requester, not banned, with ships; Facebook
		/// friends first (any level), then others within rivalLevelRange of "level", nearest first.</summary>
		private JsonObject GetRivals(JsonObject r)
		{
			var ids = Identities(r["identities"]);
			var me = FindByIdentities(ids);
			int level = Int(r["level"], me != null ? Int(me["level"], 0) : 0);
			var friends = new HashSet<string>(Strings(r["friends"]).Where(s => !string.IsNullOrEmpty(s)));

			var rivals = profiles
				.Where(p => p != me && !SharesIdentity(p, ids) && !Bool(p["banned"], false)
							&& !string.IsNullOrEmpty(Str(DataOf(p)["ships"])))
				.Select(p => new
				{
					profile = p,
					friend = friends.Contains(Identities(p["identities"])[1] ?? string.Empty),
					gap = Math.Abs(Int(p["level"], 0) - level)
				})
				.Where(x => x.friend || x.gap <= rivalLevelRange)
				.OrderBy(x => x.friend ? 0 : 1).ThenBy(x => x.gap)
				.Take(rivalsCount)
				.Select(x => x.profile);
			return Result(ClonesOf(rivals));
		}

		private JsonObject ProfileForSync(JsonObject r)
		{
			string facebookId = Str(r["facebookId"]);
			var linked = string.IsNullOrEmpty(facebookId)
				? Enumerable.Empty<JsonObject>()
				: profiles.Where(p => Identities(p["identities"])[1] == facebookId);
			return Result(ClonesOf(linked));
		}

		private void RememberDeviceToken(JsonObject r)
		{
			string token = Str(r["deviceToken"]);
			if (string.IsNullOrEmpty(token)) return;
			var ids = Identities(r["identities"]);
			if (ids.All(i => i == null)) return;
			var profile = FindByIdentities(ids);
			if (profile != null) deviceTokens[Str(profile["_id"])] = token;
		}

		//=== Events ===========================================================================
		private JsonObject StoreEvent(JsonObject e)
		{
			if (string.IsNullOrEmpty(Str(e["_id"]))) e["_id"] = NewId("event");
			if (e["consumed"] == null) e["consumed"] = false;
			if (e["createdAt"] == null) e["createdAt"] = Stamp(utcNow());
			events.Add(e);
			return e;
		}

		/// <summary>Events whose recipientId is the requester's profile _id or any of its identities.</summary>
		private List<JsonObject> RequesterEvents(JsonObject r)
		{
			var ids = RequireIdentities(r);
			var keys = new HashSet<string>(ids.Where(i => i != null));
			var me = FindByIdentities(ids);
			if (me != null)
			{
				keys.Add(Str(me["_id"]));
				keys.UnionWith(Identities(me["identities"]).Where(i => i != null));
			}
			return events.Where(e => keys.Contains(Str(e["recipientId"]) ?? string.Empty)).ToList();
		}

		/// <summary>Stores the event ServerEvent.Encode wrote; it needs a "recipientId".</summary>
		private JsonObject EventCreate(JsonObject r)
		{
			var e = (JsonObject)r.DeepClone();
			foreach (var key in TransportKeys) e.Remove(key);
			e.Remove("_id");
			if (string.IsNullOrEmpty(Str(e["recipientId"]))) return Result(false);
			StoreEvent(e);
			return Result(true);
		}

		/// <summary>Removes, or marks consumed, the requester's events listed by _id in "events";
		/// true when every listed id was one of them.</summary>
		private JsonObject ChangeEvents(JsonObject r, bool remove)
		{
			var mine = RequesterEvents(r);
			var wanted = Strings(r["events"]).Where(s => !string.IsNullOrEmpty(s)).Distinct().ToList();
			var hits = mine.Where(e => wanted.Contains(Str(e["_id"]))).ToList();
			foreach (var e in hits)
			{
				if (remove) events.Remove(e);
				else e["consumed"] = true;
			}
			return Result(hits.Count == wanted.Count);
		}

		//=== Leaderboards =====================================================================
		/// <summary>Ranks by victories, then level, then experience; the top leaderboardSize
		/// entries, plus the requester's own entry when it falls below them.</summary>
		private JsonObject Board(IEnumerable<JsonObject> members, JsonObject me)
		{
			var ranked = members.Where(p => !Bool(p["banned"], false))
				.OrderByDescending(p => Int(p["victories"], 0))
				.ThenByDescending(p => Int(p["level"], 0))
				.ThenByDescending(p => Int(DataOf(p)["experience"], 0))
				.ToList();
			var items = new JsonArray();
			for (int i = 0; i < ranked.Count; i++)
			{
				var p = ranked[i];
				if (i >= leaderboardSize && p != me) continue;
				items.Add(new JsonObject
				{
					["place"] = i + 1,
					["_id"] = Str(p["_id"]),
					["userName"] = Str(p["userName"]),
					["level"] = Int(p["level"], 0),
					["victories"] = Int(p["victories"], 0),
					["experience"] = Int(DataOf(p)["experience"], 0),
					["country"] = Str(p["country"]),
					["facebookId"] = Identities(p["identities"])[1],
					["isMe"] = p == me
				});
			}
			return Result(items);
		}

		private JsonObject LeaderboardOverall(JsonObject r)
		{
			return Board(profiles, FindByIdentities(Identities(r["identities"])));
		}

		/// <summary>"friends" are Facebook ids; the requester is always on the board.</summary>
		private JsonObject LeaderboardFriends(JsonObject r)
		{
			var me = FindByIdentities(Identities(r["identities"]));
			var friends = new HashSet<string>(Strings(r["friends"]).Where(s => !string.IsNullOrEmpty(s)));
			return Board(profiles.Where(p => p == me || friends.Contains(Identities(p["identities"])[1] ?? string.Empty)), me);
		}

		private JsonObject LeaderboardCountry(JsonObject r)
		{
			var me = FindByIdentities(Identities(r["identities"]));
			string country = Str(r["country"]);
			if (string.IsNullOrEmpty(country) && me != null) country = Str(me["country"]);
			return Board(profiles.Where(p => !string.IsNullOrEmpty(country)
				&& string.Equals(Str(p["country"]), country, StringComparison.OrdinalIgnoreCase)), me);
		}

		private JsonObject CountrySettingsFor(JsonObject r)
		{
			string country = Str(r["country"]) ?? string.Empty;
			string platformId = Str(r["platformId"]) ?? string.Empty;
			JsonObject settings;
			if (countrySettings.TryGetValue(country + "/" + platformId, out settings)
				|| countrySettings.TryGetValue(country, out settings)
				|| countrySettings.TryGetValue("*/" + platformId, out settings)
				|| countrySettings.TryGetValue("*", out settings))
				return Result(settings.DeepClone());
			return new JsonObject();
		}

		//=== Infinite-battle online leaderboard ===============================================
		private List<JsonObject> RankedRecords()
		{
			return scores.OrderByDescending(s => Int(s["scores"], 0)).ToList();
		}

		/// <summary>A record as OnlineLeaderboardRecord decodes it: ids, names, scores, index.</summary>
		private static JsonObject RecordAt(JsonObject record, int index)
		{
			var copy = (JsonObject)record.DeepClone();
			copy["index"] = index;
			return copy;
		}

		private JsonObject OnlineTop()
		{
			var ranked = RankedRecords();
			var result = new JsonArray();
			for (int i = 0; i < ranked.Count && i < leaderboardSize; i++) result.Add(RecordAt(ranked[i], i));
			return Result(result);
		}

		/// <summary>Records with the player ("id") or any of "friends" in them; index is the overall place.</summary>
		private JsonObject OnlineFriends(JsonObject r)
		{
			var who = new HashSet<string>(Strings(r["friends"]).Where(s => !string.IsNullOrEmpty(s)));
			string myId = Str(r["id"]);
			if (!string.IsNullOrEmpty(myId)) who.Add(myId);
			var ranked = RankedRecords();
			var result = new JsonArray();
			for (int i = 0; i < ranked.Count; i++)
				if (Strings(ranked[i]["ids"]).Any(id => id != null && who.Contains(id))) result.Add(RecordAt(ranked[i], i));
			return Result(result);
		}

		private JsonObject OnlinePost(JsonObject r)
		{
			var record = PostRecord(Strings(r["ids"]), Strings(r["names"]), Int(r["scores"], 0));
			return Result(record != null);
		}

		/// <summary>One record per pair of players (in either order), keeping the best score.
		/// The client reads ids[0], ids[1], names[0], names[1], so anything but two distinct ids
		/// with two names is refused (null).</summary>
		private JsonObject PostRecord(string[] ids, string[] names, int value)
		{
			if (ids.Length != 2 || names.Length != 2 || string.IsNullOrEmpty(ids[0]) || string.IsNullOrEmpty(ids[1]) || ids[0] == ids[1])
				return null;
			var record = scores.FirstOrDefault(s =>
			{
				var stored = Strings(s["ids"]);
				return stored.Length == 2 && stored.Contains(ids[0]) && stored.Contains(ids[1]);
			});
			if (record == null)
			{
				record = new JsonObject { ["scores"] = value };
				scores.Add(record);
			}
			else
			{
				record["scores"] = Math.Max(Int(record["scores"], 0), value);
			}
			record["ids"] = StringArray(ids);
			record["names"] = StringArray(names.Select(n => n ?? string.Empty));
			return record;
		}

		//=== Invites ==========================================================================
		private JsonObject SendInvite(JsonObject r)
		{
			string senderId = Str(r["senderId"]);
			string recipientId = Str(r["recipientId"]);
			if (string.IsNullOrEmpty(senderId) || string.IsNullOrEmpty(recipientId) || senderId == recipientId)
				return Result(false);
			invites.Add(new JsonObject
			{
				["_id"] = NewId("invite"), ["senderId"] = senderId, ["senderName"] = Str(r["senderName"]) ?? string.Empty,
				["recipientId"] = recipientId, ["sentAt"] = Stamp(utcNow())
			});
			return Result(true);
		}
	}
}
