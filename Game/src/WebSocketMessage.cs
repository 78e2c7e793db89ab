/*
 * Scene singleton that sits between game code and GameMessageHandler. Outgoing calls wrap their
 * payloads in JsonData and pass them with the cached player id to the handler. Incoming handler
 * events are logged and rebroadcast through BroadcastManager under a matching name. sendPK should
 * run before the other sends, because it sets the player id they use.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Collections.Generic;
using UnityEngine.Events;
using System;

public class WebSocketMessage : MonoBehaviour
{
	private static WebSocketMessage _instance;
	public GameMessageHandler handler;
	public RealtimeDataController controller;

	public bool connect;

	private string playerid = string.Empty;
	private Queue<string> q = new Queue<string>();
	public static WebSocketMessage GetInstance()
	{
		// The lookup runs only while no instance is cached; a missing component logs an error and
		// returns null.
		if (!_instance) 
		{
			_instance = (WebSocketMessage)FindObjectOfType (typeof(WebSocketMessage));
			if (!_instance) 
			{
				Debug.LogError ("There needs to be one active WebSocketMessage script on a GameObject in your scene.");
			}
		}
		return _instance;
	}

	void Start ()
	{
		// Listeners are attached only if a handler was assigned before Start; assigning one later
		// wires no callbacks.
		if(handler!=null)
		{
			handler.onMatched.AddListener(onMatched);
			handler.onGames.AddListener(onGames);
			handler.onResult.AddListener(onResult);
			handler.onGameData.AddListener(onGameData);
			handler.onTimeSync.AddListener(onTimeSync);
		}
	}

	void Update ()
	{

	}

	public void Connect(string pkroom)
	{
		// Reconnecting requires both a controller and the connect flag; the old socket is closed
		// first so only one stays live.
		if(controller!=null && connect)
		{
			controller.close ();
			controller.connect (pkroom);
		}
	}

	public void Disconnect()
	{
		if(controller!=null)
		{
			controller.close ();
		}
	}

	public void sendPK(JsonData d)
	{
		if(handler!=null)
		{
			// The id from the caller's data is cached for all later sends; an empty one is
			// replaced by a fresh GUID.
			playerid = d["playerid"].ToString();
			if(string.IsNullOrEmpty(playerid))
			{
				playerid = Guid.NewGuid().ToString();
			}
			
			handler.sendPK(playerid, d);
			
			Utils.print (LogLevel.DEBUG, "sendPK\n{0}", d.ToJson());
		}
	}

	public void sendFindGame()
	{
		if(handler!=null)
		{
			handler.sendFindGame(playerid);
			Utils.print (LogLevel.DEBUG, "sendFindGame");
		}
	}

	public void sendArbitrate(JsonData d)
	{
		if(handler!=null)
		{
			// Only gmid is forwarded, nested as {"choose":{"gmid":...}}.
			JsonData data = new JsonData();
			data["choose"] = new JsonData();
			data["choose"]["gmid"] = d["gmid"];
			
			handler.sendArbitrate(playerid, data);
			
			Utils.print (LogLevel.DEBUG, "sendArbitrate\n{0}", data.ToJson());
		}
	}
	
	public void sendFaceData(string name)
	{
		if(handler!=null)
		{
			JsonData data = new JsonData();
			data["type"] = "emotion";
			data["image"] = name;
			handler.sendGameData(playerid, data);
		}	
	}
	
	public void sendScoreData(JsonData d)
	{
		if(handler!=null)
		{
			// The caller's JsonData is changed in place, gaining type "peerscore".
			d["type"] = "peerscore";
			handler.sendGameData(playerid, d);
			Utils.print (LogLevel.DEBUG, "sendScoreData:\n{0}", d.ToJson());
		}	
	}
	
	public void sendTimeSyncData(JsonData d)
	{
		if(handler!=null)
		{
			// Unlike the other sends, time sync passes no player id.
			handler.sendTimeSync(d);
			Utils.print (LogLevel.DEBUG, "sentTimeSync");
		}
	}
	
	public void sendStartGame()
	{
		if(handler!=null)
		{
			JsonData data = new JsonData();
			data["type"] = "startgame";
			
			handler.sendGameData(playerid, data);
			
			Utils.print (LogLevel.DEBUG, "sentStartGame\n{0}", data.ToJson());
		}
	}

	/// <summary>
	/// Each receive handler logs the raw data, then rebroadcasts message.data under its own event
	/// name, here "onMatched".
	/// </summary>
	private void onMatched(GameMessageHandler.GameMessage message)
	{
		Utils.print (LogLevel.DEBUG, "{0} <<<< {1}", "OnMatch", message.getDataString ());

		BroadcastManager.GetInstance ().BroadCast("onMatched", message.data);
	}

	private void onGames(GameMessageHandler.GameMessage message)
	{
		Utils.print (LogLevel.DEBUG, "{0} <<<< {1}", "OnGame", message.getDataString ());

		BroadcastManager.GetInstance ().BroadCast("onGames", message.data);
	}

	private void onResult(GameMessageHandler.GameMessage message)
	{
		Utils.print (LogLevel.DEBUG, "{0} <<<< {1}", "OnResult", message.getDataString ());

		BroadcastManager.GetInstance ().BroadCast("onResult", message.data);
	}

	private void onGameData(GameMessageHandler.GameMessage message)
	{
		Utils.print (LogLevel.DEBUG, "{0} <<<< {1}", "OnGameData", message.getDataString ());
		
		BroadcastManager.GetInstance ().BroadCast("onGameData", message.data);
	}

	private void onTimeSync(GameMessageHandler.GameMessage message)
	{
		Utils.print (LogLevel.DEBUG, "{0} <<<< {1}", "OnTimeSync", message.getDataString ());

		BroadcastManager.GetInstance ().BroadCast("onTimeSync", message.data);
	}
}
