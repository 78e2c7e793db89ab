/*
 * Gathers the typed chat text and posts it to the chat list as a JSON message. GetInstance returns
 * the component that Awake records, so other scripts can reach it statically. Start hooks loadmsg
 * to the list's request for earlier messages and runs it once.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using UnityEngine.UI;

public class FeedBackMessageController:MonoBehaviour {
    
    public ChatMessageList chatlist;
    string mymessage;
    static FeedBackMessageController _instance=null;
    public Dictionary<string, List<JsonData>> chatpages = new Dictionary<string, List<JsonData>>();
    public Dictionary<string, RectTransform> pagetrans = new Dictionary<string, RectTransform>();
    public RectTransform pagecontainer;
    List<JsonData> datalist = new List<JsonData>();
    private FeedBackMessageController()
    {
    }
    public static FeedBackMessageController GetInstance()
    {
        if (_instance == null)
        {
            _instance = new FeedBackMessageController();
        }
        return _instance;
    }
    void Awake()
    {
        _instance = this;
    }
    void Start()
    {
        chatlist.loadForeMessage += new ChatMessageList.LoadForeMessage(loadmsg);
        //load message
        loadmsg();
    }

    public void MsgEdit(string msg)
    {
        mymessage = msg;
    }
    public void SendMessage()
    { 
        // Null or empty text sends nothing, so the list gets no blank entries.
        if(string.IsNullOrEmpty(mymessage))
        {
            return;
        }

        JsonData j = new JsonData();
        j["message"] = mymessage;
        j["time"] = Global.ComTime();
        // The avatar path sits in a nested userinfo object, while username stays at the top level;
        // both come from the logged-in user.
        j["userinfo"] = new JsonData();
        j["userinfo"]["headimguri"] = LoginManager.GetInstance().user.headimguri;
        j["username"] = LoginManager.GetInstance().user.username;
        chatlist.AddNewMessage(j);
    }
    void loadmsg()
    { 
    
    }
}
