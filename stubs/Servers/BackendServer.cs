// Stands in for the game's backend server (the one ServerCommunicationController talks to): its state in
// memory, seeded from start data ({"users": {"<id>": {...}}}). Calls: GET register?device_id= answers the
// device's user id (a new one for a new device) and the server's time; GET user/update?user_id=&field=value...
// stores the fields; GET offers/finished?user_id= hands over the user's finished offer transactions (seeded
// as users.<id>.transactions). The league ({"league": {"max_team_size": n, "teams": {"<team id>": {"<user id>": score}}}}):
// GET league/teams answers each team's member count and score (its members' sum); GET league/top?user_id=&team_id=
// the user's own entry and the team's ten best; GET league/join?user_id=&team_id= adds the user to a team that
// is known and not full, while in no other team ({"joined": true}, else false).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

namespace StandInServers
{
	public static class BackendServer
	{
		/// <summary>Serves on port until disposed; state is the backend's data, seeded from seedJson (may be null).</summary>
		public static HttpStandIn Start(int port, string seedJson, out JsonObject state)
		{
			var data = (JsonObject)JsonNode.Parse(string.IsNullOrEmpty(seedJson) ? "{}" : seedJson);
			if (data["users"] == null) data["users"] = new JsonObject();
			var users = data["users"].AsObject();
			if (data["league"] == null) data["league"] = new JsonObject();
			var league = data["league"].AsObject();
			if (league["teams"] == null) league["teams"] = new JsonObject();
			// Path -> handler of the query; null answers 404. Other calls add their entry here.
			var calls = new Dictionary<string, Func<NameValueCollection, JsonNode>>
			{
				{ "register", q => Register(users, q["device_id"]) },
				{ "user/update", q => UpdateUser(users, q) },
				{ "offers/finished", q => FinishedOffers(users, q["user_id"]) },
				{ "league/teams", q => LeagueTeams(league["teams"].AsObject()) },
				{ "league/top", q => LeagueTop(users, league["teams"][q["team_id"] ?? ""] as JsonObject, q["user_id"]) },
				{ "league/join", q => LeagueJoin(users, league, q["user_id"], q["team_id"]) },
			};
			state = data;
			return new HttpStandIn(port, context =>
			{
				Func<NameValueCollection, JsonNode> call;
				JsonNode reply;
				lock (data) reply = calls.TryGetValue(context.Request.Url.AbsolutePath.Trim('/'), out call) ? call(context.Request.QueryString) : null;
				context.Response.StatusCode = reply == null ? 404 : 200;
				byte[] body = Encoding.UTF8.GetBytes((reply ?? new JsonObject { ["error"] = "not found" }).ToJsonString());
				context.Response.ContentType = "application/json";
				context.Response.OutputStream.Write(body, 0, body.Length);
			});
		}

		static JsonNode Register(JsonObject users, string device)
		{
			if (string.IsNullOrEmpty(device)) return null;
			string id = users.Where(u => (string)u.Value["device_id"] == device).Select(u => u.Key).FirstOrDefault();
			if (id == null)
			{
				id = (users.Select(u => int.TryParse(u.Key, out int i) ? i : 0).DefaultIfEmpty(1000).Max() + 1).ToString();
				users[id] = new JsonObject { ["device_id"] = device };
			}
			Console.WriteLine("backend: device " + device + " is user " + id);
			return new JsonObject { ["user_id"] = id, ["server_time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
		}

		/// <summary>The user's finished offer transactions ({"id", "type", "currency", "amount"}), handed over once.</summary>
		static JsonNode FinishedOffers(JsonObject users, string userId)
		{
			var user = users[userId ?? ""] as JsonObject;
			if (user == null) return null;
			var transactions = user["transactions"] ?? new JsonArray();
			user.Remove("transactions");
			Console.WriteLine("backend: user " + userId + " gets finished offers " + transactions.ToJsonString());
			return new JsonObject { ["transactions"] = transactions };
		}

		static JsonNode UpdateUser(JsonObject users, NameValueCollection query)
		{
			var user = users[query["user_id"] ?? ""] as JsonObject;
			if (user == null) return null;
			foreach (string key in query.AllKeys.Where(k => k != "user_id"))
				user[key] = int.TryParse(query[key], out int n) ? JsonValue.Create(n) : JsonValue.Create(query[key]);
			Console.WriteLine("backend: user " + query["user_id"] + " " + user.ToJsonString());
			return new JsonObject { ["ok"] = true };
		}
	
		static JsonNode LeagueTeams(JsonObject teams)
		{
			var list = new JsonArray();
			foreach (var team in teams)
				list.Add(new JsonObject { ["team_id"] = int.Parse(team.Key), ["member_count"] = team.Value.AsObject().Count, ["team_score"] = team.Value.AsObject().Sum(m => (int)m.Value) });
			return new JsonObject { ["teams"] = list };
		}

		/// <summary>Members by score, best first, ranked from 1; the own entry has rank 0 outside the team.</summary>
		static JsonNode LeagueTop(JsonObject users, JsonObject team, string userId)
		{
			if (team == null || !(users[userId ?? ""] is JsonObject)) return null;
			var ranked = team.OrderByDescending(m => (int)m.Value).Select((m, i) => Player(users, m.Key, (int)m.Value, i + 1)).ToList();
			var own = ranked.FirstOrDefault(p => (string)p["user_id"] == userId) ?? Player(users, userId, 0, 0);
			return new JsonObject { ["own"] = own, ["top"] = new JsonArray(ranked.Take(10).Select(p => p.DeepClone()).ToArray()) };
		}

		static JsonObject Player(JsonObject users, string userId, int score, int rank)
		{
			var user = users[userId] as JsonObject ?? new JsonObject();
			return new JsonObject { ["user_id"] = userId, ["name"] = (string)user["name"] ?? "Player " + userId, ["rank"] = rank, ["score"] = score,
				["level"] = (int?)user["level"] ?? 1, ["prestige"] = (int?)user["prestige"] ?? 0, ["facebook_id"] = (string)user["facebook_id"] ?? "" };
		}

		static JsonNode LeagueJoin(JsonObject users, JsonObject league, string userId, string teamId)
		{
			var teams = league["teams"].AsObject();
			var team = teams[teamId ?? ""] as JsonObject;
			bool joined = team != null && users[userId ?? ""] is JsonObject && !teams.Any(t => t.Key != teamId && t.Value.AsObject().ContainsKey(userId)) &&
				(team.ContainsKey(userId) || team.Count < ((int?)league["max_team_size"] ?? 500));
			if (joined && !team.ContainsKey(userId)) team[userId] = 0;
			Console.WriteLine("backend: user " + userId + (joined ? " joins" : " is refused by") + " league team " + teamId);
			return new JsonObject { ["joined"] = joined };
		}
	}
}
