using System;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using UnityEngine;

// The program as a person runs it: the scene its start builds, commands through its console player,
// and the strategy server's stand-in on this machine.
static class App
{
	public const int port = 5181;
	public static readonly StrategyServer server = new StrategyServer();
	static StringWriter output;

	// Before any test: the program's settings point at this machine.
	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void Settings()
	{
		// A module initializer sets these before any test code runs.
		Environment.SetEnvironmentVariable("KATANA_API_BASE", "http://127.0.0.1:" + port + "/v1.0/");
		// A per-process data folder, so runs in separate processes don't share files.
		Environment.SetEnvironmentVariable("KATANA_DATA", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "katana-tests-" + Environment.ProcessId));
	}

	static App()
	{
		// Started once per test process, on first use of App.
		server.Start(port);
	}

	public static void Start(bool builderBought = false)
	{
		// The old scene is cleared before the build, so no objects carry over between tests.
		Scene.Reset();
		server.SetBuilderPurchase(1, builderBought);
		Program.BuildScene();
		output = new StringWriter();
		ConsolePlayer.output = output;
	}

	// Runs the commands; answers what they printed.
	public static string Run(params string[] commands)
	{
		// Cleared so Run returns only what these commands printed.
		output.GetStringBuilder().Clear();
		foreach (var command in commands)
			ConsolePlayer.Execute(command);
		return output.ToString();
	}

	// Runs frames until the condition holds (a server answer), at most a few seconds, then the frame that shows it.
	public static void WaitFor(Func<bool> condition)
	{
		// On timeout it returns without failing; the caller's next assertion shows the failure.
		for (var started = DateTime.Now; !condition() && DateTime.Now - started < TimeSpan.FromSeconds(5); System.Threading.Thread.Sleep(5))
			PlayerLoop.Frame();
		// One more frame, so the UI reflects the condition.
		PlayerLoop.Frame();
	}

	public static bool Active(string path)
	{
		return GameObject.Find("UI/" + path) != null;
	}

	// A session the website logged in at the server, as its links carry.
	public static string LoggedInSession()
	{
		using (var http = new HttpClient())
		{
			string api = "http://127.0.0.1:" + port + "/v1.0/";
			var session = JsonNode.Parse(http.GetStringAsync(api + "users/session").Result)["body"][0]["session_token"].ToString();
			var login = new StringContent("{\"email\":\"player@example.com\",\"password\":\"katana\"}", Encoding.UTF8);
			http.PostAsync(api + "users/login?session_token=" + session, login).Result.EnsureSuccessStatusCode();
			return session;
		}
	}

	// The website's link, as the browser hands it to the program's socket once that listens.
	public static void SendLink(string link)
	{
		WaitFor(() => Sent(link));
	}

	static bool Sent(string link)
	{
		try
		{
			using (var client = new TcpClient("127.0.0.1", 13000))
				client.GetStream().Write(Encoding.ASCII.GetBytes(link));
			return true;
		}
		catch (SocketException)
		{
			// Nothing listens yet; WaitFor retries for up to five seconds.
			return false;
		}
	}
}
