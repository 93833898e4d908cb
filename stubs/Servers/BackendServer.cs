// Stands in for the game's backend server (the one ServerCommunicationController talks to): a small
// HTTP server on this machine, its state in memory, seeded from start data ({"users": {"<id>": {...}}}).
// Calls: GET register?device_id= (a user id per device), GET user/update?user_id=&field=value...
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

public class BackendServer : IDisposable
{
	readonly HttpListener listener = new HttpListener();
	/// <summary>All the backend knows; other calls keep their data here too.</summary>
	public readonly JsonObject State;
	/// <summary>Path -> handler of the query; null answers 404.</summary>
	readonly Dictionary<string, Func<NameValueCollection, JsonNode>> calls;

	BackendServer(int port, string seedJson)
	{
		State = (JsonObject)JsonNode.Parse(string.IsNullOrEmpty(seedJson) ? "{}" : seedJson);
		if (State["users"] == null) State["users"] = new JsonObject();
		calls = new Dictionary<string, Func<NameValueCollection, JsonNode>> { { "register", Register }, { "user/update", UpdateUser } };
		listener.Prefixes.Add("http://localhost:" + port + "/");
		listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	/// <summary>Serves on localhost:port until disposed.</summary>
	public static BackendServer Start(int port, string seedJson) { return new BackendServer(port, seedJson); }

	JsonObject Users { get { return State["users"].AsObject(); } }

	JsonNode Register(NameValueCollection query)
	{
		string device = query["device_id"];
		if (string.IsNullOrEmpty(device)) return null;
		var known = Users.FirstOrDefault(u => (string)u.Value["device_id"] == device);
		string id = known.Key ?? (Users.Select(u => int.TryParse(u.Key, out int i) ? i : 0).DefaultIfEmpty(1000).Max() + 1).ToString();
		if (known.Key == null) Users[id] = new JsonObject { ["device_id"] = device };
		Console.WriteLine("backend: device " + device + " is user " + id);
		return new JsonObject { ["user_id"] = id };
	}

	JsonNode UpdateUser(NameValueCollection query)
	{
		var user = Users[query["user_id"] ?? ""] as JsonObject;
		if (user == null) return null;
		foreach (string key in query.AllKeys.Where(k => k != "user_id"))
			user[key] = int.TryParse(query[key], out int n) ? JsonValue.Create(n) : JsonValue.Create(query[key]);
		Console.WriteLine("backend: user " + query["user_id"] + " is now " + user.ToJsonString());
		return new JsonObject { ["ok"] = true };
	}

	void Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try { context = listener.GetContext(); }
			catch (Exception) { return; }
			Func<NameValueCollection, JsonNode> call;
			JsonNode reply = calls.TryGetValue(context.Request.Url.AbsolutePath.Trim('/'), out call) ? call(context.Request.QueryString) : null;
			context.Response.StatusCode = reply == null ? 404 : 200;
			byte[] body = Encoding.UTF8.GetBytes((reply ?? new JsonObject { ["error"] = "not found" }).ToJsonString());
			context.Response.ContentType = "application/json";
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}
	}

	public void Dispose() { listener.Close(); }
}
