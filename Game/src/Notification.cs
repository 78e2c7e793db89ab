/*
 * Schedules a repeating local reminder while the app is paused and routes incoming push messages.
 * recvMessage and receivePush both parse an outer JSON object, then parse its "content" string as
 * a second JSON object and pass it to handlePushMessage. recvMessage clears fromBackground and
 * receivePush sets it. That flag, together with isFirstSinceStartGame, decides whether a message
 * only arms canJump, opens the message page or shows a popup.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using LitJson;
using WebSocketSharp;

public class Notification : MonoBehaviour
{
	private static Notification _instance;
	private bool fromBackground;
	private bool canJump;
	private bool isFirstSinceStartGame = true;

	private string[] localmsgs = new string[] { 
		"亲，好几天没有活动大脑了吧，快来锻炼一下吧！",  
		"小伙伴都想你了，快去虐他们一下吧！", 
		"大脑训练没有捷径，唯有坚持，快来PK吧！"};
	
	void Awake ()
	{
		BroadcastManager.GetInstance().register("Notification", "pushWindow", pushWindow);
	}
	
	void OnDestroy() {
		BroadcastManager.GetInstance().unregister("Notification", "pushWindow");
	}
	
	/// <summary>
	/// Looks up the scene's instance with FindObjectOfType on first use and caches it; if none
	/// exists it logs an error and returns null.
	/// </summary>
	public static Notification GetInstance()
	{
		if (!_instance) {
			_instance = (Notification)FindObjectOfType(typeof(Notification));
			if (!_instance)
				Debug.LogError("There needs to be one active GameController script on a GameObject in your scene.");
		}
		return _instance;
	}

	void OnApplicationPause (bool paused)
	{
		if (paused)
		{
			var days = 3;
			var r = UnityEngine.Random.Range(0, localmsgs.Length);
			var msg = localmsgs[r];
			// Three days gives 259200 seconds, used both as the first delay and as the repeat
			// interval; id 1 is the same id cancelled when the app resumes.
			int seconds = (int)TimeSpan.FromDays((double)days).TotalSeconds;
			LocalNotification.SendRepeatingNotification (1, seconds, seconds, "BrainPK", msg, new UnityEngine.Color32 (0x00, 0x00, 0x00, 0x00), true, true, true);
		} else {
			LocalNotification.CancelNotification (1);
		}
	}
	
	public void NotificationMessage(string message, DateTime newDate, bool isRepeatDay)
	{
		if(newDate>DateTime.Now)
		{
		}
	}
	
	public bool canJumpFromPush()
	{
		return canJump;
	}
	
	public void setJumpPush(bool value)
	{
		canJump = value;
	}
	
	public void setIsFirst(bool value)
	{
		isFirstSinceStartGame = value;
		
	}
	
	void handlePushMessage(JsonData data)
	{
		// The first message since the game started never navigates or pops up. It clears the flag
		// even when there is no "code" key, and sets canJump only when a code is present, for
		// canJumpFromPush to report.
		if (isFirstSinceStartGame)
		{
			isFirstSinceStartGame = false;
			if(data==null || (data!=null && !data.Keys.Contains("code")))
				return;
			canJump = true;
		}
		else if (fromBackground)
		{
			if(data==null || (data!=null && !data.Keys.Contains("code")))
				return;
			int code = (int)data["code"];
			switch(code)
			{
			case 1:
			case 2:
			case 3:
				SceneManager.GetInstance().ToMessagePage();
				break;
			}
		}
		else
		{
			if(data==null || (data!=null && !data.Keys.Contains("code")))
				return;
			int code = (int)data["code"];
			// The popup receives now as ToFileTimeUtc (100-nanosecond units since 1601 UTC) minus
			// the message's "time". Codes other than 1 to 3 are ignored.
			long time = (long)data["time"];
			long nowtime = DateTime.Now.ToFileTimeUtc();
			switch(code)
			{
			case 1:
			{
				PopupManager.GetInstance().PopupMessage("pushWindow", "收到一条好友请求", nowtime - time);
				break;
			}
			case 2:
			{
				PopupManager.GetInstance().PopupMessage("pushWindow", "收到一条PK请求", nowtime - time);
				break;
			}
			case 3:
			{
				PopupManager.GetInstance().PopupMessage("pushWindow", "收到一条消息", nowtime - time);
				break;
			}
			}
		}
	}
	
	void recvMessage(string jsonString)
	{
		fromBackground = false;
		Debug.Log("MiPush:\t" + jsonString);
		
		if (string.IsNullOrEmpty(jsonString))
			return;
		
		JsonData content = null;
		JsonData jsonData = JsonMapper.ToObject(jsonString);
		if (jsonData!=null && jsonData.Keys.Contains("messageId")) {
			content = JsonMapper.ToObject((string)jsonData["content"]);
			handlePushMessage(content);
		}
		if (jsonData!=null && jsonData.Keys.Contains("command")) {
		}
	}
	
	public void receivePush(string msg)
	{
		fromBackground = true;
		Utils.debug("got push message: {0}", msg);
		if (string.IsNullOrEmpty(msg))
			return;
		
		JsonData content = null;
		JsonData jsonData = JsonMapper.ToObject(msg);
		if (jsonData!=null && jsonData.Keys.Contains("messageId")) {
			content = JsonMapper.ToObject((string)jsonData["content"]);
			handlePushMessage(content);
		}
	}
	void pushWindow(JsonData data) {
	}
}
