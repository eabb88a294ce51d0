// Stand-in for the strategy web API (ServerBindings.cs): sessions, login against users.json, strategies kept as posted, playbooks and lobbies from data.json, on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

/// <summary>
/// Answers the routes of ServerBindings under /v1.0/ with the Response shape {head, body}. A failed call answers
/// HTTP 200 with its status in head.status_code (401 without a logged-in session, 404 for what is not there) and an empty body.
/// </summary>
public class StrategyServer
{
	const string DateFormat = "yyyy-MM-dd HH:mm:ss";

	class StoredStrategy
	{
		public JsonNode info;
		public string data;
	}

	readonly object gate = new object();
	readonly JsonArray users;
	readonly JsonNode version;
	readonly Dictionary<int, StoredStrategy> strategies = new Dictionary<int, StoredStrategy>();
	readonly JsonObject playbooks;
	readonly JsonObject lobbies;
	readonly Dictionary<string, int> sessions = new Dictionary<string, int>();
	readonly HashSet<int> builderPurchases = new HashSet<int>();
	HttpListener listener;

	public StrategyServer()
	{
		users = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "users.json"))).AsArray();
		var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
		version = data["version"];
		foreach (var pair in data["strategies"].AsObject())
		{
			// an example strategy's "data" is what the program saved for it
			var info = pair.Value.DeepClone().AsObject();
			var saved = info["data"];
			info.Remove("data");
			strategies[int.Parse(pair.Key)] = new StoredStrategy { info = info, data = saved == null ? null : saved.ToJsonString() };
		}
		playbooks = data["playbooks"].AsObject();
		lobbies = data["lobbies"].AsObject();
	}

	public static void Main(string[] args)
	{
		int i = Array.IndexOf(args, "--port");
		string port = i >= 0 && i + 1 < args.Length ? args[i + 1] : Environment.GetEnvironmentVariable("KATANA_SERVER_PORT");
		var server = new StrategyServer();
		port = string.IsNullOrEmpty(port) ? "5080" : port;
		server.Start(int.Parse(port));
		Console.WriteLine("Strategy server on http://127.0.0.1:" + port + "/v1.0/ (ends when its input closes)");
		while (Console.In.ReadLine() != null) {
		}
		server.Stop();
	}

	public void Start(int port)
	{
		listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		var loop = new Thread(Serve) { IsBackground = true };
		loop.Start(listener);
	}

	public void Stop()
	{
		listener.Close();
	}

	/// <summary>
	/// Marks a user as having bought the builder (or not); the only way the purchase changes.
	/// </summary>
	public void SetBuilderPurchase(int userId, bool bought)
	{
		lock (gate) {
			if (bought)
				builderPurchases.Add(userId);
			else
				builderPurchases.Remove(userId);
		}
	}

	void Serve(object state)
	{
		var listening = (HttpListener)state;
		while (true) {
			HttpListenerContext context;
			try {
				context = listening.GetContext();
			} catch (Exception) {
				return;
			}
			int status;
			string body;
			try {
				lock (gate)
					status = Handle(context.Request, out body);
			} catch (Exception) {
				status = 400;
				body = "[]";
			}
			string json = "{\"head\":{\"status_code\":" + status + ",\"status_type\":\"" + (status == 200 ? "success" : "error")
				+ "\",\"status_msg\":[\"" + (HttpStatusCode)status + "\"]},\"body\":" + (body ?? "[]") + "}";
			byte[] bytes = Encoding.UTF8.GetBytes(json);
			context.Response.StatusCode = status == 404 && body == null ? 404 : 200;
			context.Response.ContentType = "application/json";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}

	/// <summary>
	/// Serves one request: returns the status and sets the body (a JSON array); an unknown route leaves the body null.
	/// </summary>
	int Handle(HttpListenerRequest request, out string body)
	{
		body = "[]";
		string path = request.Url.AbsolutePath;
		if (!path.StartsWith("/v1.0/")) {
			body = null;
			return 404;
		}
		string[] parts = path.Substring("/v1.0/".Length).Trim('/').Split('/');
		string route = request.HttpMethod + " " + string.Join("/", parts.Select(part => int.TryParse(part, out _) ? "{id}" : part));
		int id;
		int.TryParse(parts.Length > 1 ? parts[1] : "", out id);
		JsonNode posted = request.HttpMethod == "POST" ? JsonNode.Parse(new StreamReader(request.InputStream).ReadToEnd()) : null;

		string token = request.QueryString["session_token"];
		int userId;
		bool loggedIn = token != null && sessions.TryGetValue(token, out userId) && userId != 0;
		userId = loggedIn ? sessions[token] : 0;

		switch (route) {
		case "GET native/info":
			body = new JsonArray(new JsonObject { ["version"] = version.DeepClone() }).ToJsonString();
			return 200;
		case "GET users/session":
			string session = Guid.NewGuid().ToString("N");
			sessions[session] = 0;
			body = new JsonArray(new JsonObject {
				["session_token"] = session,
				["expiry_date"] = DateTime.Now.AddDays(1).ToString(DateFormat)
			}).ToJsonString();
			return 200;
		case "POST users/login":
			var user = users.FirstOrDefault(u => string.Equals((string)u["email"], (string)posted["email"], StringComparison.OrdinalIgnoreCase)
				&& (string)u["password"] == (string)posted["password"]);
			if (token == null || !sessions.ContainsKey(token) || user == null)
				return 401;
			sessions[token] = (int)user["user_id"];
			body = new JsonArray(UserData(user)).ToJsonString();
			return 200;
		}

		if (!loggedIn)
			return 401;
		switch (route) {
		case "GET users/me":
			body = new JsonArray(UserData(users.First(u => (int)u["user_id"] == userId))).ToJsonString();
			return 200;
		case "POST users/me/strategies":
			int newId = strategies.Keys.DefaultIfEmpty(0).Max() + 1;
			strategies[newId] = new StoredStrategy { info = posted };
			body = "[" + newId + "]";
			return 200;
		case "POST strategies/{id}":
			if (!strategies.ContainsKey(id))
				return 404;
			strategies[id].info = posted;
			return 200;
		case "POST strategies/{id}/data":
			if (!strategies.ContainsKey(id))
				return 404;
			strategies[id].data = (string)posted["data"];
			return 200;
		case "GET strategies/{id}/data":
			if (!strategies.ContainsKey(id) || strategies[id].data == null)
				return 404;
			body = new JsonArray(new JsonObject { ["data"] = strategies[id].data }).ToJsonString();
			return 200;
		case "GET playbooks/{id}/data":
			if (playbooks[id.ToString()] == null)
				return 404;
			body = playbooks[id.ToString()].ToJsonString();
			return 200;
		case "GET lobbies/{id}":
			if (lobbies[id.ToString()] == null)
				return 404;
			body = new JsonArray(lobbies[id.ToString()].DeepClone()).ToJsonString();
			return 200;
		}
		body = null;
		return 404;
	}

	/// <summary>
	/// A user as the API shows it: without the password, the builder unpaid unless a test marked the purchase.
	/// </summary>
	JsonObject UserData(JsonNode user)
	{
		var data = user.DeepClone().AsObject();
		data.Remove("password");
		data["is_builder"] = 0;
		data["builder_purchase"] = builderPurchases.Contains((int)user["user_id"]) ? 1 : 0;
		return data;
	}
}
