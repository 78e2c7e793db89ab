/*
 * Singleton, set in Awake, that wraps the friend-related server calls made through APITool with
 * the current user's username. Each public method starts a coroutine that sends one request and
 * yields a frame, and the reply arrives in a private callback. Most callbacks check "error" == 0,
 * then show a popup, broadcast an event, or store data. Request, PK and approval actions also send
 * a push to the other user through LoginManager.Push, tagged with codes 1, 2 and 3.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class FriendAPIManager : MonoBehaviour
{
    static FriendAPIManager _instance;
    /// <summary>
    /// Set by ApproveFriend and read later in ApprovedNotification; a second approval made before
    /// the first reply arrives replaces it.
    /// </summary>
    string approvefriendguid;

    /// <summary>
    /// Page size used by the parameterless GetFriendData, which always starts at offset 0.
    /// </summary>
    int friendlimit = 10;
	
    public FriendAPIManager(){ 
    
    }
    void Awake(){
		_instance = this;
	}

    public static FriendAPIManager GetInstance()
    {
        return _instance;
    }


    #region Developer API

    void GetFriendDataCallback(string data,long token)
    {
        Utils.print(LogLevel.DEBUG, "获取好友信息：{0}", data);
        JsonData jsondata = JsonMapper.ToObject(data);
        // LitJson's int cast requires "error" to hold an int, otherwise it throws.
        if ((int)jsondata["error"] == 0)
        {
            // Caches the friend list JSON in PlayerPrefs and broadcasts the same data to
            // "FriendData" listeners.
            PlayerPrefs.SetString("FriendData", jsondata["result"].ToJson());
            BroadcastManager.GetInstance().BroadCast("FriendData", jsondata["result"]);
        }
        else
        {
            PopupManager.GetInstance().PopupMessage("GetFriendData", "获取好友信息失败");
        }
    }

    public void GetFriendData(int offset, int limit)
    {
        StartCoroutine(GetFriendDataFromAPI(offset, limit));
    }

    public void GetFriendData()
    {
        StartCoroutine(GetFriendDataFromAPI(0,friendlimit));
    }

    public IEnumerator GetFriendDataFromAPI(int offset,int limit)
    {
        // StartCoroutine runs up to the first yield at once, so the request is sent during the
        // caller's call and the yield only ends the coroutine a frame later.
        APITool.GetInstance().Frienddata(LoginManager.GetInstance().user.username, offset, limit, GetFriendDataCallback);
        yield return null;
    }

    void RemoveFriendCallback(string data,long token)
    {
        JsonData jsondata = JsonMapper.ToObject(data);
        // On success nothing happens here; only a failure shows a popup.
        if ((int)jsondata["error"] == 0)
        {
            
        }
        else
        {
            PopupManager.GetInstance().PopupMessage("RemoveFriend", "删除好友失败");
        }
    }

    public void RemoveFriend(string friendguid)
    {
        StartCoroutine(DoRemoveFriend(friendguid));
    }

    public IEnumerator DoRemoveFriend(string friendguid){
        APITool.GetInstance().Removefriend(LoginManager.GetInstance().user.username, friendguid, RemoveFriendCallback);
        yield return null;
    }

    void ApproveFriendCallback(string data, long token)
    {
        JsonData jsondata = JsonMapper.ToObject(data);
        if ((int)jsondata["error"] == 0)
        {
            PopupManager.GetInstance().PopupMessage("AddFriend", "添加好友成功");
            // The approval push is sent only after the server confirms the approval.
            ApprovedNotification();
        }
        else
        {
            PopupManager.GetInstance().PopupMessage("AddFriend", "添加好友失败");
        }
    }

    void ApprovedNotification()
    {
        JsonData data = new JsonData();
		data["code"] = 3;
        LoginManager.GetInstance().Push(approvefriendguid, "好友请求通过", LoginManager.GetInstance().user.nickname + " 同意添加您为好友",data);
    }

    public void ApproveFriend(string friendguid)
    {
        approvefriendguid = friendguid;
        StartCoroutine(DoApproveFriend(friendguid));
    }

    public IEnumerator DoApproveFriend(string friendguid)
    {
        APITool.GetInstance().Approvefriend(LoginManager.GetInstance().user.username, friendguid, ApproveFriendCallback);
        yield return null;
    }

    void RequestFriendCallback(string data, long token)
    {
        JsonData jsondata = JsonMapper.ToObject(data);
        if ((int)jsondata["error"] == 0)
        {
            PopupManager.GetInstance().PopupMessage("RequestAFriend", "好友请求已发送");
        }
        else
        {
            PopupManager.GetInstance().PopupMessage("RequestAFriend", "好友请求发送失败");
        }
		// Broadcast on both success and failure, with the whole response, so listeners must check
		// "error" themselves.
		BroadcastManager.GetInstance().BroadCast("RequestAFriend", jsondata);
    }

    public void RequestFriend(string friendguid)
    {
        JsonData data = new JsonData();
		data["code"] = 1;
        // The push is sent before the server request and regardless of its outcome.
        LoginManager.GetInstance().Push(friendguid, "好友请求", LoginManager.GetInstance().user.nickname+" 请求添加您为好友",data);
        StartCoroutine(DoRequestFriend(friendguid));
    }

    public IEnumerator DoRequestFriend(string friendguid)
    {
        APITool.GetInstance().Requestfriend(LoginManager.GetInstance().user.username, friendguid, RequestFriendCallback);
        yield return null;
    }

    void FriendPKCallback(string data,long token)
    {
        JsonData jsondata = JsonMapper.ToObject(data);
        if ((int)jsondata["error"] == 0)
        {
            SceneManager.GetInstance().ToBeginPKPage();
        }
        else
        {
            PopupManager.GetInstance().PopupMessage("RequestFriendPK", "PK邀请失败");
        }
    }

    public void FriendPK(string friendguid,string pktoken)
    {
        JsonData data = new JsonData();
		data["code"] = 2;
        data["pktoken"] = pktoken;
        LoginManager.GetInstance().Push(friendguid, "好友PK请求", LoginManager.GetInstance().user.nickname + " 请求与您PK", data);
        // The token is saved before the request; on success the callback moves to the PK page.
        PlayerPrefs.SetString("PKToken", pktoken);
        StartCoroutine(DoFriendPK(friendguid,pktoken));
    }

    public IEnumerator DoFriendPK(string friendguid, string pktoken)
    {
        APITool.GetInstance().Requestfriendpk(LoginManager.GetInstance().user.username, friendguid, pktoken, FriendPKCallback);
        yield return null;
    }

    void SearchUserCallback(string data,long token){
        JsonData serverdata = JsonMapper.ToObject(data);
        // Forwards the whole response without checking "error".
        BroadcastManager.GetInstance().BroadCast("FindFriend", serverdata);
    }

    public void SearchUser(string friendguid)
    {
        StartCoroutine(DoSearchUser(friendguid));
    }

    public IEnumerator DoSearchUser(string friendguid)
    {
        APITool.GetInstance().Searchuser(LoginManager.GetInstance().user.username, friendguid, SearchUserCallback);
        yield return null;
    }

    /// <summary>
    /// Overload that passes the reply to the caller's callback instead of broadcasting
    /// "FindFriend".
    /// </summary>
    public void SearchUser(string friendguid,APITool.DataCallback callback)
    {
        StartCoroutine(DoSearchUser(friendguid,callback));
    }

    public IEnumerator DoSearchUser(string friendguid,APITool.DataCallback callback)
    {
        APITool.GetInstance().Searchuser(LoginManager.GetInstance().user.username, friendguid, callback);
        yield return null;
    }

    void GetInviteCodeCallback(string data,long token){
        JsonData serverdata = JsonMapper.ToObject(data);

        Utils.print(LogLevel.DEBUG,"GetInviteCode:{0}",data);

        // Reads result.invitecode without checking "error", so a failed reply makes this line
        // throw.
        LoginManager.GetInstance().user.invitecode = serverdata["result"]["invitecode"].ToString();
    }

    public void GetInviteCode()
    {
        StartCoroutine(DoGetInviteCode());
    }

    public IEnumerator DoGetInviteCode()
    {
        APITool.GetInstance().GetInviteCode(LoginManager.GetInstance().user.username, GetInviteCodeCallback);
        yield return null;
    }

    void SearchUserByCodeCallback(string data, long token)
    {
        // The reply is parsed but only logged, so this overload has no other effect.
        JsonData serverdata = JsonMapper.ToObject(data);
        Utils.print(LogLevel.DEBUG, "SearchUserByCode:{0}", data);
    }

    public void SearchUserByCode(string friendcode)
    {
        StartCoroutine(DoSearchUserByCode(friendcode));
    }

    public IEnumerator DoSearchUserByCode(string friendcode)
    {
        APITool.GetInstance().SearchUserByCode(LoginManager.GetInstance().user.username, friendcode, SearchUserByCodeCallback);
        yield return null;
    }

    /// <summary>
    /// Overload that lets the caller handle the raw reply through its own callback.
    /// </summary>
    public void SearchUserByCode(string friendcode,APITool.DataCallback callback)
    {
        StartCoroutine(DoSearchUserByCode(friendcode,callback));
    }

    public IEnumerator DoSearchUserByCode(string friendcode, APITool.DataCallback callback)
    {
        APITool.GetInstance().SearchUserByCode(LoginManager.GetInstance().user.username, friendcode, callback);
        yield return null;
    }
    #endregion
}
