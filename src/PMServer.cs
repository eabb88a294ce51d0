/*
 * Talks to the strategy web server through coroutines that run on the one scene instance. Each
 * public entry point starts a coroutine that builds a request with ServerBindings and passes it to
 * Send. On success the coroutine stores the result in static state (session token, user, current
 * strategy id, playbook list, lobby) and reports to ServerDispatcher. Awake must have run before
 * any call, because Run starts coroutines on the instance. Succeeded is the shared test for a
 * usable reply.
 */
using System.Collections;
using System.Collections.Generic;
using BestHTTP;
using FullSerializer;
using UnityEngine;

/// <summary>
/// The strategy web API (ServerBindings' requests): the session, the user, strategies, playbooks and lobbies.
/// </summary>
public class PMServer : MonoBehaviour
{
	/// <summary>
	/// One round trip: the address, an optional payload, the method, whether Send adds the session
	/// token, and the response that Send fills in.
	/// </summary>
	public class ServerRequestData<Tin, Tout>
	where Tin : class
	where Tout : class {
		public string url;
		public Tin request;
		public HTTPMethods method;
		public bool requiresSessionId;
		public Tout response;

		/// <summary>
		/// A GET with no payload; the session token is off until the flag is set.
		/// </summary>
		public ServerRequestData(string url) : this(url, null, HTTPMethods.Get) {
		}

		public ServerRequestData(string url, Tin request, HTTPMethods method) {
			this.url = url;
			this.request = request;
			this.method = method;
		}
	}

	static PMServer instance;
	/// <summary>
	/// Null until GetSession succeeds or OnGotSessionId sets it; cleared when the server rejects
	/// the session.
	/// </summary>
	static string sessionId;
	static ServerBindings.UserData user;
	/// <summary>
	/// The id that saves go to; set by a successful create or load, and 0 after a failed create.
	/// </summary>
	static int strategyId;
	/// <summary>
	/// Strategy ids as strings; int.Parse turns one into a number when it is opened.
	/// </summary>
	static List<string> playbookStrategies = new List<string>();
	/// <summary>
	/// Index of the playbook strategy opened last; next and previous step from it.
	/// </summary>
	static int playbookIndex;
	static ServerBindings.Lobby lobby;
	static int lobbyIndex;

	public bool isBuilderUsable {
		// False with no user; otherwise true when either the builder flag or the purchase field is
		// nonzero.
		get { return user != null && (user.is_builder != 0 || user.builder_purchase != 0); }
	}

	void Awake() {
		instance = this;
	}

	IEnumerator Start() {
		var request = ServerBindings.GetClientVersion();
		// The version check passes false, so a network failure here shows no overlay; the update
		// prompt appears only when the server's version is higher.
		yield return Send(request, false);
		if (Succeeded(request.response) && request.response.body[0].version > UIDataAccess.instance.versionNumber)
			UITopmostController.instance.ShowUpdateAvailable();
	}

	#region Requests

	static Coroutine Run(IEnumerator routine) {
		return instance.StartCoroutine(routine);
	}

	static bool Succeeded<T>(ServerBindings.Response<T> response) {
		// A 200 status with an empty or missing body still counts as failure, so body[0] is safe
		// after this test.
		return response != null && response.head != null && response.head.status_code == 200 && response.body != null && response.body.Count > 0;
	}

	/// <summary>
	/// Sends a request as JSON and reads the response; a network failure shows its overlay.
	/// </summary>
	static IEnumerator Send<Tin, Tout>(ServerRequestData<Tin, Tout> data, bool showNetworkError = true)
	where Tin : class
	where Tout : class {
		string url = data.url;
		// The token goes after "?" or "&": for example "x?a=1" becomes "x?a=1&session_token=…" and
		// "x" becomes "x?session_token=…".
		if (data.requiresSessionId && sessionId != null)
			url += (url.Contains("?") ? "&" : "?") + "session_token=" + sessionId;

		byte[] body = null;
		if (data.method == HTTPMethods.Post) {
			// The date format is a global serializer setting, so it is set only around this call
			// and reset afterwards.
			fsConfig.CustomDateTimeFormatString = "yyyy-MM-dd HH:mm:ss";
			// A null payload is sent as "{}". A body is built only for POST; any other method
			// reaches WWW with no body and goes out as a GET.
			body = PSEncoding.utf8WithoutBom.GetBytes(data.request == null ? "{}" : fsSerializerHelper.Serialize(data.request));
			fsConfig.CustomDateTimeFormatString = null;
		}

		WWW www = new WWW(url, body);
		yield return www;

		// Cleared first, so callers see null for both network and parse failures. A non-null
		// response means the server answered.
		data.response = null;
		if (string.IsNullOrEmpty(www.error)) {
			try {
				fsConfig.CustomDateTimeFormatString = "yyyy-MM-dd HH:mm:ss";
				data.response = fsSerializerHelper.Deserialize<Tout>(PSEncoding.utf8WithoutBom.GetString(www.bytes));
			} catch (System.Exception ex) {
				Debug.LogError("deserializing error " + ex.Message + " in " + data.url);
			} finally {
				// Reset in finally, so a parse exception cannot leave the global format set.
				fsConfig.CustomDateTimeFormatString = null;
			}
		} else {
			Debug.LogWarning("WWW error " + www.error + " in " + data.url);
			if (showNetworkError)
				UIOverlayController.instance.ShowNetworkError(www.error);
		}
		www.Dispose();
	}

	#endregion

	#region Session

	public static void Login(string email, string password) {
		Run(LoginCoroutine(email, password));
	}

	static IEnumerator LoginCoroutine(string email, string password) {
		// A session token is fetched only once; if that fails, Authenticate is still sent without
		// one.
		if (sessionId == null) {
			var session = ServerBindings.GetSession();
			yield return Send(session);
			if (Succeeded(session.response))
				sessionId = session.response.body[0].session_token;
		}

		var login = ServerBindings.Authenticate(new ServerBindings.AuthenticateRequest { email = email, password = password });
		yield return Send(login);
		if (Succeeded(login.response)) {
			user = login.response.body[0];
			ServerDispatcher.instance.OnLoginSuccessful();
		} else if (login.response != null) {
			ServerDispatcher.instance.OnLoginFailed();
		}
	}

	public static Coroutine OnGotSessionId(string sessionId) {
		// Takes a token obtained elsewhere and checks it by asking for the user.
		PMServer.sessionId = sessionId;
		return Run(VerifySession());
	}

	static IEnumerator VerifySession() {
		var request = ServerBindings.GetUser(new ServerBindings.Data());
		yield return Send(request);
		if (Succeeded(request.response)) {
			user = request.response.body[0];
		} else {
			user = null;
			// After a network failure the token is kept. Only a server reply that fails clears it
			// and reports a failed session.
			if (request.response != null) {
				sessionId = null;
				ServerDispatcher.instance.OnVerifySessionFailed();
			}
		}
	}

	#endregion

	#region Strategies

	public static Coroutine CreateStrategy() {
		return Run(CreateStrategyCoroutine());
	}

	static ServerBindings.Strategy StrategyInfo() {
		var strategy = StrategyManager.instance.strategy;
		// Built from the current strategy; round_duration is rounded, so 115.6 seconds is sent as
		// 116.
		return new ServerBindings.Strategy {
			map_id = (int)strategy.map,
			side_id = (int)strategy.side,
			name = strategy.name,
			description = strategy.comment,
			round_duration = Mathf.RoundToInt(strategy.roundDuration)
		};
	}

	static IEnumerator CreateStrategyCoroutine() {
		var request = ServerBindings.CreateStrategy(StrategyInfo());
		yield return Send(request);
		// The first body value is the new id.
		strategyId = Succeeded(request.response) ? request.response.body[0] : 0;
	}

	public static void SaveStrategyData(bool showResultPopup) {
		Run(SaveStrategyDataCoroutine(showResultPopup));
	}

	static IEnumerator SaveStrategyDataCoroutine(bool showResultPopup) {
		var modify = ServerBindings.ModifyStrategy(StrategyInfo(), strategyId);
		// Modify and save run in this order. When a popup is wanted, the network overlay is
		// suppressed so that the popup alone reports the result.
		yield return Send(modify, !showResultPopup);
		var save = ServerBindings.SaveStrategyData(new ServerBindings.Data { data = StrategyManager.instance.Serialize() }, strategyId);
		yield return Send(save, !showResultPopup);

		if (!showResultPopup)
			yield break;
		// Only the save's status is checked; a failed modify does not change the popup.
		if (save.response == null || save.response.head == null || save.response.head.status_code != 200)
			UIPopupController.instance.ShowInfoSaveFailed();
		else if (StrategyManager.instance.strategy.isValid)
			UIPopupController.instance.ShowInfoSaveSuccessfulAndValid();
		else
			UIPopupController.instance.ShowInfoSaveSuccessfulButInvalid();
	}

	/// <summary>
	/// Loads a strategy's data into the StrategyManager; false when it could not be had.
	/// </summary>
	static IEnumerator LoadStrategy(int id, System.Action<bool> done) {
		var request = ServerBindings.GetStrategyData(id);
		yield return Send(request);
		if (!Succeeded(request.response)) {
			done(false);
			yield break;
		}
		// Set only after a successful fetch, so a failed load keeps the previous id.
		strategyId = id;
		// done(true) comes only after deserialization has finished.
		yield return StrategyManager.instance.Deserialize(request.response.body[0].data);
		done(true);
	}

	public static void GetStrategyData(int strategyId, bool edit) {
		Run(LoadStrategy(strategyId, loaded => {
			if (loaded)
				ServerDispatcher.instance.OpenStrategy(edit, instance.isBuilderUsable);
		}));
	}

	#endregion

	#region Playbooks

	public static void GetPlaybookData(int playbookId) {
		Run(GetPlaybookDataCoroutine(playbookId));
	}

	static IEnumerator GetPlaybookDataCoroutine(int playbookId) {
		var request = ServerBindings.GetPlaybookData(playbookId);
		yield return Send(request);
		// A failed fetch leaves an empty list, and a count of 0 is still reported.
		playbookStrategies = Succeeded(request.response) ? request.response.body : new List<string>();
		ServerDispatcher.instance.OnPlaybookOpened(playbookStrategies.Count);
	}

	public static void OpenPlaybookStrategy(int index) {
		// Out-of-range indexes are ignored, so "next" on the last entry does nothing and leaves
		// playbookIndex unchanged.
		if (index < 0 || index >= playbookStrategies.Count)
			return;
		// Set before loading, so the index moves even when the load then fails.
		playbookIndex = index;
		Run(LoadStrategy(int.Parse(playbookStrategies[index]), loaded => {
			if (loaded)
				ServerDispatcher.instance.OnPlaybookStrategyLoaded();
		}));
	}

	public static void OpenNextPlaybookStrategy() {
		OpenPlaybookStrategy(playbookIndex + 1);
	}

	public static void OpenPreviousPlaybookStrategy() {
		OpenPlaybookStrategy(playbookIndex - 1);
	}

	#endregion

	#region Lobbies

	public static bool isMemberCaptain(int userId) {
		// The captain is the lobby's host; this is false when no lobby is loaded.
		return lobby != null && lobby.host == userId;
	}

	public static void GetLobbyData(int lobbyId) {
		Run(GetLobbyDataCoroutine(lobbyId));
	}

	static IEnumerator GetLobbyDataCoroutine(int lobbyId) {
		var request = ServerBindings.GetLobby(lobbyId);
		yield return Send(request);
		// A failed fetch clears the lobby and reports 0 strategies.
		lobby = Succeeded(request.response) ? request.response.body[0] : null;
		ServerDispatcher.instance.OnLobbyOpened(lobby == null ? 0 : lobby.strategies.Count);
	}

	public static void OpenLobbyStrategy(int index) {
		if (lobby == null || index < 0 || index >= lobby.strategies.Count)
			return;
		// As with playbooks, the index moves before the load result is known.
		lobbyIndex = index;
		Run(LoadStrategy(int.Parse(lobby.strategies[index]), loaded => {
			if (loaded)
				ServerDispatcher.instance.OnLobbyStrategyLoaded(user != null && isMemberCaptain(user.user_id));
		}));
	}

	public static void OpenNextLobbyStrategy() {
		OpenLobbyStrategy(lobbyIndex + 1);
	}

	public static void OpenPreviousLobbyStrategy() {
		OpenLobbyStrategy(lobbyIndex - 1);
	}

	/// <summary>
	/// The captain starts the lobby's playback from this time.
	/// </summary>
	public static void StartLobbyFrom(float time) {
		// Only forwards the time to ServerDispatcher.
		ServerDispatcher.instance.OnLobbyStart(time);
	}

	#endregion
}
