/*
 * Shows a paged message list in a SlidePanelForFreeList. Sliding to the top or bottom asks
 * LoginManager for message data, and the "MessageData" broadcast comes back into RefreshMessage,
 * which replaces the cached rows in saveddata. The list's delete and click callbacks index into
 * saveddata. Deletions and read marks are also written into the PlayerPrefs "MessageData" copy
 * when it exists. Click opens a popup chosen by message type and stores friendguid, pktoken and
 * operateindex, which the RequestFriend and RequestFriendPK broadcast handlers read when a result
 * of 1 arrives.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class MessageInfoController : MonoBehaviour{
	
	private SlidePanelForFreeList listmanager;
	private List<JsonData> saveddata = new List<JsonData>();
	/// <summary>
	/// Set when a request is sent and cleared only in RefreshMessage, so slides in either direction
	/// are ignored until a reply arrives.
	/// </summary>
	private bool getting;
	public int msgoffset = 0;
	public int msglimit = 10;
	private int steplength = 10;
	private string friendguid = string.Empty;
	private string pktoken = string.Empty;
	/// <summary>
	/// Cleared when a request starts and set again by DoTimer after 0.5 s of frame time.
	/// </summary>
	private bool timeout = true;
	/// <summary>
	/// Row index of the friend request last opened in Click; Approve deletes this row.
	/// </summary>
	private int operateindex = 0;
	
	public GameObject BG;
	
	// Use this for initialization
	void Awake () {
		listmanager = GetComponent<SlidePanelForFreeList>();
		listmanager.OnSlideTop += GetInfoUp;
		listmanager.OnSlideBottom += GetInfoDown;
		listmanager.OnDelete += DeleteMessage;
		listmanager.OnClick += Click;
		
		// Handlers are keyed by this GameObject's name, and OnDestroy removes the same four under
		// the same name.
		BroadcastManager.GetInstance().register(name, "MessageData", RefreshMessage);
		BroadcastManager.GetInstance().register(name, "RequestFriend", Approve);
		BroadcastManager.GetInstance().register(name, "RequestFriendPK", FriendPK);
		BroadcastManager.GetInstance().register(name, "OpenURL", OpenURL);
	}

	void OnDestroy(){
		BroadcastManager.GetInstance().unregister(name, "MessageData"); 
		BroadcastManager.GetInstance().unregister(name, "RequestFriend"); 
		BroadcastManager.GetInstance().unregister(name, "RequestFriendPK"); 
		BroadcastManager.GetInstance().unregister(name, "OpenURL"); 
	}
	
	void GetInfoUp(){
		if(getting){
			return;
		}
		getting = true;
		// msglimit is rounded up to a multiple of ten, so a limit of 15 requests 20 rows and a limit
		// from 1 to 9 requests 10.
		int msgcount = Mathf.CeilToInt (msglimit / 10f) * 10; 
		// The offset is unchanged, so a top slide reloads the current window instead of fetching
		// other rows.
		LoginManager.GetInstance().GetMessageData(msgoffset, msgcount);
		
		timeout = false;
		StartCoroutine(DoTimer(0.5f));
	}
	
	IEnumerator DoTimer(float t){
		float timer = 0;
		while(!timeout){
			timer+=Time.deltaTime;
			if(timer>=t){
				timeout = true;
			}
			yield return null;
		}
		yield break;
	}
	
	/// <summary>
	/// Grows the window by steplength and requests again from the same offset, so the reply
	/// replaces the whole list. For example, a limit of 10 becomes 20.
	/// </summary>
	void GetInfoDown(){
		if(getting){
			return;
		}
		getting = true;
		msglimit = msglimit + steplength;
		LoginManager.GetInstance().GetMessageData(msgoffset, msglimit);
		
		timeout = false;
		StartCoroutine(DoTimer(0.5f));
	}
	
	/// <summary>
	/// Each message is deep-copied by serialising and reparsing, so later status edits leave the
	/// broadcast data alone. msglimit becomes the received count: a reply of 7 rows makes the next
	/// top slide ask for 10 and the next bottom slide ask for 17.
	/// </summary>
	void RefreshMessage(JsonData data){
		getting = false;

	    List<JsonData> info = new List<JsonData>();
		for(int i=0;i<data["messages"].Count;i++){
			JsonData tmp = JsonMapper.ToObject(data["messages"][i].ToJson());
			info.Add(tmp);
		}
		msglimit = info.Count;
		RefreshPageInfo(info);
	}
	
	void RefreshPageInfo(List<JsonData> info){
		saveddata = info;
		listmanager.RefreshInfo(saveddata);
		listmanager.CheckOverState();
		
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		
		// BG is shown only while saveddata holds no rows.
		if(saveddata.Count<1){
			BG.SetActive(true);
		}else{
			BG.SetActive(false);
		}
	}
	
	/// <summary>
	/// index must lie within saveddata. The server is told status -1 for the row's _id, and then
	/// the row is removed locally. The list widget is not redrawn here; Approve calls RefreshInfo
	/// afterwards.
	/// </summary>
	public void DeleteMessage(int index){
		string guid = saveddata[index]["_id"].ToString();
		LoginManager.GetInstance().UpdateMessage(guid, -1);
		saveddata.Remove(saveddata[index]);
		StoreLocateData(saveddata);
	}
	
	/// <summary>
	/// Replaces the messages array of the cached PlayerPrefs JSON with the current rows and keeps
	/// its other fields. If no cache key exists, nothing is written.
	/// </summary>
	private void StoreLocateData(List<JsonData> data){
		if(PlayerPrefs.HasKey("MessageData")){
			JsonData messagedata = JsonMapper.ToObject(PlayerPrefs.GetString("MessageData"));
			messagedata["messages"].Clear();
			for(int i=0;i<saveddata.Count;i++){
				messagedata["messages"].Add(saveddata[i]);
			}
			PlayerPrefs.SetString("MessageData", messagedata.ToJson());
		}
	}
	
	void Click(int index){
		if(index<saveddata.Count && index>=0){
			// Only the json and string formats open a popup; any other format goes straight to the
			// read mark below.
			if( saveddata[index]["format"].ToString().Equals("json") ){
				
				string encmsg = saveddata[index]["message"].ToString();
				JsonData message = JsonMapper.ToObject( encmsg );
				
				if(saveddata[index]["type"].ToString().Equals("user.RequestFriend")){
					friendguid = message["ext"]["guid"].ToString();
					PopupManager.GetInstance().PopupFriendMessage("RequestFriend", message, "同意", "忽略");
					// Remembered so that Approve removes this request row once the popup is
					// accepted.
					operateindex = index;
				}
				
				if(saveddata[index]["type"].ToString().Equals("user.ApproveFriend")){
					friendguid = message["ext"]["guid"].ToString();
					PopupManager.GetInstance().PopupFriendMessage("ApproveFriend", message, "确定");
				}
				
				if(saveddata[index]["type"].ToString().Equals("user.RequestFriendPK")){
					// The request is treated as expired when Global.ComTime() minus the row's
					// createAt exceeds 60000; in that case only a notice is shown and no guid or
					// token is stored.
					if(Global.ComTime()-(long)saveddata[index]["createAt"]>60000){
						PopupManager.GetInstance().PopupMessage("Null", "PK请求已经过时");
					}else{
						friendguid = message["ext"]["guid"].ToString();
						pktoken = message["ext"]["pktoken"].ToString();
						PopupManager.GetInstance().PopupFriendMessage("RequestFriendPK", message, "同意", "忽略");
					}
				}
				
				if(saveddata[index]["type"].ToString().Equals("system.LevelChange")){
					PopupManager.GetInstance().PopupLevelChange("LevelChange", message);
				}
				
				if(saveddata[index]["type"].ToString().Equals("system.OpenURL")){
					JsonData content = new JsonData();
					content["message"] = (JsonData)message["content"].ToString();
					content["url"] =  (JsonData)message["ext"]["url"].ToString();
					
					PopupManager.GetInstance().PopupMessage("OpenURL", content, "查看", "忽略");
				}
			}else if( saveddata[index]["format"].ToString().Equals("string") ){
				if( saveddata[index]["type"].ToString().Equals("system") ){
					string msg = saveddata[index]["message"].ToString(); 
					PopupManager.GetInstance().PopupMessage("SystemMessage", msg, "确定");
				}
			}
			
			// Unread rows (status 0) of any type are marked 1 locally, on the server and in the
			// PlayerPrefs cache.
			if((int)saveddata[index]["status"]==0){
				saveddata[index]["status"] = 1;
				LoginManager.GetInstance().UpdateMessage(saveddata[index]["_id"].ToString(), 1);
				StoreLocateData(saveddata);
			}
		}
	}
	
	/// <summary>
	/// Depends on Click having set friendguid and operateindex for the same request.
	/// </summary>
	void Approve(JsonData data){
		if((int)data["result"]==1){
			LoginManager.GetInstance().ApproveFriend( friendguid );
			
			DeleteMessage( operateindex );
			listmanager.RefreshInfo(saveddata);
		}
	}
	
	void FriendPK(JsonData data){
		if((int)data["result"]==1){
			// The token saved is the one taken from the last clicked PK request.
			PlayerPrefs.SetString("PKToken", pktoken);
			SceneManager.GetInstance().ToBeginPKPage();
		}
	}
	
	void OpenURL(JsonData data){
		if((int)data["result"]==1){
			Application.OpenURL(data["ext"]["url"].ToString());
		}
	}
}
