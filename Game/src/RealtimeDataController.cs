/*
 * Wraps one WebSocketSharp connection and re-raises its open, close and message callbacks as
 * inspector-assignable UnityEvents. connect builds the URL from serverAddress and a per-instance
 * GUID, subscribes the handlers, then connects. status is written only by onOpen and onClose, and
 * send consults it.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System;
using System.IO;
using UnityEngine.Events;
using WebSocketSharp;

public class RealtimeDataController : MonoBehaviour
{
	private string connectionUUID { set; get; }
	public enum ConnectionStatus
	{
		offline = 0,
		online,
	}
	public ConnectionStatus status;
	public string serverAddress = string.Empty;

	private bool isRunning;
	private WebSocket ws;

	[Serializable]
	public class ServerConnectedEvent : UnityEvent { }
	[SerializeField]
	public ServerConnectedEvent onServerConnected = new ServerConnectedEvent();

	[Serializable]
	public class ServerDisconnectedEvent : UnityEvent { }
	[SerializeField]
	public ServerDisconnectedEvent onServerDisconnected = new ServerDisconnectedEvent();

	[Serializable]
	public class ServerMessageEvent : UnityEvent<string> { }
	[SerializeField]
	public ServerMessageEvent onServerMessage = new ServerMessageEvent();

	void Awake ()
	{
		// Generated once in Awake, so every reconnect of this component uses the same path
		// segment.
		connectionUUID = Guid.NewGuid().ToString();
	}

	void OnDestroy ()
	{
		close();
	}

	void Update ()
	{
	}

	public void connect(string host)
	{
		// The host gets a fixed domain suffix, e.g. "room1" becomes
		// "room1.service.gameserver.example".
		serverAddress = host + ".service.gameserver.example";
		connect ();
	}

	public void connect()
	{
		string url = string.Empty;
		if(Global.Target.Equals(Global.BuildTarget.Debug))
		{
			url = string.Format("ws://dev.{0}/{1}", serverAddress, connectionUUID);
		}
		else if(Global.Target.Equals(Global.BuildTarget.Release))
		{
			url = string.Format("ws://{0}/{1}", serverAddress, connectionUUID);
		}
		
		// A new socket and handler set is created on each call, so callers close the previous one
		// first.
		ws = new WebSocket(url);
		ws.OnOpen += onOpen;
		ws.OnClose += onClose;
		ws.OnError += onError;
		ws.OnMessage += onMessage;

		ws.WaitTime = TimeSpan.FromSeconds (6);
		ws.Connect();
		isRunning = true;

		Utils.print (LogLevel.DEBUG, "WebSocketConnect");
	}

	public void close()
	{
		Utils.print (LogLevel.DEBUG, "WebSocketClose");
		// Close is only called on a socket that exists and was started; isRunning is cleared
		// either way, so repeated calls only log.
		if(ws!=null && isRunning)
		{
			ws.Close();
		}
		isRunning = false;
	}
	
	public void send(string message)
	{
		Utils.print (LogLevel.DEBUG, "WebSocketSend {0}", status);
		// Messages sent while offline, including before onOpen fires, are dropped without error.
		if (status == ConnectionStatus.online) 
		{
			Utils.print (LogLevel.DEBUG, "WebSocketSendMessage");
			ws.Send(message);
		}
	}

	void onOpen (object sender, EventArgs e)
	{
		Utils.print (LogLevel.DEBUG, "WebSocketOnOpen");
		status = ConnectionStatus.online;
		onServerConnected.Invoke ();
	}

	void onClose (object sender, CloseEventArgs e)
	{
		Utils.print (LogLevel.DEBUG, "WebSocketOnClose");
		status = ConnectionStatus.offline;
		onServerDisconnected.Invoke ();
	}

	void onError (object sender, WebSocketSharp.ErrorEventArgs e)
	{
		Debug.Log(e.Exception.ToString());
	}
	
	void onMessage (object sender, MessageEventArgs e)
	{
		onServerMessage.Invoke(e.Data);
	}
}
