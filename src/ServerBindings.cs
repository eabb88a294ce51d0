/*
 * Declares the data shapes exchanged with the web API and static factories that describe each
 * call. A factory returns a PMServer.ServerRequestData holding the URL, an optional request body,
 * an HTTP method where one is given, and a requiresSessionId flag. Nothing in this class sends a
 * request; each descriptor is handed to PMServer. Field names mirror the server's snake_case keys,
 * so renaming a field changes what is read or written.
 */
using System.Collections.Generic;
using UnityEngine;
using BestHTTP;
using System;
using System.ComponentModel;

public class ServerBindings : MonoBehaviour
{
	/// <summary>
	/// Read once, when the type is initialized; if the environment variable is absent the built-in
	/// base is used. Every API path is appended directly, so the value must end with a slash.
	/// </summary>
	public static readonly string serverApiBase = System.Environment.GetEnvironmentVariable("KATANA_API_BASE") ?? "https://api.strategyboard.example/v1.0/";
	public const string websiteBase = "https://strategyboard.example/";
	public const string fireBase = "https://YOUR_FIREBASE_APP.firebaseio.com/";
	
	public class Empty {}
	
	/// <summary>
	/// Common envelope: head carries the status code, type and messages.
	/// </summary>
	public class Response
	{
		public Head head;
		
		public class Head
		{
			public int status_code;
			public string status_type;
			public List<string> status_msg;
		}
	}
	
	/// <summary>
	/// The body is always a list, even for single results. CreateStrategy's new id, for example,
	/// arrives as a one-element list of int.
	/// </summary>
	public class Response<T> : Response
	{
		public List<T> body;
	}
	
	public class GetSessionResponse
	{
		public string session_token;
		public System.DateTime expiry_date;
	}
	
	public class AuthenticateRequest
	{
		public string email;
		public string password;
	}
	
	public class UserData
	{
		public int user_id;
		public int active_lobby_id;
		public string username;
		public string email;
		public string first_name;
		public string last_name;
		public string introduction;
		public System.DateTime born_date;
		public string recruited_by_id;
		public System.DateTime created_date;
		public int country_id;
		public string team;
		public int deactivated;
		public string profile_picture_url;
		public int is_builder;
		public int builder_purchase;
	}
	
	public class Strategy
	{
		public int map_id;
		public int type_id;
		public int eco_id;
		public int difficulty_id;
		public int side_id;
		public int status_id;
		public string name;
		public int learning_mode;
		public int round_duration;
		public string description;
	}
	
	public class Data
	{
		public string data;
	}
	
	public class Lobby
	{
		public int host;
		public List<int> members;
		public List<string> strategies;
	}
	
	public class LobbyInfo
	{
		public int lobby_id;
		public int host_id;
		public int is_playbook;
		public string playbook_name;
		public List<LobbyInfoMember> members;
	}
	
	public class LobbyInfoMember : INotifyPropertyChanged
	{
		public int id;
		
		/// <summary>
		/// Computed through PMServer on every read rather than stored, so no change event fires by
		/// itself. Call NotifyPropertyChanged("isHost") when captaincy changes.
		/// </summary>
		[Bindable] public bool isHost{ get { return PMServer.isMemberCaptain (id);	} }
		[Bindable] public string username;
		
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Raises the event with a null sender, so listeners can rely only on the property name.
		/// </summary>
		public void NotifyPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null) {
				PropertyChanged(null, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
	
	public class Playbook
	{
		public int playbook_id;
		public int user_id;
		public int map_id;
		public string name;
		public string Aztec;
	}
	
	public class Version
	{
		public float version;
	}
	
	/// <summary>
	/// GetSession and this call are the only factories here that leave requiresSessionId unset;
	/// every other request expects a session token.
	/// </summary>
	public static PMServer.ServerRequestData<Empty, Response<Version>> GetClientVersion()
	{
		return new PMServer.ServerRequestData<Empty, Response<Version> >(
				serverApiBase + "native/info");
	}
	
	public static PMServer.ServerRequestData<Empty, Response<GetSessionResponse> > GetSession()
	{
		return new PMServer.ServerRequestData<Empty,Response<GetSessionResponse>>(
				serverApiBase + "users/session");
	}
	
	/// <summary>
	/// The login itself is flagged as needing a session id, so a session must be obtained before
	/// credentials are posted.
	/// </summary>
	public static PMServer.ServerRequestData<AuthenticateRequest, Response<UserData>> Authenticate(AuthenticateRequest request)
	{
		return new PMServer.ServerRequestData<AuthenticateRequest, Response<UserData> > (
				serverApiBase + "users/login", request, HTTPMethods.Post)
				{ requiresSessionId = true };
	}
	
	public static PMServer.ServerRequestData<Strategy, Response<int> > CreateStrategy(Strategy request)
	{
		return new PMServer.ServerRequestData<Strategy, Response<int> > (
				serverApiBase + "users/me/strategies", request, HTTPMethods.Post)
				{ requiresSessionId = true };
	}
	
	/// <summary>
	/// Posts strategy metadata to the strategy's own path. SaveStrategyData posts the serialized
	/// content, wrapped in Data, to its /data sub-path.
	/// </summary>
	public static PMServer.ServerRequestData<Strategy, Response<Empty> > ModifyStrategy(Strategy request, int strategyId)
	{
		return new PMServer.ServerRequestData<Strategy,Response<Empty>>(
				serverApiBase + "strategies/" + strategyId, request, HTTPMethods.Post)
				{ requiresSessionId = true };
	}
	
	public static PMServer.ServerRequestData<Data, Response<Empty> > SaveStrategyData(Data request, int strategyId)
	{
		return new PMServer.ServerRequestData<Data, Response<Empty> > (
				serverApiBase + "strategies/" + strategyId + "/data", request, HTTPMethods.Post)
				{ requiresSessionId = true };
	}
	
	public static PMServer.ServerRequestData<Empty, Response<Data> > GetStrategyData(int strategyId)
	{
		return new PMServer.ServerRequestData<Empty, Response<Data> > (
				serverApiBase + "strategies/" + strategyId + "/data")
				{ requiresSessionId = true };
	}
	
	public static PMServer.ServerRequestData<Empty, Response<Playbook> > GetPlaybook(int playbookId)
	{
		return new PMServer.ServerRequestData<Empty, Response<Playbook> > (
				serverApiBase + "playbooks/" + playbookId)
				{ requiresSessionId = true };
	}
	
	/// <summary>
	/// The playbook content comes back as a list of plain strings, unlike GetStrategyData, whose
	/// body is wrapped in Data.
	/// </summary>
	public static PMServer.ServerRequestData<Empty, Response<string> > GetPlaybookData(int playbookId)
	{
		return new PMServer.ServerRequestData<Empty, Response<string> > (
				serverApiBase + "playbooks/" + playbookId + "/data")
				{ requiresSessionId = true };
	}
	
	public static PMServer.ServerRequestData<Empty, Response<Lobby> > GetLobby(int lobbyId)
	{
		return new PMServer.ServerRequestData<Empty,Response<Lobby>> (
				serverApiBase + "lobbies/" + lobbyId)
				{ requiresSessionId = true };
	}
	
	public static PMServer.ServerRequestData<Empty, Response<string> > GetActiveLobbyData()
	{
		return new PMServer.ServerRequestData<Empty,Response<string>>(
				serverApiBase + "lobbies/active")
				{ requiresSessionId = true };
	}
	
	public static PMServer.ServerRequestData<Empty, Response<LobbyInfo> > GetActiveLobbyInfo()
	{
		return new PMServer.ServerRequestData<Empty,Response<LobbyInfo>>(
				serverApiBase + "lobbies/active/info")
				{ requiresSessionId = true };
	}
	
	/// <summary>
	/// An explicit GET that carries a Data object and appends the client version as the v query
	/// parameter.
	/// </summary>
	public static PMServer.ServerRequestData<Data, Response<UserData>> GetUser(Data request)
	{
		return new PMServer.ServerRequestData<Data, Response<UserData>>(
			serverApiBase + "users/me" + "?v=" + UIDataAccess.instance.versionNumberFormatted, request, HTTPMethods.Get)
			{ requiresSessionId = true };
	}
	
	/// <summary>
	/// The only call built on the website base rather than the API base. The response is typed
	/// Empty, so no body is read.
	/// </summary>
	public static PMServer.ServerRequestData<Empty, Empty> LogOut()
	{
		return new PMServer.ServerRequestData<Empty, Empty>(
			websiteBase + "fe/logout")
			{ requiresSessionId = true };
	}
}
