using UnityEngine;
using LitJson;

/// <summary>
/// 弹窗回调：窗口关闭时带回 data（含 "keyword" 与 "result"）
/// </summary>
public delegate void PopCallback (JsonData data);

/// <summary>
/// 弹窗管理：one PopWindow of each kind under the popup canvas (inspector fields). It activates the
/// window, shows the data built from the arguments, and when the window answers it hides the window
/// and broadcasts the caller's key with the window's data, whose "result" is the answer. A key that
/// nobody registered is simply not heard.
/// </summary>
public class PopupManager : MonoBehaviour
{
	public PW_NoReply noreply;				// (key, msg): closes itself, result -1
	public PW_Single single;				// (key, msg, ok): result 1
	public PW_Choice choice;				// (key, msg, ok, cancel): ok 1, cancel 2, closed 0
	public PW_Notification notification;	// (key, msg, elapsed): closes itself, result -1
	public PW_Friend friend;				// friend messages: ok 1, cancel 2
	public PW_Level level;					// level change
	public PW_Share share;					// share targets 1..4, closed 0
	public PW_Hodeon hodeon;				// "hold on" wait page: result -1

	private static PopupManager _instance;

	public static PopupManager GetInstance ()
	{
		return _instance;
	}

	void Awake ()
	{
		_instance = this;
	}

	public void PopupMessage (string key, string msg)
	{
		Show (noreply, NewData (key, msg));
	}

	public void PopupMessage (string key, string msg, string ok)
	{
		JsonData data = NewData (key, msg);
		data ["positive"] = ok;
		Show (single, data);
	}

	public void PopupMessage (string key, string msg, string ok, string cancel)
	{
		JsonData data = NewData (key, msg);
		data ["positive"] = ok;
		data ["negative"] = cancel;
		Show (choice, data);
	}

	/// <summary>
	/// A pushed notice; elapsed is its age in file-time ticks (100 ns), shown as "x分钟前".
	/// </summary>
	public void PopupMessage (string key, string msg, long elapsed)
	{
		JsonData data = NewData (key, msg);
		data ["spacetime"] = elapsed;
		Show (notification, data);
	}

	/// <summary>
	/// Shows content["message"]; the caller's content comes back under "ext".
	/// </summary>
	public void PopupMessage (string key, JsonData content, string ok, string cancel)
	{
		JsonData data = NewData (key, Utils.getKeyValue (content, "message", string.Empty));
		data ["ext"] = content;
		data ["positive"] = ok;
		data ["negative"] = cancel;
		Show (choice, data);
	}

	public void PopupFriendMessage (string key, JsonData message, string ok)
	{
		PopupFriendMessage (key, message, ok, string.Empty);
	}

	/// <summary>
	/// message is the friend message ({content, ext{info}}); an empty cancel shows one wide button.
	/// </summary>
	public void PopupFriendMessage (string key, JsonData message, string ok, string cancel)
	{
		JsonData data = NewData (key, string.Empty);
		data ["message"] = message;
		data ["positive"] = ok;
		data ["negative"] = cancel;
		Show (friend, data);
	}

	public void PopupLevelChange (string key, JsonData message)
	{
		JsonData data = NewData (key, string.Empty);
		data ["message"] = message;
		Show (level, data);
	}

	public void PopupShareWindow (string key, string msg, string sharestate)
	{
		JsonData data = NewData (key, msg);
		data ["sharestate"] = sharestate;
		Show (share, data);
	}

	public void PopupHodeOnPage (string msg)
	{
		Show (hodeon, NewData ("HodeOnPage", msg));
	}

	public void HideHodeOnPage (JsonData data)
	{
		BroadcastManager.GetInstance ().BroadCast ("HideHodeOnPage", data);
	}

	/// <summary>
	/// Closes every shown window as if dismissed; each still reports its close result.
	/// </summary>
	public void Hide ()
	{
		BroadcastManager.GetInstance ().BroadCast ("HidePopWin");
	}

	JsonData NewData (string key, string msg)
	{
		JsonData data = new JsonData ();
		data ["keyword"] = key ?? string.Empty;
		data ["message"] = msg ?? string.Empty;
		return data;
	}

	void Show (PopWindow win, JsonData data)
	{
		if (win == null) {
			Utils.print (LogLevel.WARNING, "No popup window for {0}", data.ToJson ());
			return;
		}
		string key = data ["keyword"].ToString ();
		win.gameObject.SetActive (true);
		// A window shown again drops its pending auto-close; the earlier caller gets no answer.
		win.StopAllCoroutines ();
		win.SetShow (data, delegate (JsonData answer) {
			win.gameObject.SetActive (false);
			if (!string.IsNullOrEmpty (key)) {
				BroadcastManager.GetInstance ().BroadCast (key, answer);
			}
		});
	}
}
