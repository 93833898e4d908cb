// Stands in for the game's backend server (the one ServerCommunicationController talks to): its state in
// memory, seeded from start data ({"users": {"<id>": {...}}}). Calls: GET register?device_id= answers the
// device's user id (a new one for a new device) and the server's time; GET user/update?user_id=&field=value...
// stores the fields; GET offers/finished?user_id= hands over the user's finished offer transactions (seeded
// as users.<id>.transactions).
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
			// Path -> handler of the query; null answers 404. Other calls add their entry here.
			var calls = new Dictionary<string, Func<NameValueCollection, JsonNode>>
			{
				{ "register", q => Register(users, q["device_id"]) },
				{ "user/update", q => UpdateUser(users, q) },
				{ "offers/finished", q => FinishedOffers(users, q["user_id"]) },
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
	}
}
