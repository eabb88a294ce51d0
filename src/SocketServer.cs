using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

public class SocketServer : FSMPage<KatanaBuilderFSM>
{
	private TcpListener server;
	private Queue<String> messageQueue = new Queue<String>();

	/// <summary>
	/// Waits one second, then starts the listener thread on every platform except Android and
	/// iPhone.
	/// </summary>
	IEnumerator Start()
	{
		yield return new WaitForSeconds(1.0f);
		
		if (Application.platform != RuntimePlatform.Android &&
			Application.platform != RuntimePlatform.IPhonePlayer) {
			new Thread(Listen).Start ();
		}
	}
	
	private void OnApplicationFocus(bool focusStatus)
	{
		if (focusStatus && Application.platform == RuntimePlatform.Android)
		{
			string recievedMessage = CustomUrlSchemeAndroid.GetLaunchedUrl(true);
			if (!string.IsNullOrEmpty(recievedMessage)) {
				OnMessageRecieved (recievedMessage);
			}
		}
	}
	
	
	/// <summary>
	/// The lock is held only while dequeuing, so message handling, which touches Unity objects,
	/// runs on the main thread without blocking the listener.
	/// </summary>
	private void Update()
	{
		while (true)
		{
			String recievedMessage;
			lock (messageQueue)
			{
				if (messageQueue.Count == 0)
				{
					break;
				}
				
				recievedMessage = messageQueue.Dequeue();
			}
			
			OnMessageRecieved (recievedMessage);
		}
	}

	/// <summary>
	/// Each accepted connection counts as one message. The stream is read in 256-byte chunks until
	/// the client closes, which makes Read return 0, and is decoded as ASCII. An IO error drops
	/// only that connection, while a SocketException ends the loop and stops the listener.
	/// </summary>
	void Listen()
	{
		try
		{
			Int32 port = 13000;
			IPAddress localAddr = IPAddress.Parse
				("127.0.0.1");

			server = new TcpListener(localAddr, port);

			server.Start();

			Byte[] bytes = new Byte[256];

			while (true)
			{
				Debug.Log("Waiting for a connection... ");

				TcpClient client = server.AcceptTcpClient();

				NetworkStream stream = client.GetStream();
				
				StringBuilder dataSB = new StringBuilder();
				
				int i;
				try
				{
					while ((i = stream.Read(bytes, 0, bytes.Length)) != 0)
					{
						dataSB.Append(System.Text.Encoding.ASCII.GetString(bytes, 0, i));
					}
				}
				catch (System.IO.IOException e)
				{
					Debug.LogException(e);
					client.Close();
					continue;
				}

				client.Close();
				
				string data = dataSB.ToString();
				lock (messageQueue)
				{
					messageQueue.Enqueue(data);
				}
			}
		}
		catch (SocketException e)
		{
			Debug.LogException(e);
		}
		finally
		{
			server.Stop();
		}
		
		Debug.Log("\nHit enter to continue...");
	}

	private void OnMessageRecieved(String message)
	{
		StartCoroutine(OnMessageRecievedCoroutine(message));
	}
	
	IEnumerator OnMessageRecievedCoroutine(String message)
	{
		Debug.LogWarning("Message received");
		
		//cut off the tail
		if (message.Contains ("#")) {
			message = message.Substring(0, message.IndexOf ("#"));
		}
		
		if (!message.StartsWith ("katana://")) {
			Debug.LogError ("Invalid socket message");
			yield break;
		}
		
		string[] parameters = message.Substring(9).Split('/');
		
		if (parameters.Length < 2) {
			Debug.LogError ("Too few parameters");
			yield break;
		}

		// editstrategy, createstrategy and viewstrategy wait for OnGotSessionId before continuing.
		// loginsuccess, viewlobby and viewplaybook start it and go on without waiting.
		if (parameters [1].Equals ("loginsuccess")) {
			PMServer.OnGotSessionId(parameters[0]);
			ServerDispatcher.instance.OnURLLoginSuccess ();
		} else if (parameters [1].Equals ("editstrategy")) {
			yield return PMServer.OnGotSessionId(parameters[0]);
			int strategyId = int.Parse(parameters [2]);
			PMServer.GetStrategyData (strategyId, true);
		} else if (parameters [1].Equals ("createstrategy")) {
			yield return PMServer.OnGotSessionId(parameters[0]);
			ServerDispatcher.instance.OnURLCreateStrategy ();
		} else if (parameters [1].Equals ("viewstrategy")) {
			yield return PMServer.OnGotSessionId(parameters[0]);
			int strategyId = int.Parse(parameters [2]);
			PMServer.GetStrategyData (strategyId, false);
		} else if (parameters [1].Equals ("viewlobby")) {
			PMServer.OnGotSessionId(parameters[0]);
			int lobbyId = int.Parse(parameters [2]);
			PMServer.GetLobbyData (lobbyId);
		} else if (parameters [1].Equals ("viewplaybook")) {
			PMServer.OnGotSessionId(parameters[0]);
			int playbookId = int.Parse(parameters [2]);
			PMServer.GetPlaybookData (playbookId);
		} else {
			Debug.LogError ("Invalid message");
			yield break;
		}
	}

	/// <summary>
	/// Stopping the listener makes the blocked AcceptTcpClient on the listener thread throw a
	/// SocketException, which ends that thread's loop.
	/// </summary>
	void OnApplicationQuit()
	{
		if (server != null) {
			server.Stop();
		}
		Debug.Log(" >> exit");
	}
}
