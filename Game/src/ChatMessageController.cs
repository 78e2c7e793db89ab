/*
 * Drives one chat conversation view. Broadcast events open a conversation and fetch inbox pages
 * from LoginManager, and the replies are fed into the ChatMessageList component. Each request goes
 * out through GetUserInboxMsg with the partner's guid and a time cursor. The reply comes back
 * later as a "ChatMessage" broadcast to AddChatMessage, which acts on the mode that the requesting
 * method left in state. datalist mirrors the shown messages newest first: index 0 is the newest
 * and the last entry is the oldest.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;

public class ChatMessageController : MonoBehaviour
{
	/// <summary>
	/// Fetched from the same GameObject in Awake, which replaces any Inspector value. It raises the
	/// scroll, delete and click events this controller handles.
	/// </summary>
	public 	ChatMessageList chatlist;
	/// <summary>
	/// Holds the text of the last SendMessage call so AddMsgInList can show it once the send is
	/// acknowledged. A second send before that acknowledgement replaces it.
	/// </summary>
	string mymessage;
	
	public  RectTransform pagecontainer;
	
	/// <summary>
	/// Guid of the conversation partner. ToChatPage reads it from the Chatguid preference, and it
	/// goes with every inbox request and sent message.
	/// </summary>
	public	string targuid;
	/// <summary>
	/// Set by GetInfoUp and GetInfoDown and cleared when AddChatMessage runs. While it is set,
	/// further scroll loads are ignored.
	/// </summary>
	private	bool getting;
	private bool timeout;
	
	/// <summary>
	/// Mode for the next reply: change fills a fresh conversation, loadold appends older pages at
	/// the end, and loadnew puts newer messages at the front.
	/// </summary>
	public ChatState state ;
	
	List<JsonData> datalist = new List<JsonData>();
	/// <summary>
	/// Collects unseen messages across loadnew replies until one reply overlaps datalist. It is
	/// emptied once they are shown.
	/// </summary>
	List<JsonData> newchatstore = new List<JsonData>();

	
	private ChatMessageController(){}
	static ChatMessageController _instance = null;
	
	public static ChatMessageController GetInstance()
	{
		if (_instance == null)
		{
			_instance = new ChatMessageController ();
		}
		return _instance;
	}
	
	void Awake()
	{
		// Replaces the static instance with the live component, so later GetInstance calls return
		// it.
		_instance = this;
		
		chatlist = GetComponent<ChatMessageList>();
		chatlist.loadOldMessage += GetInfoUp;
		chatlist.loadNewMessage += GetInfoDown;
		chatlist.OnDelete += DeleteMsg;
		chatlist.OnClick += Click;
		// Each handler is registered under the ChatController key, and OnDestroy removes the same
		// five names. An event added here needs a matching unregister.
		BroadcastManager.GetInstance ().register ("ChatController", "ChatPage", ToChatPage);
		BroadcastManager.GetInstance ().register ("ChatController", "ChatMessage", AddChatMessage);
		BroadcastManager.GetInstance ().register ("ChatController", "PushNewChatMessage", AddNewMessage);
		BroadcastManager.GetInstance ().register ("ChatController", "CleanChatUI", CleanChatUI);
		BroadcastManager.GetInstance ().register ("ChatController", "AddNewChatMessage", AddMsgInList);
	}
	
	void OnDestroy()
	{
		BroadcastManager.GetInstance ().unregister ("ChatController", "ChatPage");
		BroadcastManager.GetInstance ().unregister ("ChatController", "ChatMessage");
		BroadcastManager.GetInstance ().unregister ("ChatController", "PushNewChatMessage");
		BroadcastManager.GetInstance ().unregister ("ChatController", "CleanChatUI");
		BroadcastManager.GetInstance ().unregister ("ChatController", "AddNewChatMessage");
	}

	void CleanChatUI(JsonData data)
	{
		chatlist.DeleteChatUI ();
	}

	/// <summary>
	/// Opens the conversation saved in preferences: it clears datalist, sends the nickname cut by
	/// Global.CutString to the ChatTitle listener, and asks for the newest page with the current
	/// time as cursor.
	/// </summary>
	void ToChatPage(JsonData data)
	{
		state = ChatState.change ;
		datalist.Clear ();
		
		targuid = PlayerPrefs.GetString ("Chatguid");
		JsonData data1 = new JsonData ();
		data1 ["title"] = Global.CutString(PlayerPrefs.GetString ("Chatnickname"),15);
		BroadcastManager.GetInstance ().BroadCast ("ChatTitle", data1);
		LoginManager.GetInstance ().GetUserInboxMsg (targuid, Global.ComTime());
	}
	private void AddChatMessage(JsonData data)
	{
		getting = false;

		// A reply with no msgs array or an empty one only clears getting.
		if(!data.Keys.Contains("msgs") || (data.Keys.Contains("msgs") && data["msgs"].Count < 1))
		{
			return ;
		}
		
		int msgnum = data ["msgs"].Count;

		if (state == ChatState.change || state == ChatState.loadold) 
		{
			List<JsonData> js = new List<JsonData>();
			for (int i = 0; i < data["msgs"].Count; i++) {
				js.Add(data["msgs"][i]);
			}
			datalist.AddRange(js);
			chatlist.RefreshInfo (js);
		} 
		else if (state == ChatState.loadnew) 
		{
			// If the reply's first id equals datalist's newest, nothing has arrived since, so
			// nothing changes.
			if(datalist.Count > 0 && (string)data ["msgs"] [0] ["msgid"] == (string)datalist [0] ["msgid"])
			{
				return;
			}
			if(datalist.Count > 0)
			{
				// Messages before the first one whose id is already in datalist are stored. Once a
				// match is found the flag stays set, so later messages are not stored. For reply
				// ids C, B, A with A already in datalist, C and B are stored.
				bool containsnewdata = false;
				for(int i = 0 ;i < data["msgs"].Count ;i ++)
				{
					for(int j = 0 ; j < datalist.Count; j++)
					{
						if((string)data["msgs"][i]["msgid"] == (string)datalist[j]["msgid"])
						{
							containsnewdata = true;
							break;
						}
					}
					if(!containsnewdata)
					{
						newchatstore.Add(data["msgs"][i]);
					}
				}
				if(!containsnewdata)
				{
					// When nothing overlaps, the gap may hold more, so the next page is requested
					// from the oldest stored time. state stays loadnew, so that reply continues
					// the collection here.
					LoginManager.GetInstance().GetUserInboxMsg (targuid, (long)newchatstore[newchatstore.Count -1 ]["time"]);
				}
				else if(newchatstore.Count > 0)
				{
					// Stored messages run newest first, so they go to the list oldest first.
					// datalist then becomes the stored messages followed by its old contents,
					// keeping the newest at index 0.
					for(int i = newchatstore.Count - 1; i >= 0; i--)
					{
						chatlist.AddNewMessage(newchatstore[i]);
					}
					List<JsonData> olddata = new List<JsonData>(datalist);
					datalist.Clear();
					datalist.AddRange(newchatstore);
					datalist.AddRange(olddata);
					newchatstore.Clear();
				}
			}
			else
			{
				// With an empty datalist, the whole reply is shown through RefreshInfo and becomes
				// datalist.
				for(int i = 0 ;i < msgnum ;i ++)
				{
					newchatstore.Add(data["msgs"][i]);
				}
				chatlist.RefreshInfo(newchatstore);
				datalist.AddRange(newchatstore);
				newchatstore.Clear();
			}
			
		}
	}
	
	/// <summary>
	/// A push only triggers a loadnew fetch; its payload is not read.
	/// </summary>
	private void AddNewMessage(JsonData data)
	{
		GetInfoDown ();
	}
	/// <summary>
	/// Null or empty text is dropped. The message appears in the list only when the
	/// AddNewChatMessage acknowledgement arrives.
	/// </summary>
	public void SendMessage(string msg)
	{
		if(string.IsNullOrEmpty(msg))
		{
			return ;
		}
		mymessage = msg;
		LoginManager.GetInstance ().SendUserInboxMsg (targuid, mymessage);
	}
	
	public void AddMsgInList(JsonData data)
	{
		// Uses mymessage, the current user, and the acknowledgement's timestamp and nested msgid,
		// then inserts the entry at datalist index 0 as the newest.
		JsonData json = new JsonData ();
		// The list shows a message from these fields, as the stored ones carry them.
		json ["message"] = mymessage;
		json ["username"] = LoginManager.GetInstance ().user.username;
		json ["userinfo"] = new JsonData ();
		json ["userinfo"] ["headimguri"] = LoginManager.GetInstance ().user.headimguri;
		json ["time"] = data ["timestamp"];
		json["msgid"] = data ["msgid"] ["msgid"];
		// True when the user's guid sorts before the partner's under string.Compare; for guids
		// "a1" and "b2" it is true.
		json ["sendFlag"] = (string.Compare (LoginManager.GetInstance ().user.guid, PlayerPrefs.GetString ("Chatguid")) < 0);

		chatlist.AddNewMessage (json);
		datalist.Insert (0, json);
	}
	
	
	void Click(int index)
	{
	}
	
	
	/// <summary>
	/// Loads older messages when the list scrolls up. With nothing loaded it starts from the
	/// current time; otherwise it starts from the oldest entry's time.
	/// </summary>
	void GetInfoUp()
	{
		// The state is set after the busy check, so a reply that is already pending keeps its mode.
		if(getting)
		{
			return ;
		}
		state = ChatState.loadold;
		getting = true;
		if (datalist.Count < 1) 
		{
			LoginManager.GetInstance ().GetUserInboxMsg (targuid, Global.ComTime());
		} 
		else
		{
			LoginManager.GetInstance().GetUserInboxMsg(targuid, (long)datalist[datalist.Count - 1]["time"]);
		}
		timeout = false;
		StartCoroutine (DoTimer (1));
	}
	
	/// <summary>
	/// Adds Time.deltaTime each frame until t seconds have passed, then sets timeout, which ends
	/// the loop. Callers reset timeout first, or the loop would end at once.
	/// </summary>
	private IEnumerator DoTimer(float t)
	{
		float timer = 0;
		while (!timeout) 
		{
			timer += Time.deltaTime;
			if(timer >= t)
			{
				timeout = true;
			}
			yield return null;		
		}
	}
	
	/// <summary>
	/// Fetches the newest page with the current time as cursor. It is ignored while another request
	/// is pending.
	/// </summary>
	void GetInfoDown()
	{
		if(getting)
		{
			return ;
		}
		state = ChatState.loadnew;
		getting = true;
		LoginManager.GetInstance().GetUserInboxMsg(targuid, Global.ComTime());
		timeout = false;
		StartCoroutine (DoTimer (1));
	}
	
	/// <summary>
	/// index must be a valid datalist position; a larger one throws ArgumentOutOfRangeException.
	/// </summary>
	void DeleteMsg(int index)
	{
		datalist.Remove (datalist [index]);
	}
}
