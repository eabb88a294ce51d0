/*
 * Builds a bare scene with an FSM of four nodes and a Server whose popup references point at them,
 * then sends requests to a local HttpListener and checks the response object and which node is
 * active. RunUntil drives frames while the request runs on its own, and FreePort supplies a port
 * that a test either listens on or leaves unanswered.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

// Server posts a request as JSON over HTTP and shows its popups through an FSM of the nodes Closed, Busy, Progress and Error.
public class ServerTests
{
	public class Question { public string name; }
	public class Answer { public string greeting; }

	readonly FSM fsm;
	readonly FSMNode closed, busy, progress, error;
	readonly Server server;

	/// <summary>
	/// xUnit makes a fresh instance per test, so Scene.Reset and this wiring run anew for every
	/// test.
	/// </summary>
	public ServerTests()
	{
		Scene.Reset();
		var root = ScriptableObject.CreateInstance<FSMRootContainer>();
		root.nodes.AddRange(new[] { closed = ScriptableObject.CreateInstance<FSMNode>(), busy = ScriptableObject.CreateInstance<FSMNode>(), progress = ScriptableObject.CreateInstance<FSMNode>(), error = ScriptableObject.CreateInstance<FSMNode>() });
		var ui = new GameObject("UI");
		// Components added to an inactive object wait with Awake until it is activated, so the FSM
		// gets its root container and the Server its references first.
		ui.SetActive(false);
		fsm = ui.AddComponent<FSM>();
		fsm.rootContainer = root;
		server = new GameObject("Server").AddComponent<Server>();
		server.popupClosed = new FSMNodeReference { fsm = fsm, node = closed };
		server.networkBusyPopup = new FSMNodeReference { fsm = fsm, node = busy };
		server.networkError = new FSMNodeReference { fsm = fsm, node = error };
		// An empty reference, with no FSM or node.
		server.mustLoginPopup = new FSMNodeReference();
		server.networkProgressPopup = new FSMNodeReference { fsm = fsm, node = progress };
		server.networkProgressSlider = new GameObject("Progress").AddComponent<UnityEngine.UI.Slider>();
		ui.SetActive(true);
		PlayerLoop.Frame();
	}

	static int FreePort()
	{
		// Port 0 lets the OS choose a free port, which is read and released; nothing listens on it
		// until a test starts a listener.
		var socket = new TcpListener(IPAddress.Loopback, 0);
		socket.Start();
		int port = ((IPEndPoint)socket.LocalEndpoint).Port;
		socket.Stop();
		return port;
	}

	static void RunUntil(System.Func<bool> done)
	{
		// At most 500 rounds of 10 ms and a frame, about five seconds; it returns quietly when
		// done never holds, leaving the verdict to the asserts.
		for (int i = 0; i < 500 && !done(); i++)
		{
			Thread.Sleep(10);
			PlayerLoop.Frame();
		}
	}

	// Listens at the url and answers its first request once released; posted gets what the request posted.
	static HttpListener AnswerOnce(string url, string answer, ManualResetEventSlim release, System.Action<string> posted)
	{
		var listener = new HttpListener();
		listener.Prefixes.Add(url);
		listener.Start();
		// The background task blocks until a request comes, hands its body to posted, waits up to
		// 5 seconds for release, then writes the answer and closes the response.
		System.Threading.Tasks.Task.Run(() =>
		{
			var context = listener.GetContext();
			posted(new StreamReader(context.Request.InputStream).ReadToEnd());
			release.Wait(5000);
			byte[] body = System.Text.Encoding.UTF8.GetBytes(answer);
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		});
		return listener;
	}

	[Fact]
	public void SendRequestPostsJsonAndFillsTheResponseBehindTheBusyPopup()
	{
		string url = "http://127.0.0.1:" + FreePort() + "/hello/";
		string posted = null;
		// The event starts set, so the answer goes out at once.
		var listener = AnswerOnce(url, "{\"greeting\":\"hello Ann\"}", new ManualResetEventSlim(true), p => posted = p);
		var data = new Server.ServerRequestData<Question, Answer>(url, new Question { name = "Ann" });

		Server.SendRequest(data);
		// The busy popup is already active right after the call, before any frame runs.
		Assert.True(fsm.GetState(busy).isActive);
		RunUntil(() => data.response != null && fsm.GetState(closed).isActive);
		listener.Stop();

		// The Question serialized as JSON.
		Assert.Equal("{\"name\":\"Ann\"}", posted);
		Assert.Equal("hello Ann", data.response.greeting);
		Assert.True(fsm.GetState(closed).isActive);
	}

	[Fact]
	public void CancellingTheProgressPopupEndsASlowRequestWithoutItsAnswer()
	{
		string url = "http://127.0.0.1:" + FreePort() + "/slow/";
		// Left unset, the answer is held back until after the cancel.
		var answer = new ManualResetEventSlim();
		var listener = AnswerOnce(url, "{\"greeting\":\"too late\"}", answer, p => { });
		var data = new Server.ServerRequestData<Question, Answer>(url, new Question { name = "Ann" });

		Server.SendRequestWithProgress(data);
		Assert.True(fsm.GetState(progress).isActive);
		// One frame, then the cancel; the answer is released only once the progress popup is gone,
		// and the request ends on the error node with no response.
		PlayerLoop.Frame();
		server.OnCancel();
		RunUntil(() => !fsm.GetState(progress).isActive);
		answer.Set();
		RunUntil(() => data.response != null || fsm.GetState(error).isActive);
		listener.Stop();

		Assert.Null(data.response);
		Assert.True(fsm.GetState(error).isActive);
	}

	[Fact]
	public void AnUnreachableServerLeadsToTheNetworkErrorPopup()
	{
		// Nothing listens on this port, so the connection is refused.
		var data = new Server.ServerRequestData<Question, Answer>("http://127.0.0.1:" + FreePort() + "/", new Question { name = "Ann" });

		Server.SendRequest(data);
		RunUntil(() => fsm.GetState(error).isActive);

		Assert.Null(data.response);
		Assert.True(fsm.GetState(error).isActive);
	}
}
