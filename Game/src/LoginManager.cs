using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using cn.sharesdk.unity3d;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Text;

/*
     * @brief	登录管理器
     * @note	管理登录，用户信息存储等相关信息，包括发消息、加好友操作等
     */

public class LoginManager : MonoBehaviour {

    /// <summary>
    /// Profile, credentials and settings of the current account. Every request reads username from
    /// here, and login, profile and settings callbacks write parsed server data back into it.
    /// </summary>
    public UserInfoClass user = new UserInfoClass();
    /// <summary>
    /// GetMessageData(offset, limit) overwrites this page size even when it drops the request as a
    /// duplicate. CleanMessageCallback refetches with it, and logoutCallback puts it back to 10.
    /// </summary>
    private int messagelimit = 10;  //获取消息的数量

    /// <summary>
    /// True while a login started from saved data is in flight. Error paths read it to decide
    /// between restoring the login panel and the manual login page, and DealwithLogin reads it to
    /// leave navigation to LoginTimer.
    /// </summary>
    private bool autologin=false;           //判断是否正在自动登录
    private bool islogin=false;             //判断是否登录成功

    public bool accept = false;             //是否阅读并同意方案
    /// <summary>
    /// Set once GetIPInfo has pushed location data while logged in. From then on AutoRefreshIP
    /// stops starting lookups until logoutCallback clears it.
    /// </summary>
    private bool refreshIP=false;           //判断是否已经刷新IP

    /// <summary>
    /// Together with lastFTip this throttles AutoRefreshIP. A new lookup starts only when the
    /// broadcast timer value has moved more than 1e7 × spacetime past lastFTip, which is 3e7 with
    /// the value 3.
    /// </summary>
    private float spacetime=3f;             //数据刷新间隔
    private long lastFTip = 0;              //上次刷新时间

    /// <summary>
    /// Saved as "loginstate" in AutoSavedData. On the next start LoadUserInfo switches on it to
    /// choose the auto-login path, and DealwithLogin and ClearUserInfo use "not 0" to single out
    /// third-party accounts.
    /// </summary>
    private int accountstate = -1;          // -1:Error 0:default account 1:wechat account, 2:qq account, 3:weibo account

    /// <summary>
    /// Guards the GetIP → GetIPInfo chain started by AutoRefreshIP. It is set before the chain
    /// starts and cleared when the chain ends, whether or not an IP was found.
    /// </summary>
    private bool refreshingip = false;
    /// <summary>
    /// Set when a message request starts and cleared in GetMessageDataCallback whatever the result,
    /// so GetMessageData calls made in between are dropped rather than queued.
    /// </summary>
    private bool refreshingmessage = false;

    /// <summary>
    /// Maps server error codes to message text. Awake fills it and GetErrorInfo reads it.
    /// </summary>
    private Dictionary<int, string> ErrorMap = new Dictionary<int, string>();

    /// <summary>
    /// Stays true until CheckVersionCallback receives any reply, successful or not.
    /// </summary>
    public bool checkversion = true;

    /// <summary>
    /// These lists are refilled from PersonalList.txt by GetPersonalList at start. The nickname and
    /// head-image lists feed random defaults for registration, logout and first launch.
    /// </summary>
    public List<string> nicknamelist = new List<string>();
    public List<string> agelist = new List<string>();
    public List<string> genderlist = new List<string>();
    public List<string> educationlist = new List<string>();
    public List<string> professionlist = new List<string>();
    /// <summary>
    /// Besides the file's entries, headimg appends the third-party portrait URL. Entries starting
    /// with "http" are treated as such URLs and are removed again by headimg and logoutCallback.
    /// </summary>
    public List<string> headimglist = new List<string>();
    /// <summary>
    /// Level names. GetPersonalList seeds them from the cached or bundled level data, and
    /// LevelinfoCallback rebuilds them from each server reply.
    /// </summary>
    public List<string> gradelist = new List<string>();

    /// <summary>
    /// Re-entry guards for AuthorizeWechat, AuthorizeQQ and AuthorizeWeibo. AuthResultHandler
    /// clears all three on any authorization result, so only one authorization per platform runs at
    /// a time.
    /// </summary>
    private bool authorwechat = false;
    private bool authorqq = false;
    private bool authorweibo = false;

    /// <summary>
    /// The LoginTimer enumerator is created once in Init. LoadUserInfo starts this same reference,
    /// and OnAPIError and DealwithLoginError stop it, so it must be assigned before LoadUserInfo
    /// runs.
    /// </summary>
    private IEnumerator loginCoroutine;

    private static LoginManager _instance = null;
    /// <summary>
    /// Returns null until Awake has run on the scene's instance. Because Awake runs before any
    /// Start, other objects may call this from their own Start.
    /// </summary>
    public static LoginManager GetInstance()
    {
        return _instance;
    }

    void Awake()
    {
        _instance = this;

        // Registers this GameObject's name with ShareSDK as the target of its callbacks, so
        // renaming the object at runtime would redirect them.
        ShareSDK.setCallbackObjectName(gameObject.name);
        ShareSDK.open("YOUR_SHARESDK_APP_KEY");

        // Dictionary.Add throws on a duplicate key, so each code may be added only once. Codes are
        // grouped in ranges: account errors in the 1000s, profile in the 2000s, messages and
        // friends in the 3000s, settings in the 5000s, and refresh in the 8000s.
        ErrorMap.Add(500, "内部错误");

        ErrorMap.Add(1000, "用户已存在");
        ErrorMap.Add(1001, "用户不存在");
        ErrorMap.Add(1002, "密码错误");
        ErrorMap.Add(1003, "无效许可");

        ErrorMap.Add(2000, "未找到用户");
        ErrorMap.Add(2001, "注册失败");
        ErrorMap.Add(2002, "更新失败");
        ErrorMap.Add(2003, "退出失败");


        ErrorMap.Add(3001, "无效请求");
        ErrorMap.Add(3004, "添加信息失败");
        ErrorMap.Add(3005, "更新消息失败");
        ErrorMap.Add(3006, "清空消息失败");
        ErrorMap.Add(3008, "广播消息失败");
        ErrorMap.Add(3010, "删除好友失败");
        ErrorMap.Add(3011, "好友请求失败");
        ErrorMap.Add(3012, "同意好友请求失败");
        ErrorMap.Add(3013, "好友PK请求失败");

        ErrorMap.Add(4001, "找不到此用户");

        ErrorMap.Add(5001, "获取设置信息失败");
        ErrorMap.Add(5002, "更新设置信息失败");

        ErrorMap.Add(8001, "无效许可信息");
        ErrorMap.Add(8002, "刷新失败");
        ErrorMap.Add(8003, "找不到用户");

    }

    /// <summary>
    /// Lets other components mark or clear an automatic login from outside. This affects how
    /// OnAPIError and the login callbacks route the UI.
    /// </summary>
    public bool AutoLogin
    {
        get
        {
            return autologin;
        }
        set
        {
            autologin = value;
        }
    }

    public bool LoginState
    {
        get
        {
            return islogin;
        }
    }

    public int AccountStyle
    {
        get
        {
            return accountstate;
        }
    }

    /// <summary>
    /// Exposes forceupgrade, which only CheckVersionCallback sets to true, when the server reports
    /// isForce.
    /// </summary>
    public bool ForceUpgrade
    {
        get
        {
            return forceupgrade;
        }
    }

    /// <summary>
    /// Besides updating the in-memory name, this rewrites the "account" key in AutoSavedData. It
    /// assumes that entry already holds JSON, which LoadUserInfo ensures at Start through
    /// RestoreUserInfo.
    /// </summary>
    public void WriteUsername(string value)
    {
        user.username = value;

        JsonData js = JsonMapper.ToObject(PlayerPrefs.GetString("AutoSavedData"));
        js["account"] = user.username;
        PlayerPrefs.SetString("AutoSavedData", js.ToJson());
    }

    public void WritePassword(string value)
    {
        user.password = value;
    }

    /// <summary>
    /// The confirmation value serves two checks: Register compares it with password, and
    /// Updateuserpwd compares it with newpassword.
    /// </summary>
    public void WriteEnsureword(string value)
    {
        user.ensureword = value;
    }

    public void WriteNewpassword(string value)
    {
        user.newpassword = value;
    }

    public void WriteNickname(string value)
    {
        // Nicknames pass through Global.Filter before they are stored. Third-party nicknames get
        // the same filter in GetUserInfoResultHandler.
        user.nickname = Global.Filter(value);
    }

    public void WriteAge(int value)
    {
        user.age = value.ToString();
        // The birth year is derived as current year − age + 1. For example, age 20 in year Y gives
        // Y − 19, and age 1 gives the current year, matching DoRegister's defaults.
        user.birthday = DateTime.Now.Year - value + 1;
    }

    public void WriteGender(string value)
    {
        user.gender = value;
    }

    public void WriteEducation(string value)
    {
        user.education = value;
    }

    public void WriteProfession(string value)
    {
        user.profession = value;
    }

    void Start()
    {
        Init();
    }

    void Init()
    {
        // Platform configs must be registered with ShareSDK before any Authorize or share call can
        // use them.
        RegisterConf();
        // This must be created before LoadUserInfo, which may start it, and before any error path
        // tries to stop it.
        loginCoroutine = LoginTimer();

        // The event names match popup ids and broadcasts used elsewhere. The "CleanMessage",
        // "ResetUserPwd" and "Upgrade" confirmation popups report back through them, and a
        // periodic "Timer" broadcast drives AutoRefresh.
        BroadcastManager.GetInstance().register(base.name, "CleanMessage", DoCleanMessage);
        BroadcastManager.GetInstance().register(base.name, "ResetUserPwd", ResetUserPwd);
        BroadcastManager.GetInstance().register(base.name, "Timer", AutoRefresh);
        BroadcastManager.GetInstance().register(base.name, "Upgrade", UpgradeNewVersion);

        // Transport-level failures of any APITool request arrive in OnAPIError rather than in the
        // per-request callbacks.
        APITool.GetInstance().SetErrorCallback(OnAPIError);

        // The lists must be filled first, because LoadUserInfo picks a random entry from
        // headimglist when no saved data exists.
        GetPersonalList();

        LoadUserInfo();
        // The IP lookup runs while islogin is still false, so at this point GetIPInfo only fills
        // user's location fields without pushing them.
        StartCoroutine(GetIP());
    }

    void OnDestroy()
    {
        // Unregisters by this object's name, matching the name Init used to register.
        BroadcastManager.GetInstance().unregister(base.name, "Timer");
        BroadcastManager.GetInstance().unregister(base.name, "CleanMessage");
        BroadcastManager.GetInstance().unregister(base.name, "ResetUserPwd");
    }

    private void UpgradeNewVersion(JsonData data)
    {
        // Only a result of 1 opens the promotion page; any other answer leaves the app as it is.
        if ((int)data["result"] == 1)
        {
            Application.OpenURL("http://brainpk.service.example/promo/wechat");
        }
    }

    void CheckVersionCallback(string data, long token)
    {
        // The version reply is read only when "error" is 0. A forced upgrade is recorded even when
        // needUpgrade is false.
        JsonData js = JsonMapper.ToObject(data);
        Utils.print(LogLevel.DEBUG, "VersionCheck : {0}", data);
        if ((int)js["error"] == 0)
        {
            if ((bool)js["result"]["needUpgrade"])
            {
                // The popup id "Upgrade" is the event Init bound to UpgradeNewVersion, so the
                // user's answer comes back there.
                PopupManager.GetInstance().PopupMessage("Upgrade", "小伙伴们快来更新吧", "立即更新", "稍后再说");
            }

            if ((bool)js["result"]["isForce"])
            {
                forceupgrade = true;
            }
        }

        // Cleared on every reply, so checkversion marks "no answer yet" rather than "no upgrade
        // needed".
        checkversion = false;
    }

    public void CheckVersion()
    {
        StartCoroutine(DoCheckVersion());
    }


    public IEnumerator DoCheckVersion()
    {

        // StartCoroutine runs a coroutine synchronously up to its first yield, so this request is
        // sent during the CheckVersion call itself. The yield only ends the coroutine. The same
        // holds for every Do… and …FromAPI wrapper below.
        APITool.GetInstance().CheckVersion(CheckVersionCallback);

        yield return null;
    }

    void OnAPIError(string err)
    {
        Utils.print(LogLevel.WARNING, "OnAPIError:{0}", err);
        // Login UI is unwound only before a successful login. An automatic attempt stops the timer
        // and brings back the login panel, while a manual attempt just stops its progress
        // animation.
        if (!islogin)
        {
            if (autologin)
            {
                StopCoroutine(loginCoroutine);

                JsonData loginanimationA = new JsonData();
                loginanimationA["result"] = false;
                BroadcastManager.GetInstance().BroadCast("AutoLoginAnimation", loginanimationA);

                JsonData jpanel = new JsonData();
                jpanel["result"] = true;
                BroadcastManager.GetInstance().BroadCast("LoginPanelAnimation", jpanel);
            }
            else
            {
                JsonData js = new JsonData();
                js["result"] = false;
                BroadcastManager.GetInstance().BroadCast("LoginAnimation", js);
            }
        }

        JsonData jerr = new JsonData();
        // Broadcast on every API error, logged in or not, so pages can drop their own waiting
        // state.
        BroadcastManager.GetInstance().BroadCast("APIErrorCallback", jerr);
    }

    string GetErrorInfo(int messageid)
    {
        // Unknown codes fall back to a generic message. For example, 1002 yields its mapped text,
        // while 9999 yields "未知错误".
        if (ErrorMap.ContainsKey(messageid))
        {
            return ErrorMap[messageid];
        }

        return "未知错误";
    }

    private void loginCallback(string data, long token)
    {
        JsonData js = JsonMapper.ToObject(data);
        Utils.print(LogLevel.DEBUG, "登录信息：{0}", js["error"].ToJson());
        // accountstate must be 0 before DealwithLogin runs. DealwithLogin reads it to decide
        // whether to load a remote portrait, and RestoreUserInfo saves it for the next auto-login.
        if ((int)js["error"] == 0)
        {
            accountstate = 0;

            DealwithLogin(js["result"]);

        }
        else
        {

            PopupManager.GetInstance().PopupMessage("Login", GetErrorInfo((int)js["error"]));
            DealwithLoginError();
        }

        // Sent after both success and failure so that listeners can end their waiting state either
        // way.
        JsonData jcallback = new JsonData();
        BroadcastManager.GetInstance().BroadCast("LoginCallback", jcallback);
    }

    public void Login(BaseEventData e)
    {
        Login();
    }

    public void Login()
    {
        // Checks run in order: empty email, empty password, then format. Only the first failing
        // check shows a popup, and no request is sent.
        if (string.IsNullOrEmpty(user.username))
        {
            PopupManager.GetInstance().PopupMessage("Login", "邮箱不能为空");
            return;
        }

        if (string.IsNullOrEmpty(user.password))
        {
            PopupManager.GetInstance().PopupMessage("Login", "密码不能为空");
            return;
        }
        if (!CheckUsernameFormat(user.username))
        {
            PopupManager.GetInstance().PopupMessage("Login", "邮箱格式不正确");
            return;
        }

        // Marks this as a manual login, so DealwithLogin navigates to the home page itself and
        // failures return to the login page instead of the auto-login panel.
        autologin = false;


        JsonData jssilder = new JsonData();
        jssilder["result"] = true;
        BroadcastManager.GetInstance().BroadCast("LoginAnimation", jssilder);
        StartCoroutine(DoLogin());
        // Shows a hold message while the request is in flight.
        PopupManager.GetInstance().PopupHodeOnPage("正在登录…");

    }

    public IEnumerator DoLogin()
    {
        APITool.GetInstance().Login(user.username, user.password, loginCallback);
        yield return null;
    }

    /// <summary>
    /// Same request as DoLogin but started after s seconds of game time.
    /// </summary>
    public IEnumerator DoLogin(float s)
    {
        yield return new WaitForSeconds(s);
        APITool.GetInstance().Login(user.username, user.password, loginCallback);
    }

    /// <summary>
    /// Read through ForceUpgrade; only CheckVersionCallback changes it.
    /// </summary>
    public bool forceupgrade = false;

    void DealwithLogin(JsonData data)
    {
        // Set first so that everything below, including the GetIP chain and LoginTimer's check,
        // sees a logged-in state.
        islogin = true;

        user.guid = data["guid"].ToString();
        // The push alias is the server guid, so pushes addressed by guid reach this device.
        MiPush.setAlias(user.guid);

        user.devicetype = SystemInfo.deviceModel;
        user.appversion = Global.GetVersion();
        user.accesstoken = data["accesstoken"].ToString();

        // The whole login result is cached as "UserData". DoUpdateuserinfo later edits its "info"
        // object and sends it back, so that key must exist in the login reply.
        PlayerPrefs.SetString("UserData", data.ToJson());
        user.GetUserInfomation(data);
        BroadcastManager.GetInstance().BroadCast("UserInfoData", data);
        BroadcastManager.GetInstance().BroadCast("UserData", data);
        // Persists credentials and accountstate so that the next launch can log in automatically
        // through LoadUserInfo.
        RestoreUserInfo();

        Levelinfo();
        Gameinfo();

        // Restarts the IP lookup now that islogin is true, so GetIPInfo will push the location to
        // the server through Updateuserinfo.
        StartCoroutine(GetIP());

        // A "fresh" account gets default settings written to the server; any other account pulls
        // its stored settings instead.
        if (data.Keys.Contains("fresh") && Utils.getKeyValue<bool>(data,"fresh",false))
        {
            SetDefaultSetting();
        }
        else
        {
            GetSettingData();
        }

        // During auto-login, navigation is left to LoginTimer, which goes to the menu page when it
        // finishes waiting.
        if (autologin)
        {
        }
        else
        {
            SceneManager.GetInstance().ToHomePage();
        }

        JsonData ds = new JsonData();
        ds["loginstate"] = islogin;

        BroadcastManager.GetInstance().BroadCast("LoginState", ds);

        // Third-party accounts, whose state is not 0, load the portrait URL saved by
        // GetUserInfoResultHandler. When the image loads, headimg adds the URL to headimglist.
        if (!accountstate.Equals(0))
        {
            ResourceLoad.GetInstance().requireImage(PlayerPrefs.GetString("PortraitUrl"), true, headimg);
        }

        GetTips();
        GetShareTips();
        GetInviteCode();

    }

    void DealwithLoginError()
    {
        // js1 stops an animation and js2 shows a panel. An automatic attempt hides the auto-login
        // animation and reopens the login panel, while a manual attempt stops the login animation
        // and re-sends the saved account data to the login page.
        JsonData js1 = new JsonData();
        js1["result"] = false;

        JsonData js2 = new JsonData();
        js2["result"] = true;

        if (autologin)
        {
            BroadcastManager.GetInstance().BroadCast("AutoLoginAnimation", js1);
            BroadcastManager.GetInstance().BroadCast("LoginPanelAnimation", js2);
        }
        else
        {
            BroadcastManager.GetInstance().BroadCast("LoginAnimation", js1);
            JsonData savedata = JsonMapper.ToObject(PlayerPrefs.GetString("AutoSavedData"));

            BroadcastManager.GetInstance().BroadCast("LoginPage", savedata);
        }

        autologin = false;
        // The timer is stopped so it cannot later report a timeout or navigate after this failure
        // has already been shown.
        StopCoroutine(loginCoroutine);
    }

    private void GetTipsCallback(string data, long token)
    {
        JsonData js = JsonMapper.ToObject(data);

        Utils.print(LogLevel.DEBUG, "GetTips : {0}", data);

        // The cache is replaced only when the reply holds at least one tip, so an empty list keeps
        // the previous "Tips".
        if ((int)js["error"] == 0 && js["result"]["tips"].Count > 0)
        {
            PlayerPrefs.SetString("Tips", js["result"].ToJson());
        }

    }

    public void GetTips()
    {
        StartCoroutine(DoGetTips());
    }


    public IEnumerator DoGetTips()
    {
        APITool.GetInstance().GetTips(GetTipsCallback);

        yield return null;
    }

    private void GetShareTipsCallback(string data, long token)
    {
        JsonData js = JsonMapper.ToObject(data);

        Utils.print(LogLevel.DEBUG, "GetShareTips : {0}", data);

        // Tips are sorted into eight buckets by "sub", and "pk" tips are further sorted by "diff".
        // For example, sub "pk" with diff −1 goes to "pk-1", sub "rank" goes to "rank", and sub
        // "pk" with diff 3 or an unlisted sub matches no bucket and is dropped.
        if ((int)js["error"] == 0 && js["result"]["tips"].Count > 0)
        {
            JsonData jcombination = new JsonData();
            jcombination["pk0"] = new JsonData();
            jcombination["pk-1"] = new JsonData();
            jcombination["pk-2"] = new JsonData();
            jcombination["pk1"] = new JsonData();
            jcombination["pk2"] = new JsonData();
            jcombination["level"] = new JsonData();
            jcombination["rank"] = new JsonData();
            jcombination["training"] = new JsonData();

            for (int i = 0; i < js["result"]["tips"].Count; i++)
            {
                if (js["result"]["tips"][i]["sub"].ToString().Equals("pk"))
                {
                    if ((int)js["result"]["tips"][i]["diff"] == -2)
                    {
                        jcombination["pk-2"].Add(js["result"]["tips"][i]);
                    }
                    else if ((int)js["result"]["tips"][i]["diff"] == -1)
                    {
                        jcombination["pk-1"].Add(js["result"]["tips"][i]);
                    }
                    else if ((int)js["result"]["tips"][i]["diff"] == 0)
                    {
                        jcombination["pk0"].Add(js["result"]["tips"][i]);
                    }
                    else if ((int)js["result"]["tips"][i]["diff"] == 1)
                    {
                        jcombination["pk1"].Add(js["result"]["tips"][i]);
                    }
                    else if ((int)js["result"]["tips"][i]["diff"] == 2)
                    {
                        jcombination["pk2"].Add(js["result"]["tips"][i]);
                    }

                }
                else if (js["result"]["tips"][i]["sub"].ToString().Equals("level"))
                {
                    jcombination["level"].Add(js["result"]["tips"][i]);
                }
                else if (js["result"]["tips"][i]["sub"].ToString().Equals("rank"))
                {
                    jcombination["rank"].Add(js["result"]["tips"][i]);
                }
                else if (js["result"]["tips"][i]["sub"].ToString().Equals("training"))
                {
                    jcombination["training"].Add(js["result"]["tips"][i]);
                }
            }

            // The whole bucket object replaces "ShareTips", but only when the reply had tips.
            PlayerPrefs.SetString("ShareTips", jcombination.ToJson());
        }

    }

    public void GetShareTips()
    {
        StartCoroutine(DoGetShareTips());
    }


    public IEnumerator DoGetShareTips()
    {
        APITool.GetInstance().GetShareTips(GetShareTipsCallback);

        yield return null;
    }

    private void logoutCallback(string data, long token)
    {
        // ClearUserInfo runs first so that the saved credentials and accountstate are reset before
        // the login page appears.
        ClearUserInfo();

        // Drops the portrait URLs that headimg appended, leaving the file's head images for the
        // next random pick.
        for (int i = 0; i < headimglist.Count; i++)
        {
            if (headimglist[i].StartsWith("http"))
            {
                headimglist.Remove(headimglist[i]);
            }
        }

        islogin = false;

        JsonData ds = new JsonData();
        ds["loginstate"] = islogin;
        BroadcastManager.GetInstance().BroadCast("LoginState", ds);
        BroadcastManager.GetInstance().BroadCast("ClearPassword", null);

        // Page size and the IP flag go back to their start values, so the next session pages from
        // 10 and may push its location again.
        messagelimit = 10;
        refreshIP = false;

        SceneManager.GetInstance().ToLoginPage();
        // After the scene change, assets no longer referenced are unloaded and a collection is
        // forced.
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }

    public void Logout(BaseEventData e)
    {
        Logout();
    }

    public void Logout()
    {
        StartCoroutine(DoLogout());

    }


    public IEnumerator DoLogout()
    {
        // The logout callback runs its local cleanup whatever the reply contains, since it never
        // reads the response.
        APITool.GetInstance().Logout(user.username, logoutCallback);

        yield return null;
    }


    private void registerCallback(string data, long token)
    {
        JsonData js = JsonMapper.ToObject(data);
        if ((int)js["error"] == 0)
        {
            // On success the new account is logged in straight away with the username and password
            // still held in user. ShowGuidePage is set beforehand for whichever page reads it.
            SceneManager.GetInstance().ToLoginPage();

            PlayerPrefs.SetString("ShowGuidePage", "true");
            Login();
           
            // SetDefaultSetting sends default settings to the server and also persists them
            // locally.
            SetDefaultSetting();
        }
        else
        {
            PopupManager.GetInstance().PopupMessage(null, GetErrorInfo((int)js["error"]));
        }

    }

    public void Register(BaseEventData e)
    {
        Register();
    }

    public void Register()
    {
        // Checks run in order: email, both passwords, match, email format, and finally the terms
        // flag `accept`, which the UI must set before registering.
        if (string.IsNullOrEmpty(user.username))
        {
            PopupManager.GetInstance().PopupMessage("Register", "邮箱不能为空");
            return;
        }

        if (string.IsNullOrEmpty(user.ensureword) || string.IsNullOrEmpty(user.password))
        {
            PopupManager.GetInstance().PopupMessage("Register", "密码不能为空");
            return;
        }

        if (user.password != user.ensureword)
        {
            PopupManager.GetInstance().PopupMessage("Register", "两次密码不一致");
            return;
        }

        if (!CheckUsernameFormat(user.username))
        {
            PopupManager.GetInstance().PopupMessage("Register", "邮箱格式不正确");
            return;
        }

        if (!accept)
        {
            PopupManager.GetInstance().PopupMessage("Register", "请阅读并同意使用条款和隐私政策");
            return;
        }

        StartCoroutine(DoRegister());

    }

    public IEnumerator DoRegister()
    {

        // Registration sends a default profile. Gender, education and profession are "保密",
        // location fields are "未知", age is 1, and the birth year is the current year, consistent
        // with WriteAge's formula.
        JsonData regJson = new JsonData();

        regJson["username"] = user.username;
        regJson["password"] = user.password;
        // Random.Range with ints excludes its upper bound, giving 0–999, which is then reduced
        // modulo the list size. nicknamelist must be non-empty, which GetPersonalList ensures at
        // start.
        int nindex = UnityEngine.Random.Range(0, 1000);
        nindex %= nicknamelist.Count;
        regJson["nickname"] = nicknamelist[nindex];
        regJson["headimguri"] = user.headimguri;
        regJson["gender"] = "保密";
        regJson["age"] = 1;
        regJson["birthday"] = DateTime.Now.Year;
        regJson["education"] = "保密";
        regJson["profession"] = "保密";
        regJson["city"] = "未知";
        regJson["province"] = "未知";
        regJson["country"] = "未知";
        regJson["mobile"] = string.Empty;     // 手机号码
        regJson["updateAt"] = DateTime.Now.ToString();  

        APITool.GetInstance().Register(regJson, registerCallback);


        yield return null;
    }

    public void SearchUser(string friendguid)
    {
        FriendAPIManager.GetInstance().SearchUser(friendguid);
    }

    public void SearchUser(string friendguid, APITool.DataCallback callback)
    {
        FriendAPIManager.GetInstance().SearchUser(friendguid,callback);
    }

    public void GetInviteCode()
    {
        FriendAPIManager.GetInstance().GetInviteCode();
    }

    public void SearchUserByCode(string friendcode, APITool.DataCallback callback)
    {
        FriendAPIManager.GetInstance().SearchUserByCode(friendcode, callback);
    }


    private void userinfoCallback(string data, long token)
    {
        Utils.print(LogLevel.DEBUG, "获取到的用户信息:{0}", data);
        JsonData js = JsonMapper.ToObject(data);
        if ((int)js["error"] == 0)
        {
            // A successful reply replaces the "UserData" cache, refreshes user and notifies
            // "UserData" listeners, just as DealwithLogin does.
            PlayerPrefs.SetString("UserData", js["result"].ToJson());
            user.GetUserInfomation(js["result"]);
            BroadcastManager.GetInstance().BroadCast("UserData", js["result"]);
        }
        else
        {
            PopupManager.GetInstance().PopupMessage("GetUserInfo", GetErrorInfo((int)js["error"]));
        }

    }

    public void Userinfo()
    {
        StartCoroutine(DoUserinfo());
    }

    public IEnumerator DoUserinfo()
    {
        APITool.GetInstance().Userinfo(user.username, userinfoCallback);
        yield return null;
    }

    private void updateuserinfoCallback(string data, long token)
    {

        JsonData js = JsonMapper.ToObject(data);
        if ((int)js["error"] == 0)
        {
            // The success popup appears only on the personal page, so background updates from
            // GetIPInfo or a new portrait stay silent. Errors pop up on every page.
            if (SceneManager.GetInstance().curscenename == "PersonalPage")
            {
                PopupManager.GetInstance().PopupMessage("UpdateUserInfo", "保存成功");
            }
        }
        else
        {
            PopupManager.GetInstance().PopupMessage("UpdateUserInfo", GetErrorInfo((int)js["error"]));
        }
    }

    public void Updateuserinfo()
    {
        StartCoroutine(DoUpdateuserinfo());

    }

    public IEnumerator DoUpdateuserinfo()
    {
        // Builds the upload from the cached "UserData" "info" object, so fields this method does
        // not set keep their cached values. The edited object is written back to the cache before
        // it is sent.
        JsonData js = JsonMapper.ToObject(PlayerPrefs.GetString("UserData"));
        JsonData upJson = js["info"];
        upJson["username"] = user.username;
        upJson["nickname"] = user.nickname;
        upJson["headimguri"] = user.headimguri;
        upJson["gender"] = user.gender;
        upJson["age"] = user.age;
        upJson["birthday"] = user.birthday;
        upJson["education"] = user.education;
        upJson["profession"] = user.profession;
        upJson["city"] = user.City;
        upJson["province"] = user.Region;
        upJson["country"] = user.Country;

        upJson["area"] = user.Area;
        upJson["county"] = user.County;
        upJson["isp"] = user.ISP;

        upJson["os"] = Global.getSystemName();
        // Device token, mobile, app version and device type are sent only when non-empty, so an
        // empty local value never overwrites the cached one.
        if (!string.IsNullOrEmpty(user.devicetoken))
        {
            upJson["devicetoken"] = user.devicetoken;
        }

        if (!string.IsNullOrEmpty(user.mobile))
        {
            upJson["mobile"] = user.mobile;
        }

        if (!string.IsNullOrEmpty(user.appversion))
        {
            upJson["appversion"] = user.appversion;
        }

        if (!string.IsNullOrEmpty(user.devicetype))
        {
            upJson["devicetype"] = user.devicetype;
        }

        upJson["ip"] = user.IP;
        js["info"] = upJson;
        PlayerPrefs.SetString("UserData", js.ToJson());
        Utils.print(LogLevel.DEBUG, "=====>>>>上传的信息是：{0}", upJson.ToJson());

        APITool.GetInstance().Updateuserinfo(upJson, updateuserinfoCallback);

        yield return null;
    }

    private void updateuserpwdCallback(string data, long token)
    {
        JsonData js = JsonMapper.ToObject(data);

        if ((int)js["error"] == 0)
        {
            PopupManager.GetInstance().PopupMessage("Changepassword", "密码修改成功");
            // After a successful change, the new password becomes the current one and is saved to
            // AutoSavedData, so the next auto-login uses it.
            user.password = user.newpassword;
            RestoreUserInfo();
        }
        else
        {
            PopupManager.GetInstance().PopupMessage("Changepassword", "密码修改失败");
        }

        // Sent after success and failure alike so the password page can reset its fields.
        BroadcastManager.GetInstance().BroadCast("RefreshUpdatePasswordPage", null);
    }

    public void Updateuserpwd()
    {

        // Only the new password and its confirmation are checked here. The current password goes
        // to the server unchecked.
        if (string.IsNullOrEmpty(user.newpassword))
        {
            PopupManager.GetInstance().PopupMessage("UpdatePassword", "密码不能为空");
            return;
        }

        if (user.newpassword != user.ensureword)
        {
            PopupManager.GetInstance().PopupMessage("UpdatePassword", "两次密码不相同");
            return;
        }

        StartCoroutine(DoUpdateuserpwd());
    }

    public IEnumerator DoUpdateuserpwd()
    {

        APITool.GetInstance().Updateuserpwd(user.username, user.password, user.newpassword, updateuserpwdCallback);

        yield return null;
    }

    private void ResetuserpwdCallback(string data, long token)
    {
        JsonData js = JsonMapper.ToObject(data);

        if ((int)js["error"] == 0)
        {
            PopupManager.GetInstance().PopupMessage("Resetpassword", "邮件已发送");
        }
        else
        {
            PopupManager.GetInstance().PopupMessage("Resetpassword", "邮件发送失败");
        }
    }

    public void Resetuserpwd()
    {
        if (string.IsNullOrEmpty(user.username))
        {
            PopupManager.GetInstance().PopupMessage("ResetPassword", "邮箱不能为空");
            return;
        }

        if (!CheckUsernameFormat(user.username))
        {
            PopupManager.GetInstance().PopupMessage("ResetPassword", "邮箱格式不正确");
            return;
        }

        // This only asks for confirmation. The popup id "ResetUserPwd" is the event Init bound to
        // ResetUserPwd, which sends the request when the result is 1.
        PopupManager.GetInstance().PopupMessage("ResetUserPwd", "请在注册\n邮箱内确认密码更新", "确认", "取消");
    }

    public void ResetUserPwd(JsonData data)
    {
        // Any result other than 1 sends nothing.
        if (((int)data["result"]).Equals(1))
        {
            StartCoroutine(DoResetuserpwd());
        }
    }

    public IEnumerator DoResetuserpwd()
    {

        APITool.GetInstance().Resetuserpwd(user.username, ResetuserpwdCallback);
        yield return null;
    }



    public void GetFriendData(int offset, int limit)
    {
        FriendAPIManager.GetInstance().GetFriendData(offset, limit);
    }

    public void GetFriendData()
    {
        FriendAPIManager.GetInstance().GetFriendData();
    }

    public void RemoveFriend(string friendguid)
    {
        FriendAPIManager.GetInstance().RemoveFriend(friendguid);
    }

    public void ApproveFriend(string friendguid)
    {
        FriendAPIManager.GetInstance().ApproveFriend(friendguid);
    }

    public void RequestFriend(string friendguid)
    {
        FriendAPIManager.GetInstance().RequestFriend(friendguid);
    }

    public void FriendPK(string friendguid, string pktoken)
    {
        FriendAPIManager.GetInstance().FriendPK(friendguid, pktoken);
    }

    public void UploadData(JsonData uploaddata)
    {
        PKAPIManager.GetInstance().UploadData(uploaddata);
    }

    // 上传测评数据
    public void UploadAssessmentData(JsonData data, APITool.DataCallback callback)
    {
        APITool.GetInstance().UploadAssessmentData(user.username, data, callback);
    }

    // 保存一次游戏数据信息
    public void SendPKLog(JsonData pklogdata)
    {
        PKAPIManager.GetInstance().SendPKLog(pklogdata);
    }

    public void GetPKSummary()
    {
        PKAPIManager.GetInstance().GetPKSummary();
    }

    public void GetPKChallenge()
    {
        PKAPIManager.GetInstance().GetPKChallenge();
    }

    public void GetPKChallengeCount()
    {
        PKAPIManager.GetInstance().GetPKChallengeCount();
    }

    public void GetMaxScore(string gmid)
    {
        PKAPIManager.GetInstance().GetMaxScore(gmid);
    }

    public void GetQuestion(string gmid, int level)
    {
        PKAPIManager.GetInstance().GetQuestion(gmid, level);
    }

    public void GetQuestion(string gmid, int level, APITool.DataCallback callback)
    {
        PKAPIManager.GetInstance().GetQuestion(gmid, level, callback);
    }

    /*    获取用户信息    */

    // 排名信息
    void GetRankDataCallback(string data, long token)
    {
        JsonData js = JsonMapper.ToObject(data);

        Utils.print(LogLevel.DEBUG, "获取排名信息：{0}", data);
        if ((int)js["error"] == 0)
        {
            PlayerPrefs.SetString("RankData", js["result"].ToJson());
            BroadcastManager.GetInstance().BroadCast("RankData", js["result"]);
        }
        else
        {
            PopupManager.GetInstance().PopupMessage("GetRankData", "获取排名列表失败");
        }
    }

    public void GetRankData(string guid, int count, int dir)
    {
        // dir and count are passed to Ranklist unchanged, together with the current username.
        StartCoroutine(GetRankDataFromAPI(guid, count, dir));
    }

    public IEnumerator GetRankDataFromAPI(string guid, int count, int dir)
    {
        APITool.GetInstance().Ranklist(user.username, guid, count, dir, GetRankDataCallback);

        yield return null;
    }

    //获取当前用户排名
    void GetUserRankDataCallback(string data, long token)
    {
        JsonData js = JsonMapper.ToObject(data);

        Utils.print(LogLevel.DEBUG, "GetUserRank: {0}", data);
        if ((int)js["error"] == 0)
        {
            // The user's own rank is stored on user and broadcast. Failures are silent here,
            // unlike GetPersonalRankCallback.
            user.rank = (int)js["result"]["rank"];
            BroadcastManager.GetInstance().BroadCast("GetUserRank", js["result"]);
        }
        else
        {
        }
    }

    public void GetUserRank()
    {
        StartCoroutine(GetUserRankFromAPI());
    }

    public IEnumerator GetUserRankFromAPI()
    {
        APITool.GetInstance().PresonalRank(user.username, user.guid, GetUserRankDataCallback);

        yield return null;
    }



    // 获取用户排名
    void GetPersonalRankCallback(string data, long token)
    {
        Utils.print(LogLevel.DEBUG, "获取用户排名：{0}", data);

        JsonData js = JsonMapper.ToObject(data);
        if ((int)js["error"] == 0)
        {
            // Persists the rank as "PersonalRank" and also sets user.rank, even though the guid
            // passed in may belong to another user.
            PlayerPrefs.SetInt("PersonalRank", (int)js["result"]["rank"]);
            user.rank = (int)js["result"]["rank"];

            BroadcastManager.GetInstance().BroadCast("PersonalRank", js["result"]);
        }
        else
        {
            PopupManager.GetInstance().PopupMessage("GetPersonalRank", "获取信息失败");
        }
    }

    public void GetPersonalRank(string guid)
    {
        StartCoroutine(GetPersonalRankFromAPI(guid));
    }

    public IEnumerator GetPersonalRankFromAPI(string guid)
    {
        APITool.GetInstance().PresonalRank(user.username, guid, GetPersonalRankCallback);

        yield return null;
    }


    // 获取用户设置
    void GetSettingDataCallback(string data, long token)
    {
        Utils.print(LogLevel.DEBUG, "设置信息：{0}", data);

        JsonData js = JsonMapper.ToObject(data);
        if ((int)js["error"] == 0)
        {
            // The settings arrive as a JSON string inside the result, so they are parsed a second
            // time.
            JsonData jsettings = JsonMapper.ToObject(js["result"]["settings"].ToString());

            // If any of the six expected keys is missing, the whole set is replaced by
            // SetDefaultSetting, which also writes the defaults to the server. Otherwise the
            // server values are cached, copied into user and saved to AutoSavedData.
            if (!jsettings.Keys.Contains("vibration") || !jsettings.Keys.Contains("sound") || !jsettings.Keys.Contains("music") ||
                !jsettings.Keys.Contains("physical") || !jsettings.Keys.Contains("physicalnotification") || !jsettings.Keys.Contains("recovertime"))
            {
                SetDefaultSetting();
            }
            else
            {
                PlayerPrefs.SetString("SettingData", jsettings.ToJson());

                user.GetUserSetting(jsettings);
                RestoreUserSetting();
            }

            // Listeners receive the server's parsed object even when defaults replaced it, and the
            // physical value is checked again either way.
            BroadcastManager.GetInstance().BroadCast("SettingData", jsettings);
            PhysicalManager.GetInstance().DoCheckPhysicalValue();
        }
        else
        {
            PopupManager.GetInstance().PopupMessage("GetSettingData", "获取设置信息失败");
        }
    }

    public void GetSettingData()
    {
        string key = "settings";
        StartCoroutine(GetSettingDataFromAPI(key));
    }

    public IEnumerator GetSettingDataFromAPI(string key)
    {
        APITool.GetInstance().Getusersettings(user.username, key, GetSettingDataCallback);

        yield return null;
    }

    //	保存用户设置
    void SetSettingDataCallback(string data, long token)
    {
        JsonData js = JsonMapper.ToObject(data);

        if ((int)js["error"] == 0)
        {
        }
        else
        {
            PopupManager.GetInstance().PopupMessage("SetSettingData", "设置失败");
        }
    }

    public void SetSettingData(string key, JsonData data)
    {
        StartCoroutine(SetSettingDataFromAPI(key, data));
    }

    public IEnumerator SetSettingDataFromAPI(string key, JsonData data)
    {
        APITool.GetInstance().Setusersettings(user.username, key, data, SetSettingDataCallback);
        yield return null;
    }


    // 用户的信息列表
    void GetMessageDataCallback(string data, long token)
    {
        Utils.print(LogLevel.DEBUG, "获取信息：{0}", data);

        JsonData js = JsonMapper.ToObject(data);

        if ((int)js["error"] == 0)
        {
            PlayerPrefs.SetString("MessageData", js["result"].ToJson());
            BroadcastManager.GetInstance().BroadCast("HomePageMessage", js["result"]);
            BroadcastManager.GetInstance().BroadCast("MessageData", js["result"]);
        }
        else
        {

        }

        refreshingmessage = false;

    }

    public void GetMessageData()
    {
        // Reuses the last page size, so after GetMessageData(0, 30) a plain refresh asks for 30
        // messages.
        GetMessageData(0, messagelimit);
    }

    public void GetMessageData(int offset, int limit)
    {
        messagelimit = limit;
        if (refreshingmessage)
        {
            return;
        }

        StartCoroutine(GetMessageDataFromAPI(offset, limit));

    }

    public IEnumerator GetMessageDataFromAPI(int offset, int limit)
    {

        refreshingmessage = true;
        APITool.GetInstance().Messagedata(user.username, GetMessageDataCallback, offset, limit);

        yield return null;
    }

    // 更新消息
    void UpdateMessageCallback(string data, long token)
    {
        JsonData js = JsonMapper.ToObject(data);

        if ((int)js["error"] == 0)
        {
        }
        else
        {
            PopupManager.GetInstance().PopupMessage("UpdateMessage", "更新消息失败");
        }
    }

    public void UpdateMessage(string msgid, int status)
    {
        JsonData js = new JsonData();

        js["username"] = user.username;
        js["msgid"] = msgid;
        js["status"] = status;

        // Message updates are sent only while logged in. Otherwise the request is built and
        // discarded.
        if (islogin)
        {
            StartCoroutine(UpdateMessageFromAPI(js));
        }
    }

    public IEnumerator UpdateMessageFromAPI(JsonData data)
    {
        APITool.GetInstance().Updatemessage(data, UpdateMessageCallback);

        yield return null;
    }

    void CleanMessageCallback(string data, long token)
    {
        JsonData js = JsonMapper.ToObject(data);

        if ((int)js["error"] == 0)
        {
            GetMessageData(0, messagelimit);
        }
        else
        {
            PopupManager.GetInstance().PopupMessage("CleanMessage", "清除消息失败");
        }
    }

    public void CleanMessage()
    {
        PopupManager.GetInstance().PopupMessage("CleanMessage", "清空所有消息？", "是", "否");
    }

    public void DoCleanMessage(JsonData data)
    {
        // Clears messages only when the popup answered 1 and a session exists. On success the
        // callback refetches the first page.
        if ((int)data["result"] == 1 && islogin)
        {
            StartCoroutine(CleanMessageFromAPI());
        }
    }

    public IEnumerator CleanMessageFromAPI()
    {
        JsonData data = new JsonData();
        data["username"] = user.username;

        APITool.GetInstance().Cleanmessage(data, CleanMessageCallback);

        yield return null;
    }

    // 与某个用户的聊天消息: the page before time (newest first), for ChatMessageController
    void GetUserInboxMsgCallback(string data, long token)
    {
        JsonData js = JsonMapper.ToObject(data);

        if ((int)js["error"] == 0)
        {
            BroadcastManager.GetInstance().BroadCast("ChatMessage", js["result"]);
        }
        else
        {
            PopupManager.GetInstance().PopupMessage("GetUserInboxMsg", "获取聊天消息失败");
        }
    }

    public void GetUserInboxMsg(string guid, long time)
    {
        JsonData js = new JsonData();
        js["username"] = user.username;
        js["guid"] = guid;
        js["time"] = time;

        // Unlike most requests here, these two chat calls go straight to APITool without a
        // coroutine wrapper.
        APITool.GetInstance().GetUserInboxMsg(js, GetUserInboxMsgCallback);
    }

    // 发送聊天消息
    void SendUserInboxMsgCallback(string data, long token)
    {
        JsonData js = JsonMapper.ToObject(data);

        if ((int)js["error"] == 0)
        {
            BroadcastManager.GetInstance().BroadCast("AddNewChatMessage", js["result"]);
        }
        else
        {
            PopupManager.GetInstance().PopupMessage("SendUserInboxMsg", "发送消息失败");
        }
    }

    public void SendUserInboxMsg(string guid, string msg)
    {
        JsonData js = new JsonData();
        js["username"] = user.username;
        js["guid"] = guid;
        js["message"] = msg;

        APITool.GetInstance().SendUserInboxMsg(js, SendUserInboxMsgCallback);
    }


    // 获得用户的属性
    void GetPropertyDataCallback(string data, long token)
    {
        Utils.print(LogLevel.DEBUG, "用户属性：{0}", data);

        JsonData js = JsonMapper.ToObject(data);

        if ((int)js["error"] == 0)
        {
            // Caches the properties, copies them into user and notifies "PropertyData" listeners.
            PlayerPrefs.SetString("PropertyData", js["result"].ToJson());
            user.GetUserProperty(js["result"]);
            BroadcastManager.GetInstance().BroadCast("PropertyData", js["result"]);
        }
        else
        {
            PopupManager.GetInstance().PopupMessage("GetPropertyData", "获取用户属性失败");
        }
    }

    public void GetPropertyData()
    {
        StartCoroutine(GetPropertyDataFromAPI());
    }

    public IEnumerator GetPropertyDataFromAPI()
    {
        APITool.GetInstance().Getuserprop(user.username, GetPropertyDataCallback);

        yield return null;
    }

    //  能力等级信息
    void LevelinfoCallback(string data, long token)
    {
        Utils.print(LogLevel.DEBUG, "等级信息: {0}", data);
        JsonData js = JsonMapper.ToObject(data);

        if ((int)js["error"] == 0)
        {
            PlayerPrefs.SetString("LevelData", js["result"].ToJson());
            BroadcastManager.GetInstance().BroadCast("LevelData", js["result"]);

            // Rebuilds the level names from the server list, replacing whatever GetPersonalList
            // seeded at start.
            gradelist.Clear();
            for (int i = 0; i < js["result"]["levels"].Count; i++)
            {
                gradelist.Add(js["result"]["levels"][i]["name"].ToString());
            }
        }
        else
        {
            PopupManager.GetInstance().PopupMessage("GetLevelinfo", "获取等级信息失败");
        }
    }

    public void Levelinfo()
    {
        StartCoroutine(GetLevelinfoFromAPI());
    }

    public IEnumerator GetLevelinfoFromAPI()
    {
        APITool.GetInstance().Levelinfo(user.username, LevelinfoCallback);
        yield return null;
    }


    // PK房间信息
    void GameinfoCallback(string data, long token)
    {
        JsonData js = JsonMapper.ToObject(data);

        Utils.print(LogLevel.DEBUG, "获取到的游戏列表内容为：{0}", data);
        if ((int)js["error"] == 0)
        {
            // Caches the game list, so the next start's GetPersonalList uses this server copy
            // instead of the bundled GameList.txt.
            PlayerPrefs.SetString("GameData", js["result"].ToJson());
            Global.UpdateGameList(js["result"]);

        }
        else
        {
            PopupManager.GetInstance().PopupMessage("GetGameData", "获取游戏信息失败");
        }
    }

    public void Gameinfo()
    {
        StartCoroutine(GetGameinfoFromAPI());
    }

    public IEnumerator GetGameinfoFromAPI()
    {
        APITool.GetInstance().Gameinfo(user.username, GameinfoCallback);
        yield return null;
    }


    // 游戏统计信息
    void GameRankCallback(string data, long token)
    {
        JsonData js = JsonMapper.ToObject(data);
        Utils.print(LogLevel.DEBUG, "游戏统计信息：{0}", data);

        if ((int)js["error"] == 0)
        {
            BroadcastManager.GetInstance().BroadCast("GameRankData", js["result"]);
        }
        else
        {
            PopupManager.GetInstance().PopupMessage("GetGameRank", "获取游戏统计信息");
        }
    }

    public void GameRank(string gmid)
    {
        StartCoroutine(GetGameRankFromAPI(gmid));
    }

    public IEnumerator GetGameRankFromAPI(string gmid)
    {
        JsonData js = new JsonData();
        js["username"] = user.username;
        js["gmid"] = gmid;

        // The stats window runs from Global.GetWeekStartTime to Global.ComTime, both taken when
        // the request is built.
        js["begintime"] = Global.GetWeekStartTime();
        js["endtime"] = Global.ComTime();

        APITool.GetInstance().GameRank(js, GameRankCallback);
        yield return null;
    }

    //请求训练方案
    public void GetTrainingSuggestion()
    {
        PKAPIManager.GetInstance().GetTrainingSuggestion();
    }

    // push callback
    void PushCallback(string data, long token)
    {
        JsonData js = JsonMapper.ToObject(data);
        Utils.print(LogLevel.DEBUG, "Push: {0}", data);

        if ((int)js["error"] == 0)
        {

        }
        else
        {

        }
    }

    // push
    public void Push(JsonData data)
    {
        StartCoroutine(PushFromAPI(data));
    }

    // push
    public void Push(string targuid, string title, string desc, JsonData payload)
    {
        // Push requests carry the fixed type "brainpk" and pushtype "all". The payload is
        // serialized to a string field rather than nested as an object.
        JsonData js = new JsonData();
        js["username"] = user.username;
        js["type"] = "brainpk";
        js["guid"] = targuid;
        js["pushtype"] = "all";

        // Writes into the caller's payload object. ToFileTimeUtc counts 100-nanosecond intervals
        // since 1601 UTC.
        payload["time"] = System.DateTime.Now.ToFileTimeUtc();
        js["payload"] = payload.ToJson();


        js["title"] = title;
        js["desc"] = desc;

        StartCoroutine(PushFromAPI(js));
    }

    public IEnumerator PushFromAPI(JsonData data)
    {
        APITool.GetInstance().Push(data, PushCallback);

        yield return null;
    }

    //  反馈
    void SubmitSurveyCallback(string data, long token)
    {
        JsonData js = JsonMapper.ToObject(data);
        Utils.print(LogLevel.DEBUG, "SubmitSurvey: {0}", data);

        if ((int)js["error"] == 0)
        {

        }
        else
        {
            PopupManager.GetInstance().PopupMessage("SubmitSurvey", "上传意见失败");
        }
    }

    public void SubmitSurvey(JsonData data)
    {
        StartCoroutine(SubmitSurveyFromAPI(data));
    }

    public IEnumerator SubmitSurveyFromAPI(JsonData data)
    {
        APITool.GetInstance().SubmitSurvey(data, SubmitSurveyCallback);
        yield return null;
    }

    public void SubmitSurvey(JsonData data, APITool.DataCallback callback)
    {
        StartCoroutine(SubmitSurveyFromAPI(data, callback));
    }

    public IEnumerator SubmitSurveyFromAPI(JsonData data, APITool.DataCallback callback)
    {
        APITool.GetInstance().SubmitSurvey(data, callback);
        yield return null;
    }

	//意见反馈列表
	void GetSurveyListCallback(string data,long token) {
		JsonData js = JsonMapper.ToObject(data);
		Utils.print(LogLevel.DEBUG, "GetSurveyList: {0}", data);
		
		if ((int)js["error"] == 0) {
			BroadcastManager.GetInstance().BroadCast("SurveyList",js["result"]);		
		} else {
			PopupManager.GetInstance().PopupMessage("GetSurveyList","获取信息失败");
		}
	}
	
	public void GetSurveyList(){
		StartCoroutine(GetSurveyListFromAPI());
	}
	
    public IEnumerator GetSurveyListFromAPI()
    {
        APITool.GetInstance().GetSurveyList(GetSurveyListCallback);
        yield return null;
    }

    void CreatShareCallback(string data, long token)
    {
        JsonData js = JsonMapper.ToObject(data);

        // The whole reply is broadcast as "ShareUrl" without checking "error", so listeners must
        // inspect it.
        BroadcastManager.GetInstance().BroadCast("ShareUrl", js);
    }

    public void CreatShare(JsonData data)
    {
        // The caller's object is changed in place: username and selfguid are added before sending.
        data["username"] = user.username;
        data["selfguid"] = user.guid;
        Utils.print(LogLevel.DEBUG, "share message :{0}", data.ToJson());
        StartCoroutine(CreatShareFromAPI(data));
    }

    public IEnumerator CreatShareFromAPI(JsonData data)
    {
        APITool.GetInstance().CreatShare(data, CreatShareCallback);

        yield return null;
    }


    public void CreatShare(JsonData data, APITool.DataCallback callback)
    {
        data["username"] = user.username;
        data["selfguid"] = user.guid;
        Utils.print(LogLevel.DEBUG, "share message :{0}", data.ToJson());
        StartCoroutine(CreatShareFromAPI(data, callback));
    }

    public IEnumerator CreatShareFromAPI(JsonData data, APITool.DataCallback callback)
    {
        APITool.GetInstance().CreatShare(data, callback);

        yield return null;
    }

    public void GetPKRoom()
    {
        PKAPIManager.GetInstance().GetPKRoom();
    }

    public void GetPKRoom(APITool.DataCallback callback)
    {
        PKAPIManager.GetInstance().GetPKRoom(callback);
    }

    /*   邮箱格式合法性检查   */
    public bool CheckUsernameFormat(string value)
    {
        Regex regex = new Regex("^([a-zA-Z0-9]|-|_|.)*@([a-z]|[A-Z]|\\d|_)+\\.([a-z]|[A-Z]|\\d|_|.)+$");

        return regex.IsMatch(value);
    }

    /*   Get IP   */
    IEnumerator GetIP()
    {
        Dictionary<string, string> headers = new Dictionary<string, string>();
        // Only the response headers of this request are used. The body is ignored.
        string domain = "http://static.example/readme.md";

        WWW www = new WWW(domain, null, headers);
        yield return www;
        try
        {
            // If the header is absent, the lookup throws, the catch logs it, and user.IP keeps its
            // previous value, which may still be non-empty.
            user.IP = www.responseHeaders["X-CLIENT-IP"];
        }
        catch
        {
            Utils.error("Error!");
        }


        // With an IP, the location lookup continues the chain and later clears refreshingip.
        // Without one, the chain ends here and clears it now.
        if (!string.IsNullOrEmpty(user.IP))
        {
            StartCoroutine(GetIPInfo(user.IP));
        }
        else
        {
            Utils.print(LogLevel.INFO, "未找到IP");
            refreshingip = false;
        }
        yield return null;
    }

    IEnumerator GetIPInfo(string myip)
    {
        string url = string.Format("http://ip.taobao.com/service/getIpInfo.php?ip={0}", myip);

        WWW www = new WWW(url);

        yield return www;

        if (!String.IsNullOrEmpty(www.error))
        {
            Utils.print(LogLevel.INFO, www.error);
        }
        else
        {
            string ss = www.text;
            // The reply text "yes" is stripped before parsing as JSON.
            if (ss.StartsWith("yes"))
            {
                ss = ss.Replace("yes", string.Empty);
            }
            JsonData js = JsonMapper.ToObject(ss);
            // These location fields go to the server as city, province, country, area, county and
            // isp in DoUpdateuserinfo.
            user.Country = (string)js["data"]["country"];
            user.Area = (string)js["data"]["area"];
            user.Region = (string)js["data"]["region"];
            user.City = (string)js["data"]["city"];
            user.County = (string)js["data"]["county"];
            user.ISP = (string)js["data"]["isp"];

            Utils.print(LogLevel.DEBUG, "IP&地址信息：{0}", ss);

            // The location is pushed only when logged in. Setting refreshIP then stops
            // AutoRefreshIP from starting more lookups this session.
            if (islogin)
            {
                Updateuserinfo();
                refreshIP = true;
            }
        }
        // Cleared on both the error and success paths, so AutoRefresh may try again on a later
        // tick.
        refreshingip = false;


        yield return null;
    }

    // 第三方登录处理

    /*   初始化人物列表      */

    void GetPersonalList()
    {
        // Reads the bundled profile choices through Utils.readStreamingAssets, which works on
        // every platform's streaming assets path.
        string path = "PersonalList.txt";

        path = Application.streamingAssetsPath + "/" + path;

        string str = string.Empty;
        Utils.readStreamingAssets(path, out str);

        JsonData js = JsonMapper.ToObject(str);

        int i = 0;

        professionlist.Clear();
        for (i = 0; i < js["Profession"].Count; i++)
        {
            professionlist.Add((string)js["Profession"][i]);
        }

        educationlist.Clear();
        for (i = 0; i < js["Education"].Count; i++)
        {
            educationlist.Add((string)js["Education"][i]);
        }

        genderlist.Clear();
        for (i = 0; i < js["Gender"].Count; i++)
        {
            genderlist.Add((string)js["Gender"][i]);
        }

        agelist.Clear();
        // "Age" is a count, not a list. For a value of 3, agelist becomes "1", "2", "3".
        for (i = 0; i < (int)js["Age"]; i++)
        {
            agelist.Add((i + 1).ToString());
        }

        nicknamelist.Clear();
        for (i = 0; i < js["Nickname"].Count; i++)
        {
            nicknamelist.Add((string)js["Nickname"][i]);
        }

        headimglist.Clear();
        for (i = 0; i < js["Headimg"].Count; i++)
        {
            headimglist.Add((string)js["Headimg"][i]);
        }

        gradelist.Clear();
        // Cached level data from an earlier session wins. On first launch the bundled "Grade"
        // block is both cached as "LevelData" and used.
        if (PlayerPrefs.HasKey("LevelData"))
        {
            string gj = PlayerPrefs.GetString("LevelData");

            JsonData js1 = JsonMapper.ToObject(gj);
            for (i = 0; i < js1["levels"].Count; i++)
            {
                gradelist.Add(js1["levels"][i]["name"].ToString());
            }
        }
        else
        {
            PlayerPrefs.SetString("LevelData", js["Grade"].ToJson());
            for (i = 0; i < js["Grade"]["levels"].Count; i++)
            {
                gradelist.Add(js["Grade"]["levels"][i]["name"].ToString());
            }
        }

        string pathd = Application.streamingAssetsPath + "/DefaultUser.txt";
        string strd = string.Empty;
        Utils.readStreamingAssets(pathd, out strd);

        JsonData jsd = JsonMapper.ToObject(strd);

        // One random draw picks both defaults. For example, 537 with 8 head images gives index 1,
        // and with 20 nicknames gives index 17.
        int nindex = UnityEngine.Random.Range(0, 1000);
        int index = nindex % headimglist.Count;
        jsd["userinfo"]["info"]["headimguri"] = headimglist[index];
        nindex %= nicknamelist.Count;
        jsd["userinfo"]["info"]["nickname"] = nicknamelist[nindex];

        // The default user, property and message data are stored under their own keys, separate
        // from the real account's cache.
        PlayerPrefs.SetString("DefaultUserData", jsd["userinfo"].ToJson());
        PlayerPrefs.SetString("DefaultPropertyData", jsd["userproperty"].ToJson());
        PlayerPrefs.SetString("DefaultMessageData", jsd["defaultmessage"].ToJson());

        // Prefers the cached game list; otherwise the bundled file is cached and then applied.
        if (PlayerPrefs.HasKey("GameData"))
        {
            JsonData gamedata = JsonMapper.ToObject(PlayerPrefs.GetString("GameData"));
            Global.UpdateGameList(gamedata);
        }
        else
        {
            string pathg = Application.streamingAssetsPath + "/GameList.txt";
            string strg = string.Empty;
            Utils.readStreamingAssets(pathg, out strg);
            PlayerPrefs.SetString("GameData", strg);
            JsonData gjs = JsonMapper.ToObject(strg);

            Global.UpdateGameList(gjs);
        }
    }

    /*   微信登录        */

    private void loginWechatCallback(string data, long token)
    {

        // An empty reply is treated as a failed login.
        if (!string.IsNullOrEmpty(data))
        {
            Utils.print(LogLevel.DEBUG, "登录微信：{0}", token);
            JsonData js = JsonMapper.ToObject(data);
            if ((int)js["error"] == 0)
            {
                user.username = js["result"]["username"].ToString();
                // The server's access token becomes the cookie for later APITool requests.
                // accountstate 1 must be set before DealwithLogin reads and saves it.
                APITool.GetInstance().SetCookie(js["result"]["accesstoken"].ToString());
                accountstate = 1;
                DealwithLogin(js["result"]);

            }
            else
            {
                // Stops every coroutine on this component, including LoginTimer and any IP lookup,
                // before the error UI is shown.
                StopAllCoroutines();

                string strinfo = GetErrorInfo((int)js["error"]);
                PopupManager.GetInstance().PopupMessage("Login", strinfo);
                DealwithLoginError();
            }
        }
        else
        {
            StopAllCoroutines();
            PopupManager.GetInstance().PopupMessage("Login", "登录失败，再来一次");
            DealwithLoginError();
        }

        
        JsonData jcallback = new JsonData();
        BroadcastManager.GetInstance().BroadCast("LoginCallback", jcallback);
    }

    /// <summary>
    /// Entered from GetTokenResultHandler after authorization. Auto-login with saved credentials
    /// calls DoLoginWechat directly and skips this animation.
    /// </summary>
    public void LoginWechat(JsonData data)
    {

        JsonData jssilder = new JsonData();
        jssilder["result"] = true;
        BroadcastManager.GetInstance().BroadCast("LoginAnimation", jssilder);
        StartCoroutine(DoLoginWechat(data));
    }

    public IEnumerator DoLoginWechat(JsonData data)
    {
        APITool.GetInstance().Oauthwechat(data, loginWechatCallback);
        yield return null;
    }

    /// <summary>
    /// Same request as DoLoginWechat but started after s seconds.
    /// </summary>
    public IEnumerator DoLoginWechat(float s, JsonData data)
    {
        yield return new WaitForSeconds(s);
        APITool.GetInstance().Oauthwechat(data, loginWechatCallback);
    }

    public void AuthorizeWechat()
    {
        Utils.print(LogLevel.DEBUG, "微信授权");
        // A second tap while authorization is pending is ignored until AuthResultHandler clears
        // the flag.
        if (authorwechat)
        {
            return;
        }
        authorwechat = true;
        autologin = false;
        // Cancels any running auto-login timer or delayed request so that it cannot interfere with
        // this sign-in.
        StopAllCoroutines();

        JsonData jssilder = new JsonData();
        jssilder["result"] = true;
        BroadcastManager.GetInstance().BroadCast("AutoLoginAnimation", jssilder);


        // The flow is Authorize → AuthResultHandler → GetUserInfo → GetTokenResultHandler →
        // LoginWechat → loginWechatCallback → DealwithLogin.
        Authorize(PlatformType.WeChatTimeline);
    }

    /*       QQ登录     */

    private void loginQQCallback(string data, long token)
    {
        // Mirrors the WeChat callback, except that success marks accountstate 2.
        if (!string.IsNullOrEmpty(data))
        {
            JsonData js = JsonMapper.ToObject(data);
            Utils.print(LogLevel.DEBUG, "登录QQ：{0}", js["error"].ToJson());
            if ((int)js["error"] == 0)
            {
                user.username = js["result"]["username"].ToString();
                APITool.GetInstance().SetCookie(js["result"]["accesstoken"].ToString());
                accountstate = 2;
                DealwithLogin(js["result"]);

            }
            else
            {
                StopAllCoroutines();
                string strinfo = GetErrorInfo((int)js["error"]);
                PopupManager.GetInstance().PopupMessage("Login", strinfo);
                DealwithLoginError();
            }
        }
        else
        {
            StopAllCoroutines();
            PopupManager.GetInstance().PopupMessage("Login", "登录失败，再来一次");
            DealwithLoginError();
        }

        JsonData jcallback = new JsonData();
        BroadcastManager.GetInstance().BroadCast("LoginCallback", jcallback);
    }

    public void LoginQQ(JsonData data)
    {

        JsonData jssilder = new JsonData();
        jssilder["result"] = true;
        BroadcastManager.GetInstance().BroadCast("LoginAnimation", jssilder);
        StartCoroutine(DoLoginQQ(data));
    }

    public IEnumerator DoLoginQQ(JsonData data)
    {
        APITool.GetInstance().Oauthqq(data, loginQQCallback);
        yield return null;
    }

    public IEnumerator DoLoginQQ(float s, JsonData data)
    {
        yield return new WaitForSeconds(s);
        APITool.GetInstance().Oauthqq(data, loginQQCallback);
    }

    public void AuthorizeQQ()
    {
        Utils.print(LogLevel.DEBUG, "QQ授权");

        if (authorqq)
        {
            return;
        }
        authorqq = true;
        autologin = false;
        StopAllCoroutines();

        JsonData jssilder = new JsonData();
        jssilder["result"] = true;
        BroadcastManager.GetInstance().BroadCast("AutoLoginAnimation", jssilder);

        // QQ sign-in authorizes through the QZone platform type, which is also the type
        // GetUserInfoResultHandler and GetTokenResultHandler match for QQ.
        Authorize(PlatformType.QZone);
    }

    /*       微博登录     */

    private void loginWeiboCallback(string data, long token)
    {
        // Mirrors the WeChat callback, except that success marks accountstate 3.
        if (!string.IsNullOrEmpty(data))
        {
            JsonData js = JsonMapper.ToObject(data);
            Utils.print(LogLevel.DEBUG, "登录Weibo：{0}", js["error"].ToJson());
            if ((int)js["error"] == 0)
            {
                user.username = js["result"]["username"].ToString();
                APITool.GetInstance().SetCookie(js["result"]["accesstoken"].ToString());
                accountstate = 3;

                DealwithLogin(js["result"]);

            }
            else
            {
                StopAllCoroutines();
                string strinfo = GetErrorInfo((int)js["error"]);
                PopupManager.GetInstance().PopupMessage("Login", strinfo);
                DealwithLoginError();
            }
        }
        else
        {
            StopAllCoroutines();
            PopupManager.GetInstance().PopupMessage("Login", "登录失败，再来一次");
            DealwithLoginError();
        }
        JsonData jcallback = new JsonData();
        BroadcastManager.GetInstance().BroadCast("LoginCallback", jcallback);
    }

    public void LoginWeibo(JsonData data)
    {

        JsonData jssilder = new JsonData();
        jssilder["result"] = true;
        BroadcastManager.GetInstance().BroadCast("LoginAnimation", jssilder);
        StartCoroutine(DoLoginWeibo(data));
    }

    public IEnumerator DoLoginWeibo(JsonData data)
    {
        APITool.GetInstance().Oauthweibo(data, loginWeiboCallback);
        yield return null;
    }

    public IEnumerator DoLoginWeibo(float s, JsonData data)
    {
        yield return new WaitForSeconds(s);
        APITool.GetInstance().Oauthweibo(data, loginWeiboCallback);
    }

    public void AuthorizeWeibo()
    {
        Utils.print(LogLevel.DEBUG, "微博授权");
        if (authorweibo)
        {
            return;
        }
        authorweibo = true;
        autologin = false;
        StopAllCoroutines();

        JsonData jssilder = new JsonData();
        jssilder["result"] = true;
        BroadcastManager.GetInstance().BroadCast("AutoLoginAnimation", jssilder);

        // Weibo sign-in authorizes through the SinaWeibo platform type.
        Authorize(PlatformType.SinaWeibo);
    }

    /*   当前用户基本信息存储    */
    public void RestoreUserInfo()
    {
        // Merges into AutoSavedData. Credentials, third-party ids and tokens, accountstate and
        // head image are overwritten, and all other keys, such as the settings, are kept.
        JsonData js = new JsonData();

        if (PlayerPrefs.HasKey("AutoSavedData"))
        {
            js = JsonMapper.ToObject(PlayerPrefs.GetString("AutoSavedData"));
        }

        js["account"] = user.username;
        js["password"] = user.password;
        js["wcopenid"] = user.wechatopenid;
        js["wctoken"] = user.wechattoken;
        js["qqopenid"] = user.qqopenid;
        js["qqtoken"] = user.qqtoken;
        js["wbopenid"] = user.weiboopenid;
        js["wbtoken"] = user.weibotoken;
        js["loginstate"] = accountstate;
        js["headimguri"] = user.headimguri;

        PlayerPrefs.SetString("AutoSavedData", js.ToJson());

    }

    public void RestoreUserSetting()
    {
        // Writes the six settings values into the same AutoSavedData entry, keeping the credential
        // keys, then has SoundManager apply them.
        JsonData js = new JsonData();

        if (PlayerPrefs.HasKey("AutoSavedData"))
        {
            js = JsonMapper.ToObject(PlayerPrefs.GetString("AutoSavedData"));
        }

        js["vibration"] = user.vibration;
        js["sound"] = user.sound;
        js["music"] = user.music;
        js["physical"] = user.physical;

        js["recovertime"] = user.recovertime;
        js["physicalnotification"] = user.physicalnotification;
        PlayerPrefs.SetString("AutoSavedData", js.ToJson());

        SoundManager.GetInstance().RefreshSetting();


    }


    //本地存储已经被清空，替换缺失的默认设置
    public void ClearUserInfo()
    {

        // Third-party accounts, whose state is not 0, lose the stored username. Email accounts
        // keep it so the login form can be prefilled after logout.
        if (!accountstate.Equals(0))
        {
            user.username = string.Empty;
            BroadcastManager.GetInstance().BroadCast("CleanUserName", null);
        }

        // Picks a fresh random head image from headimglist, which logoutCallback has already
        // cleared of portrait URLs.
        int nindex = UnityEngine.Random.Range(0, 1000);
        int index = nindex % headimglist.Count;

        user.headimguri = headimglist[index];


        // accountstate −1 is saved by RestoreUserInfo, so the next launch shows the login panel
        // instead of logging in automatically.
        accountstate = -1;
        user.password = string.Empty;

        RestoreUserInfo();

        // Resets four settings to their first-launch values. The physical and recovertime values
        // are left unchanged.
        user.vibration = false;
        user.sound = true;
        user.music = false;
        user.physicalnotification = false;

        RestoreUserSetting();

        // Clears the saved third-party portrait so a later account does not inherit it.
        PlayerPrefs.SetString("PortraitUrl", string.Empty);
    }

    // loginstate: 0 default account,1 wechat account, 2 qq account, 3 weibo account

    public void LoadUserInfo()
    {

        string datastr = string.Empty;

        // AutoSavedData is the only source for auto-login. A missing or empty entry is treated as
        // a first launch.
        if (PlayerPrefs.HasKey("AutoSavedData"))
        {
            datastr = PlayerPrefs.GetString("AutoSavedData");
        }

        if (!string.IsNullOrEmpty(datastr))
        {
            JsonData js = JsonMapper.ToObject(datastr);

            user.username = Utils.getKeyValue(js, "account", string.Empty);
            user.password = Utils.getKeyValue(js, "password", string.Empty);
            user.wechatopenid = Utils.getKeyValue(js, "wcopenid", string.Empty);
            user.wechattoken = Utils.getKeyValue(js, "wctoken", string.Empty);
            user.qqopenid = Utils.getKeyValue(js, "qqopenid", string.Empty);
            user.qqtoken = Utils.getKeyValue(js, "qqtoken", string.Empty);
            user.weiboopenid = Utils.getKeyValue(js, "wbopenid", string.Empty);
            user.weibotoken = Utils.getKeyValue(js, "wbtoken", string.Empty);
            user.headimguri = Utils.getKeyValue(js, "headimguri", string.Empty);

            Utils.print(LogLevel.DEBUG, "Set headimg in {0} to {1}", "autologin", user.headimguri);

            user.vibration = Utils.getKeyValue(js, "vibration", false);
            user.sound = Utils.getKeyValue(js, "sound", true);
            user.music = Utils.getKeyValue(js, "music", true);
            user.physical = Utils.getKeyValue(js, "physical", 6);
            user.recovertime = Utils.getKeyValue(js, "recovertime", Global.ComTime().ToString());
            user.physicalnotification = Utils.getKeyValue(js, "physicalnotification", false);

            // Saved data without "loginstate" defaults to 0, the email account, so those
            // credentials are tried automatically.
            accountstate = Utils.getKeyValue(js, "loginstate", 0);
        }
        else
        {
            user.username = string.Empty;
            user.password = string.Empty;
            user.wechatopenid = string.Empty;
            user.wechattoken = string.Empty;
            user.qqopenid = string.Empty;
            user.qqtoken = string.Empty;
            user.weiboopenid = string.Empty;
            user.weibotoken = string.Empty;

            // First launch: empty credentials, a random head image, default settings and
            // accountstate −1, which leads to the login panel below.
            int nindex = UnityEngine.Random.Range(0, 1000);
            nindex %= headimglist.Count;
            user.headimguri = headimglist[nindex];

            Utils.print(LogLevel.DEBUG, "Set headimg in {0} to {1}", "login", user.headimguri);

            user.vibration = false;
            user.sound = true;
            user.music = false;
            user.physicalnotification = false;
            user.physical = 6;
            user.recovertime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            accountstate = -1;
        }

        // Writes the normalized values back, so AutoSavedData always exists after Start and
        // WriteUsername can rely on it.
        RestoreUserInfo();
        RestoreUserSetting();

        // State 0 logs in with the saved email and password. States 1–3 replay the saved openid
        // and token for their platform. State −1 only shows the login panel.
        switch (accountstate)
        {
            case 0:
                {
                    StartCoroutine(DoLogin());
                    break;
                }
            case 1:
                {
                    // The third-party paths first set the APITool request timeout to 10 seconds.
                    APITool.GetInstance().TimeOut = 10f;
                    JsonData js = new JsonData();
                    js["openid"] = user.wechatopenid;
                    js["token"] = user.wechattoken;
                    StartCoroutine(DoLoginWechat(js));
                    break;
                }
            case 2:
                {
                    APITool.GetInstance().TimeOut = 10f;
                    JsonData js = new JsonData();
                    js["openid"] = user.qqopenid;
                    js["token"] = user.qqtoken;
                    StartCoroutine(DoLoginQQ(js));
                    break;
                }
            case 3:
                {
                    APITool.GetInstance().TimeOut = 10f;
                    JsonData js = new JsonData();
                    js["openid"] = user.weiboopenid;
                    js["token"] = user.weibotoken;
                    StartCoroutine(DoLoginWeibo(js));
                    break;
                }
            case -1:
                {
                    JsonData jsp = new JsonData();
                    jsp["result"] = true;
                    BroadcastManager.GetInstance().BroadCast("LoginPanelAnimation", jsp);
                    break;
                }
        }

        // Any value other than −1 counts as an automatic login attempt and starts the timeout
        // coroutine.
        if (accountstate != -1)
        {
            autologin = true;
            StartCoroutine(loginCoroutine);
        }

    }
    IEnumerator LoginTimer()
    {
        Utils.print(LogLevel.DEBUG, "waiting for login ");

        JsonData loginanimationA = new JsonData();
        loginanimationA["result"] = true;
        BroadcastManager.GetInstance().BroadCast("AutoLoginAnimation", loginanimationA);

        // Waits 6 seconds, then checks up to three more times a second apart. If login completes
        // at 7.5 s, the check at 8 s breaks out. If it never completes, the loop ends at 9 s and
        // the timeout popup shows.
        yield return new WaitForSeconds(6f);

        for (int i = 0; i < 3; i++)
        {
            if (!islogin)
            {
                yield return new WaitForSeconds(1);
            }
            else
            {
                break;
            }
        }

        JsonData loginanimationB = new JsonData();
        loginanimationB["result"] = false;
        BroadcastManager.GetInstance().BroadCast("AutoLoginAnimation", loginanimationB);

        // On success this is where auto-login navigates, since DealwithLogin skips navigation
        // while autologin is set.
        if (islogin)
        {
            SceneManager.GetInstance().ToMenuPageH();
        }
        else
        {
            PopupManager.GetInstance().PopupMessage("AutoLogin", "自动登录超时");
            JsonData jpanel = new JsonData();
            jpanel["result"] = true;
            BroadcastManager.GetInstance().BroadCast("LoginPanelAnimation", jpanel);
        }

    }

    /// <summary>
    /// Toggles one flag. When logged in, the change goes to the cached "SettingData" and to the
    /// server. When logged out, it goes only to AutoSavedData. An unrecognized element toggles
    /// nothing but still rewrites the chosen store.
    /// </summary>
    public void UpdateUserSetting(string element)
    {
        string datastr = string.Empty;

        if (LoginState)
        {
            // Assumes "SettingData" holds JSON, which GetSettingDataCallback or SetDefaultSetting
            // writes after login.
            datastr = PlayerPrefs.GetString("SettingData");
            JsonData js = JsonMapper.ToObject(datastr);

            if (element.Equals("sound"))
            {
                user.sound = !user.sound;
                js["sound"] = user.sound;
            }
            else if (element.Equals("music"))
            {
                user.music = !user.music;
                js["music"] = user.music;
            }
            else if (element.Equals("vibration"))
            {
                user.vibration = !user.vibration;
                js["vibration"] = user.vibration;
            }
            else if (element.Equals("physicalnotification"))
            {
                user.physicalnotification = !user.physicalnotification;
                js["physicalnotification"] = user.physicalnotification;
            }

            PlayerPrefs.SetString("SettingData", js.ToJson());
            SetSettingData("settings", js);
        }
        else
        {
            datastr = PlayerPrefs.GetString("AutoSavedData");
            JsonData js = JsonMapper.ToObject(datastr);

            if (element.Equals("sound"))
            {
                user.sound = !user.sound;
                js["sound"] = user.sound;
            }
            else if (element.Equals("music"))
            {
                user.music = !user.music;
                js["music"] = user.music;
            }
            else if (element.Equals("vibration"))
            {
                user.vibration = !user.vibration;
                js["vibration"] = user.vibration;
            }
            else if (element.Equals("physicalnotification"))
            {
                user.physicalnotification = !user.physicalnotification;
                js["physicalnotification"] = user.physicalnotification;
            }

            PlayerPrefs.SetString("AutoSavedData", js.ToJson());
        }

        SoundManager.GetInstance().RefreshSetting();
    }

    /// <summary>
    /// Defaults are sound on, music, vibration and notification off, and 6 physical points
    /// recovering from now. They are sent to the server, cached as "SettingData", copied into user
    /// and saved with the credentials.
    /// </summary>
    public void SetDefaultSetting()
    {
        JsonData js = new JsonData();
        js["vibration"] = false;
        js["sound"] = true;
        js["music"] = false;
        js["physicalnotification"] = false;
        js["physical"] = 6;
        js["recovertime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

        SetSettingData("settings", js);
        PlayerPrefs.SetString("SettingData", js.ToJson());

        user.vibration = false;
        user.sound = true;
        user.music = false;
        user.physicalnotification = false;
        user.physical = 6;
        user.recovertime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");


        RestoreUserInfo();
        RestoreUserSetting();
    }



    private void AutoRefresh(JsonData data)
    {
        // Runs on every "Timer" broadcast but does nothing until a session exists.
        if (!islogin)
        {
            return;
        }

        if (!refreshingip)
        {
            AutoRefreshIP(data);
        }
    }

    private void AutoRefreshIP(JsonData data)
    {
        // The throttle compares the broadcast "timer" value with the value kept from the last
        // lookup, and the difference is compared as a float.
        long timer = (long)data["timer"];


        // A lookup starts only when enough time has passed, none is in flight, and the location
        // has not yet been pushed this session.
        if ((float)(timer - lastFTip) > 1e7f * spacetime && !refreshingip && !refreshIP)
        {
            refreshingip = true;
            // The start value is recorded before the lookup, so the interval is measured from
            // start to start.
            lastFTip = timer;

            StartCoroutine(GetIP());
        }
    }

    /*  第三方平台注册   */

    void RegisterConf()
    {
        Hashtable swiebo = new Hashtable();
        swiebo.Add("app_key", "YOUR_WEIBO_APP_KEY");
        swiebo.Add("app_secret", "YOUR_WEIBO_APP_SECRET");
        swiebo.Add("redirect_uri", "https://api.weibo.com/oauth2/default.html");
        // Each platform must be configured here before ShareSDK can authorize or share through it.
        ShareSDK.setPlatformConfig(PlatformType.SinaWeibo, swiebo);

        Hashtable qzone = new Hashtable();
        qzone.Add("app_id", "YOUR_QQ_APP_ID");
        qzone.Add("app_key", "YOUR_QQ_APP_KEY");
        ShareSDK.setPlatformConfig(PlatformType.QZone, qzone);

        Hashtable wechat = new Hashtable();
        wechat.Add("app_id", "YOUR_WECHAT_APP_ID");
        wechat.Add("app_secret", "YOUR_WECHAT_APP_SECRET");
        // The same WeChat credentials serve the session, timeline and favourites platform types.
        ShareSDK.setPlatformConfig(PlatformType.WeChatSession, wechat);
        ShareSDK.setPlatformConfig(PlatformType.WeChatTimeline, wechat);
        ShareSDK.setPlatformConfig(PlatformType.WeChatFav, wechat);
        
		Hashtable qq = new Hashtable();
		qq.Add("app_id", "YOUR_QQ_APP_ID");
		ShareSDK.setPlatformConfig(PlatformType.QQ, qq);
    }

    // 授权 
    public void Authorize(PlatformType platform)
    {
        // Authorization results arrive asynchronously in AuthResultHandler. Exceptions thrown
        // while starting it are only logged.
        AuthResultEvent result = new AuthResultEvent(AuthResultHandler);
        try
        {
            ShareSDK.authorize(platform, result);
        }
        catch (Exception e)
        {
            Utils.print(LogLevel.EXCEPTION, "Authorize failed : {0}", e.ToString());
        }
    }

    // 获取用户信息
    public void GetUserInfo(PlatformType platform)
    {
        try
        {
            // Requests the profile and the credential together. The profile goes to
            // GetUserInfoResultHandler and the token to GetTokenResultHandler, which performs the
            // server login.
            GetUserInfoResultEvent userInfoRast = new GetUserInfoResultEvent(GetUserInfoResultHandler);
            GetCredentialResultEvent credentialRast = new GetCredentialResultEvent(GetTokenResultHandler);

            ShareSDK.getUserInfo(platform, userInfoRast, credentialRast);
        }
        catch (Exception e)
        {
            Utils.print(LogLevel.EXCEPTION, "GetUserInfo failed : {0}", e.ToString());
        }
    }

    public void GetCredential(PlatformType platform)
    {
        // Requests only the credential. The result reaches GetTokenResultHandler, the same handler
        // GetUserInfo uses.
        GetCredentialResultEvent rest = new GetCredentialResultEvent(GetTokenResultHandler);
        try
        {
            ShareSDK.getCredential(platform, rest);
        }
        catch (Exception e)
        {
            Utils.print(LogLevel.EXCEPTION, "GetCredential failed : {0}", e.ToString());
        }
    }

    // 分享 
    public void ShareToPlantform(int plantformmode, Hashtable sharemsg)
    {
        ShareResultEvent share = new ShareResultEvent(ShareResultHandler);
        try
        {
            // Modes 1–4 map to WeChat session, WeChat timeline, QZone and Weibo. Any other mode
            // shares nothing.
            switch (plantformmode)
            {
                case 1:
                    ShareSDK.shareContent(PlatformType.WeChatSession, sharemsg, share);
                    break;
                case 2:
                    ShareSDK.shareContent(PlatformType.WeChatTimeline, sharemsg, share);
                    break;
                case 3:
                    ShareSDK.shareContent(PlatformType.QZone, sharemsg, share);
                    break;
                case 4:
                    ShareSDK.shareContent(PlatformType.SinaWeibo, sharemsg, share);
                    break;
                default:
                    break;
            }

            // The hold message appears after the share call for every mode, including ones that
            // matched no platform.
            PopupManager.GetInstance().PopupHodeOnPage("正在跳转…");
        }
        catch (Exception e)
        {
            Utils.print(LogLevel.EXCEPTION, "Share failed : {0}", e.ToString());
        }
    }


    //授权回调函数
    void AuthResultHandler(ResponseState state, PlatformType type, Hashtable error)
    {
        // Success moves on to fetching the profile and token. Failure and cancellation log the
        // error details and hide the hold page.
        if (state == ResponseState.Success)
        {
            Utils.print(LogLevel.DEBUG, "授权成功:{0}", type);
            GetUserInfo(type);
        }
        else if (state == ResponseState.Fail || state == ResponseState.Cancel)
        {
            Utils.print(LogLevel.DEBUG, "授权失败:{0}", type);
            if (error != null)
            {
                foreach (string key in error.Keys)
                {
                    Utils.print(LogLevel.DEBUG, "key:{0} --> value:{1}", key, error[key]);
                }
            }
            JsonData js = new JsonData();
            PopupManager.GetInstance().HideHodeOnPage(js);
        }

        // All three re-entry flags are cleared whatever the state or platform, which frees every
        // Authorize button again.
        authorwechat = false;
        authorqq = false;
        authorweibo = false;

    }


    //获取用户资料回调函数
    void GetUserInfoResultHandler(ResponseState state, PlatformType type, Hashtable userinfo, Hashtable error)
    {
        // Each platform's profile keys differ. Gender, region, city and nickname are filled only
        // when user's value is still empty, so values from the server or the user are not
        // overwritten.
        if (state == ResponseState.Success)
        {
            Utils.print(LogLevel.DEBUG, "获取第三方用户信息：成功 {0}", MiniJSON.jsonEncode(userinfo));

            if (type.Equals(PlatformType.WeChatTimeline) || type.Equals(PlatformType.QZone))
            {
                if (type.Equals(PlatformType.WeChatTimeline))
                {
                    PlayerPrefs.SetString("PortraitUrl", userinfo["headimgurl"].ToString());

                    if (string.IsNullOrEmpty(user.gender))
                    {
                        // WeChat's numeric sex 1 maps to "男" and 2 to "女"; any other value maps to
                        // "保密". Weibo's "m" and "f" map the same way below, while QQ's gender text
                        // is copied as it is.
                        if (userinfo["sex"].Equals(1))
                        {
                            user.gender = "男";
                        }
                        else if (userinfo["sex"].Equals(2))
                        {
                            user.gender = "女";
                        }
                        else
                        {
                            user.gender = "保密";
                        }
                    }

                }
                else if (type.Equals(PlatformType.QZone))
                {
                    PlayerPrefs.SetString("PortraitUrl", userinfo["figureurl_qq_2"].ToString());

                    if (string.IsNullOrEmpty(user.gender))
                    {
                        user.gender = userinfo["gender"].ToString();
                    }
                }

                if (string.IsNullOrEmpty(user.Region))
                {
                    user.Region = userinfo["province"].ToString();
                }

                if (string.IsNullOrEmpty(user.City))
                {
                    user.City = userinfo["city"].ToString();
                }

                if (string.IsNullOrEmpty(user.nickname))
                {
                    user.nickname = Global.Filter(userinfo["nickname"].ToString());
                }
            }
            else if (type.Equals(PlatformType.SinaWeibo))
            {
                PlayerPrefs.SetString("PortraitUrl", userinfo["avatar_hd"].ToString());

                if (string.IsNullOrEmpty(user.gender))
                {

                    if (userinfo["gender"].Equals("m"))
                    {
                        user.gender = "男";
                    }
                    else if ("f".Equals(userinfo["gender"]))
                    {
                        user.gender = "女";
                    }
                    else
                    {
                        user.gender = "保密";
                    }
                }

                if (string.IsNullOrEmpty(user.nickname))
                {
                    user.nickname = Global.Filter(userinfo["name"].ToString());
                }
            }

            // A logged-in user whose head image is already a URL gets the new portrait and a
            // profile push. A head image chosen from the bundled list is kept.
            if (islogin && user.headimguri.StartsWith("http"))
            {
                user.headimguri = PlayerPrefs.GetString("PortraitUrl");
                Updateuserinfo();
            }

            // Loads the portrait, and headimg then records its URL in headimglist.
            ResourceLoad.GetInstance().requireImage(PlayerPrefs.GetString("PortraitUrl"), true, headimg);

        }
        else if (state == ResponseState.Fail || state == ResponseState.Cancel)
        {
            Utils.print(LogLevel.DEBUG, "获取第三方用户信息：失败{0}", type);
            if (error != null)
            {
                foreach (string key in error.Keys)
                {
                    Utils.print(LogLevel.DEBUG, "key:{0} --> value:{1}", key, error[key]);
                }
            }
        }

    }


    //    分享结果回调函数
    void ShareResultHandler(ResponseState state, PlatformType type, Hashtable shareInfo, Hashtable error, bool end)
    {
        if (state == ResponseState.Success)
        {
            Utils.print(LogLevel.DEBUG, "share result :成功,{0}", MiniJSON.jsonEncode(shareInfo));

            // Random.Range(0, 1000) yields 0–999, so index < 340 happens on 340 of 1000 values:
            // about a one-in-three chance of gaining 1 physical point per successful share.
            int index = UnityEngine.Random.Range(0, 1000);

            if (index < 340)
            {
                PhysicalManager.GetInstance().AddPhysical(1);
                PopupManager.GetInstance().PopupMessage("ShareResult", "运气不错，捡到1点体力");
            }
            else
            {
                PopupManager.GetInstance().PopupMessage("ShareResult", "分享成功");
            }
        }
        else if (state == ResponseState.Fail || state == ResponseState.Cancel)
        {



            Utils.print(LogLevel.DEBUG, "share result :失败,平台类型:{0}", type);
            if (error != null)
            {
                foreach (string key in error.Keys)
                {
                    // Array-valued error entries are logged element by element, with the index
                    // appended to the key.
                    if (error[key].GetType().IsArray)
                    {
                        Utils.print(LogLevel.DEBUG, "keys count :{0}", ((Array)error[key]).Length);
                        for (int i = 0; i < ((Array)error[key]).Length; i++)
                        {
                            Utils.print(LogLevel.DEBUG, "key:{0} --> value:{1}", key + i, ((Array)error[key]).GetValue(i));
                        }
                    }
                    else
                    {
                        Utils.print(LogLevel.DEBUG, "key:{0} --> value:{1}", key, error[key]);
                    }
                }
            }

            PopupManager.GetInstance().PopupMessage("ShareResult", "分享失败");
        }

        // Broadcast after every outcome, so share pages can close whatever the result.
        JsonData js = new JsonData();
        BroadcastManager.GetInstance().BroadCast("ShareCallback", js);

    }



    //   获取好友结果回调函数
    void GetFriendsResultHandler(ResponseState state, PlatformType type, ArrayList friends, Hashtable error)
    {
    }

    //  token回调
    private void GetTokenResultHandler(ResponseState state, PlatformType type, Hashtable credential, Hashtable error)
    {
        if (state == ResponseState.Success)
        {
            Utils.print(LogLevel.DEBUG, "获取用户token成功 : {0}", type);

            // Once logged in, fresh credentials are ignored and not saved, so a profile fetch
            // during a session never starts a second login.
            if (LoginState)
            {
                return;
            }

            JsonData js = new JsonData();

            if (type.Equals(PlatformType.WeChatTimeline) && !islogin)
            {
                // WeChat stores the refresh_token as its token, while QQ and Weibo store "token".
                // The same fields are replayed by LoadUserInfo on the next automatic login.
                js["openid"] = credential["uid"].ToString();
                js["token"] = credential["refresh_token"].ToString();

                user.wechatopenid = credential["uid"].ToString();
                user.wechattoken = credential["refresh_token"].ToString();
                LoginWechat(js);

            }
            else if (type.Equals(PlatformType.QZone) && !islogin)
            {
                js["openid"] = credential["uid"].ToString();
                js["token"] = credential["token"].ToString();

                user.qqopenid = credential["uid"].ToString();
                user.qqtoken = credential["token"].ToString();
                LoginQQ(js);

            }
            else if (type.Equals(PlatformType.SinaWeibo) && !islogin)
            {
                js["openid"] = credential["uid"].ToString();
                js["token"] = credential["token"].ToString();

                user.weiboopenid = credential["uid"].ToString();
                user.weibotoken = credential["token"].ToString();
                LoginWeibo(js);
            }

        }
        else if (state == ResponseState.Fail || state == ResponseState.Cancel)
        {
            // A failed or cancelled credential request only hides the hold page and logs the
            // error. The login animation started earlier is left to other listeners.
            JsonData js = new JsonData();
            PopupManager.GetInstance().HideHodeOnPage(js);

            Utils.print(LogLevel.DEBUG, "获取用户token失败 : {0}", type);
            if (error != null)
            {
                foreach (string key in error.Keys)
                {
                    Utils.print(LogLevel.DEBUG, "key:{0} --> value:{1}", key, error[key]);
                }
            }

        }


        return;
    }

    void headimg(Sprite sp)
    {
        // URLs are collected first and removed afterwards, because removing from a List while a
        // foreach walks it throws. At most one portrait URL remains, the one appended last.
        List<string> listpath = new List<string>();
        foreach (string path in headimglist)
        {
            if (path.StartsWith("http"))
            {
                listpath.Add(path);
            }
        }

        foreach (string path in listpath)
        {
            headimglist.Remove(path);
        }
        headimglist.Add(PlayerPrefs.GetString("PortraitUrl"));
    }

}
