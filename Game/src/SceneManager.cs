/*
 * Routes the app between UI pages inside the menu scene and between whole scenes, and answers the
 * back key. Pages register their GameObjects by key, and GoToPage shows one page and hides the
 * rest. Most public To...Page methods pair that switch with a Refresh... call, which either asks
 * LoginManager for fresh data when the user is logged in or broadcasts defaults saved in
 * PlayerPrefs. curscenename and lastscenename are the shared state: page switches and scene loads
 * update them, and Update and WaitForTrainPage read them to decide where to go back to. Start must
 * run before any method that uses lgmanager.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class SceneManager : MonoBehaviour
{
	/// <summary>
	/// Set by every Awake, so GetInstance returns whichever SceneManager woke last; there is no
	/// lookup or duplicate check.
	/// </summary>
	private static SceneManager _instance = null;
	private LoginManager lgmanager;
	/// <summary>
	/// Maps a page key to the page's root object; RegisterPage replaces an entry with the same key
	/// rather than adding a second one.
	/// </summary>
	private Dictionary<string, GameObject> pagedic = new Dictionary<string, GameObject>();

	/// <summary>
	/// Holds a page key or one of the scene labels PKScene and TrainingScene set in
	/// OnLevelWasLoaded; the back-key routing in Update matches these exact strings.
	/// </summary>
	public string curscenename;
	public string lastscenename;
	public GameObject MenuRoot;
	public string menuscene;
	public string beginpkscene;
	public string begintraining;
    /// <summary>
    /// Becomes true once any ToMenuPage method has run; SceneInitialed reports it.
    /// </summary>
    private bool MainPage = false;
	/// <summary>
	/// The chat and message pages share a view: true shows the chat.
	/// </summary>
	public bool chatormail;

	private static Dictionary<string, int> nm;

	public static SceneManager GetInstance()
	{
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}

	void Start()
	{
		// Each of these listeners reads result from the payload and acts only when it is 1.
		BroadcastManager.GetInstance().register(this.name, "GoToLoginPage", ReceiverForLoginPage);
		BroadcastManager.GetInstance().register(this.name, "QuitTraining", QuitTraining);
		BroadcastManager.GetInstance().register(this.name, "Quit", QuitGame);
		lgmanager = LoginManager.GetInstance();
	}

	void Destroy()
	{
		BroadcastManager.GetInstance ().unregister (this.name, "GoToLoginPage");
		BroadcastManager.GetInstance().unregister(this.name, "QuitTraining");
		BroadcastManager.GetInstance().unregister(this.name, "Quit");
	}

	public void RegisterPage(string key, GameObject sender)
	{
		if (pagedic.ContainsKey (key)) {
			pagedic [key] = sender;
		} else {
			pagedic.Add (key, sender);
		}
	}

	/// <summary>
	/// The names are updated before the key is checked, so a missing page still changes
	/// curscenename and lastscenename even though nothing is shown. Every registered page is hidden
	/// before the target is shown, so at most one registered page stays active.
	/// </summary>
	public void GoToPage(string key)
	{
		lastscenename = curscenename;
		curscenename = key;
		if (pagedic.ContainsKey (key)) {
			foreach (var k in pagedic.Keys) {

				if (pagedic [k] != null) {
					pagedic [k].SetActive (false);
				}
			}

			if (pagedic [key] != null) {
				pagedic [key].SetActive (true);
			}
		} else {
			Utils.error("cannot find the page.");
		}

		// Any page switch also closes the side bar if it is open.
		MainPageAnimation mpa = FindObjectOfType<MainPageAnimation> ();
		if (mpa != null && mpa.ShowState) {
			mpa.HideSidebar ();
		}
	}

	/// <summary>
	/// Shows the menu root, loads the menu scene and waits for HomePage to register; unlike the L
	/// and T variants, this one also turns off auto login.
	/// </summary>
	public void ToMenuPageH()
	{
		OpenHomeScene ();
		StartCoroutine (AsyncLoadLevel(menuscene));
        MainPage = true;
		lgmanager.AutoLogin = false;
		StartCoroutine (WaitForHomePage());
	}

	public IEnumerator WaitForHomePage()
	{
		// Polls once per frame until HomePage is in pagedic; if that key is never registered, the
		// coroutine keeps waiting.
		while(!pagedic.ContainsKey("HomePage"))
		{
			yield return null;
		}

		ToHomePage();
	}

	public void ToMenuPageL()
	{
		OpenHomeScene ();
		StartCoroutine (AsyncLoadLevel(menuscene));
        MainPage = true;
		StartCoroutine (WaitForLoginPage());
	}

	public IEnumerator WaitForLoginPage()
	{
		while(!pagedic.ContainsKey("LoginPage"))
		{
			yield return null;
		}

		ToLoginPage();
	}

	public void ToMenuPageT()
	{
		OpenHomeScene ();
        StartCoroutine(AsyncLoadLevel(menuscene));
        MainPage = true;
        StartCoroutine(WaitForTrainPage());
	}

	public IEnumerator WaitForTrainPage()
	{
		while(!pagedic.ContainsKey("TrainPage"))
		{
			yield return null;
		}

		// At this point lastscenename holds the page that was left before the training scene,
		// saved in OnLevelWasLoaded. Any other page leaves the view as the menu scene opened it,
		// even though the wait was on TrainPage.
		if (lastscenename.Equals ("TrainPage")) {
			ToTrainPage();
		} else if (lastscenename.Equals ("GamesPage")) {
			ToGamesPage();
		}
	}

	/// <summary>
	/// Despite its name, the final load is synchronous. What is deferred is the wait for
	/// InitNextPage to report Finished, which is checked once per frame.
	/// </summary>
	IEnumerator AsyncLoadLevel(string levelname)
	{
		// If a login panel is on screen, its panel animation is sent result false and the
		// auto-login animation result true before the load.
		LoginPanelAnimation la = FindObjectOfType<LoginPanelAnimation>();
		if(la != null)
		{
            JsonData jpanel = new JsonData();
            jpanel["result"] = false;
            BroadcastManager.GetInstance().BroadCast("LoginPanelAnimation", jpanel);

            JsonData loginanimation = new JsonData();
            loginanimation["result"] = true;
			BroadcastManager.GetInstance().BroadCast("AutoLoginAnimation", loginanimation);
		}

		if (FindObjectOfType<InitNextPage> () != null) {
			while (!FindObjectOfType<InitNextPage> ().Finished) {
				yield return null;
			}
		}
		Application.LoadLevel(levelname);
	}

    void OnLevelWasLoaded(int level)
    {
        // Build index 1 with a pending push jump opens the message page and clears the flag, so
        // later loads do not repeat the jump.
        if(level == 1 && Notification.GetInstance().canJumpFromPush() )
        {
            ToMessagePage();
            Notification.GetInstance().setJumpPush(false);
        }

		// Index 2 is labelled PKScene and index 4 TrainingScene, which Update uses for the back
		// key. For index 4 the previous page is kept in lastscenename so WaitForTrainPage can
		// return to it.
		if(level == 2)
		{
            curscenename = "PKScene";
            CloseHomeScene();
		}

		if(level == 4)
		{
            lastscenename = curscenename;
			curscenename = "TrainingScene";
			CloseHomeScene ();
		}

        // Runs after every level load, whatever the index.
        Notification.GetInstance().setIsFirst(false);
    }

	public void ToBeginPKPage(BaseEventData e)
	{
		ToBeginPKPage ();
	}

	/// <summary>
	/// A forced upgrade blocks the match outright. Otherwise one unit of energy is spent before the
	/// PK scene loads; with Health at 0 or below, only a notice is shown.
	/// </summary>
	public void ToBeginPKPage()
	{
		if (lgmanager.ForceUpgrade) {
			PopupManager.GetInstance().PopupMessage("Upgrade", "游戏升级，请下载去吧", "同意", "忽略");
			return;
		}
        if (PhysicalManager.GetInstance().Health > 0) {
			PhysicalManager.GetInstance ().SpendPhysical();
            Application.LoadLevel(beginpkscene);
        } else {
            PopupManager.GetInstance().PopupMessage("Null", "对不起，您体力值不够啦~");
        }
	}


	public void ToBeginTrainingPage(BaseEventData e)
	{
		ToBeginTrainingPage ();
	}
	
	public void ToBeginTrainingPage()
	{
		Application.LoadLevel(begintraining);
	}

	public void ToHomePage(BaseEventData e)
	{
		ToHomePage ();
	}

	/// <summary>
	/// After switching, this rechecks the energy value and refreshes data. It shows the guide
	/// unless ShowGuidePage is stored as something other than true, so a missing key shows the
	/// guide. Every PageEvent then gets DoPageStay.
	/// </summary>
	public void ToHomePage()
	{
		GoToPage ("HomePage");

		PhysicalManager.GetInstance ().DoCheckPhysicalValue ();

		RefreshHomePage ();

		if (!PlayerPrefs.HasKey ("ShowGuidePage") || PlayerPrefs.GetString ("ShowGuidePage").Equals ("true")) {
			GuidePageControler.GetInstance ().Show ();
		} else {
			GuidePageControler.GetInstance().Hide();
		}

		PageEvent[] pes = FindObjectsOfType<PageEvent> ();
		foreach (var pe in pes) {
			pe.DoPageStay();
		}

    }
	
	public void ToLoginPage(BaseEventData e)
	{
		ToLoginPage ();
	}
	
	public void ToLoginPage()
	{
		GoToPage ("LoginPage");
		RefreshLoginPage ();
	}
	
	public void ToRegisterPage(BaseEventData e)
	{
		ToRegisterPage ();
	}
	
	public void ToRegisterPage()
	{
		GoToPage ("RegisterPage");
		RefreshRegisterPage ();
	}
	
	public void ToSettingPage(BaseEventData e)
	{
		ToSettingPage ();
	}
	
	public void ToSettingPage()
	{
		GoToPage ("SettingPage");
		RefreshSettingPage ();
	}

	public void ToForgetPasswordPage(BaseEventData e)
	{
		ToForgetPasswordPage ();
	}
	
	public void ToForgetPasswordPage()
	{
		GoToPage ("ForgetPasswordPage");
		RefreshForgetPasswordPage ();
	}
	
	public void ToUpdatePasswordPage(BaseEventData e)
	{
		ToUpdatePasswordPage ();
	}
	
	public void ToUpdatePasswordPage()
	{
		// Logged-out users get a popup keyed GoToLoginPage, the same name Start registers
		// ReceiverForLoginPage under, which acts when result is 1.
		if (!lgmanager.LoginState) {
			PopupManager.GetInstance().PopupMessage("GoToLoginPage", "未登录", "登录", "看看");
			return;
		}

		GoToPage ("UpdatePasswordPage");
	}
	
	public void ToPersonalPage(BaseEventData e)
	{
		ToPersonalPage ();
	}
	
	public void ToPersonalPage()
	{
		if (!lgmanager.LoginState) {
			PopupManager.GetInstance().PopupMessage("GoToLoginPage", "未登录", "登录", "看看");
			return;
		}

		GoToPage ("PersonalPage");

		FindObjectOfType<RollingUIManager> ().HideSelector ();

		RefreshPersonalPage ();
	}
	
	public void ToFriendPage(BaseEventData e)
	{
		ToFriendPage ();
	}
	
	public void ToFriendPage()
	{
		if (!lgmanager.LoginState) {
			PopupManager.GetInstance().PopupMessage("GoToLoginPage", "未登录", "登录", "看看");
			return;
		}

		GoToPage ("FriendPage");
		RefreshFriendPage ();
	}

	public void ToMessagePage(BaseEventData e)
	{
		ToMessagePage ();
	}
	
	public void ToMessagePage()
	{
		GoToPage ("MessagePage");
		RefreshMessagePage ();
	}
	
	public void ToRankPage(BaseEventData e)
	{
		ToRankPage ();
	}
	
	public void ToRankPage()
	{
		if (!lgmanager.LoginState) {
			PopupManager.GetInstance().PopupMessage("GoToLoginPage", "未登录", "登录", "看看");
			return;
		}

		GoToPage ("RankPage");
		RefreshRankPage ();
	}
	
	public void ToGradePage(BaseEventData e)
	{
		ToGradePage ();
	}
	
	public void ToGradePage()
	{
		GoToPage ("GradePage");
		RefreshGradePage ();
	}
	
	public void ToTrainPage(BaseEventData e)
	{
		ToTrainPage ();
	}
	
	public void ToTrainPage()
	{
		if (!lgmanager.LoginState) {
			PopupManager.GetInstance().PopupMessage("GoToLoginPage", "未登录", "登录", "看看");
			return;
		}

		GoToPage ("TrainPage");
		RefreshTrainPage ();
	}
	
	public void ToGamesPage(BaseEventData e)
	{
		ToGamesPage ();
	}
	
	public void ToGamesPage()
	{
		GoToPage ("GamesPage");
		RefreshGamesPage ();
	}
	
	public void ToStatisticPage(BaseEventData e)
	{
		ToStatisticPage ();
	}
	
	public void ToStatisticPage()
	{
		if (!lgmanager.LoginState) {
			PopupManager.GetInstance().PopupMessage("GoToLoginPage", "未登录", "登录", "看看");
			return;
		}

		GoToPage ("StatisticPage");
		RefreshStatisticPage ();
	}
	
	public void ToFeedBackPage(BaseEventData e)
	{
		ToFeedBackPage ();
	}
	
	public void ToFeedBackPage()
	{
		GoToPage ("FeedBackPage");
	}

	public void ToQuitPage(BaseEventData e)
	{
		ToQuitPage ();
	}

	public void ToQuitPage()
	{
		GoToPage ("QuitPage");
		RefreshQuitPage ();
	}

	/// <summary>
	/// This page has no login check and no refresh; it is shown as it is.
	/// </summary>
	public void ToAssessmentPage()
	{
		GoToPage ("AssessmentPage");
	}

	public void ToChallengerPage(BaseEventData e)
	{
		ToChallengerPage ();
	}
	
	public void ToChallengerPage()
	{
		if (!lgmanager.LoginState) {
			PopupManager.GetInstance().PopupMessage("GoToLoginPage", "未登录", "登录", "看看");
			return;
		}

		GoToPage ("ChallengerPage");
		RefreshChallengerPage ();
	}

	/// <summary>
	/// When logged in, each piece is requested from LoginManager. When logged out, the stored
	/// defaults are broadcast under the same event names, with an all-zero PK summary built inline.
	/// The version check runs in both cases when checkversion is set.
	/// </summary>
	public void RefreshHomePage()
	{
		if (lgmanager.LoginState) {
			lgmanager.Userinfo ();
			lgmanager.GetPropertyData ();
			lgmanager.GetMessageData ();
            lgmanager.GetUserRank();
            lgmanager.GetPKSummary();
            lgmanager.GetPKChallengeCount();
		} else {

			JsonData userinfo = JsonMapper.ToObject(PlayerPrefs.GetString ("DefaultUserData"));
			BroadcastManager.GetInstance().BroadCast("UserData", userinfo);

			JsonData propertyinfo = JsonMapper.ToObject(PlayerPrefs.GetString ("DefaultPropertyData"));
			BroadcastManager.GetInstance().BroadCast("PropertyData", propertyinfo);

			JsonData messageinfo = JsonMapper.ToObject(PlayerPrefs.GetString ("DefaultMessageData"));
			BroadcastManager.GetInstance().BroadCast("MessageData", messageinfo);

            JsonData pkinfo = JsonMapper.ToObject("{\"summary\":{\"total\":0,\"win\":0,\"lose\":0,\"tie\":0}}");
			BroadcastManager.GetInstance().BroadCast("PKData", pkinfo);
		}

		if (lgmanager.checkversion) {
			lgmanager.CheckVersion();
		}
	}

	public void RefreshPersonalPage()
	{
		lgmanager.Userinfo ();
	}

	public void RefreshSettingPage()
	{
		if (lgmanager.LoginState) {
			lgmanager.GetSettingData ();
		} else {
			JsonData settingData = JsonMapper.ToObject(PlayerPrefs.GetString("AutoSavedData"));
			BroadcastManager.GetInstance().BroadCast("SettingData", settingData);
		}
	}

	public void RefreshFriendPage()
	{
		// The payload is an empty JsonData, so only the event name carries meaning.
		JsonData friendpage = new JsonData ();
		BroadcastManager.GetInstance().BroadCast("FriendPage", friendpage);
	}

	public void RefreshRankPage()
	{
		JsonData rankpage = new JsonData ();
		BroadcastManager.GetInstance().BroadCast("RankPage", rankpage);
	}

	public void RefreshTrainPage()
	{
		lgmanager.GetTrainingSuggestion ();
		lgmanager.GetPropertyData ();
	}

	public void RefreshGamesPage()
	{
		// The games and statistics pages read the same stored GameData and broadcast it under the
		// same GameData event.
		JsonData gamedata = JsonMapper.ToObject(PlayerPrefs.GetString("GameData"));
		print (PlayerPrefs.GetString ("GameData"));
		BroadcastManager.GetInstance().BroadCast("GameData", gamedata);
	}

	public void RefreshStatisticPage()
	{
		JsonData gamedata = JsonMapper.ToObject(PlayerPrefs.GetString("GameData"));
		BroadcastManager.GetInstance().BroadCast("GameData", gamedata);
	}

	public void RefreshMessagePage()
	{
		if (lgmanager.LoginState) {
			lgmanager.GetMessageData ();
		} else {
			JsonData messageinfo = JsonMapper.ToObject(PlayerPrefs.GetString ("DefaultMessageData"));
			BroadcastManager.GetInstance().BroadCast("MessageData", messageinfo);
		}
	}

	public void RefreshGradePage()
	{
		if(lgmanager.LoginState)
		{
			lgmanager.GetPropertyData();
		}
		else
		{
			JsonData propertyinfo = JsonMapper.ToObject(PlayerPrefs.GetString ("DefaultPropertyData"));
			BroadcastManager.GetInstance().BroadCast("PropertyData", propertyinfo);
		}
	}

	public void RefreshLoginPage()
	{
		// The login, register and forgot-password pages all receive the AutoSavedData settings,
		// each under its own event name.
		JsonData settingData = JsonMapper.ToObject(PlayerPrefs.GetString("AutoSavedData"));
		BroadcastManager.GetInstance().BroadCast("LoginPage", settingData);
	}

	public void RefreshRegisterPage()
	{
		JsonData settingData = JsonMapper.ToObject(PlayerPrefs.GetString("AutoSavedData"));
		BroadcastManager.GetInstance().BroadCast("RegisterPage", settingData);
	}

	public void RefreshForgetPasswordPage()
	{
		JsonData settingData = JsonMapper.ToObject(PlayerPrefs.GetString("AutoSavedData"));
		BroadcastManager.GetInstance().BroadCast("ForgetPasswordPage", settingData);
	}

	public void RefreshFeedBackPage()
	{

	}

	public void RefreshQuitPage()
	{
		lgmanager.GetSurveyList ();
	}

	public void RefreshChallengerPage()
	{
		lgmanager.GetPKChallenge ();
	}

	public void RefreshChatPage()
	{
		JsonData chatpage = new JsonData ();
		BroadcastManager.GetInstance().BroadCast("ChatPage", chatpage);
	}

	public void CloseHomeScene()
	{
		// MenuRoot is optional; with none assigned, opening and closing the home scene does
		// nothing.
		if (MenuRoot != null) {
			MenuRoot.SetActive(false);
		}
	}
	
	public void OpenHomeScene()
	{
		if (MenuRoot != null) {
			MenuRoot.SetActive(true);
		}
	}

	void ReceiverForLoginPage(JsonData j)
	{
		int result = (int)j ["result"];
		if (result == 1) {
			
			// Outside the MainPage scene, the menu scene is loaded first and the switch waits for
			// LoginPage to register; inside it, the page switches at once.
			if (Application.loadedLevelName != "MainPage") {
				ToMenuPageL ();
			} else {
				ToLoginPage ();
			}
		}
	}

	/// <summary>
	/// Unity calls this when the object is destroyed; it removes the GoToLoginPage listener.
	/// </summary>
	void OnDestroy()
	{
		BroadcastManager.GetInstance ().unregister (this.name, "GoToLoginPage");
	}

    /// <summary>
    /// Only MainPage is recognised; any other name returns false.
    /// </summary>
    public bool SceneInitialed(string val)
    {
        bool res = false;
        switch(val)
        {
            case "MainPage":
                res = MainPage;
                break;
        }
        return res;
    }

	public void GoToPolicyPage()
	{
		Application.OpenURL ("http://www.appmaker.example/privacy-policy");
	}

	public void GoToHelpPage()
	{
		Application.OpenURL ("http://blog.appmaker.example/brainpkchang-jian-wen-ti-jie-da/");
	}

	void Update()
	{
		// In the PK or training scenes the back key asks for confirmation. On the home or login
		// page it asks to quit when the user is logged in and opens the quit page when not.
		// Content pages return home, the register and forgot-password pages return to login, the
		// password and feedback pages return to settings, and QuitPage does nothing.
		if (Input.GetKeyDown (KeyCode.Escape)) {
			if (curscenename.Equals ("PKScene")) {
				PopupManager.GetInstance ().PopupMessage ("quitPlay", "确定退出游戏？", "退出", "取消");
			} else if (curscenename.Equals ("TrainingScene")) {
				PopupManager.GetInstance ().PopupMessage ("QuitTraining", "确定退出训练？", "退出", "取消");
			} else if (curscenename.Equals ("HomePage") || curscenename.Equals("LoginPage")) {
				if (lgmanager.LoginState) {
					PopupManager.GetInstance ().PopupMessage ("Quit", "确定退出程序？", "退出", "取消");
				} else {
					ToQuitPage ();
				}
			} else if (curscenename.Equals ("PersonalPage") || curscenename.Equals ("GradePage") || curscenename.Equals ("MessagePage")
			           || curscenename.Equals ("TrainPage") || curscenename.Equals ("FriendPage") || curscenename.Equals ("RankPage")
			           || curscenename.Equals ("SettingPage") || curscenename.Equals ("GamesPage") || curscenename.Equals("StatisticPage")) {
				ToHomePage ();
			} else if (curscenename.Equals ("ForgetPasswordPage") || curscenename.Equals ("RegisterPage")) {
				ToLoginPage ();
			} else if (curscenename.Equals ("UpdatePasswordPage") || curscenename.Equals ("FeedBackPage")) {
				ToSettingPage ();
			} else if (curscenename.Equals ("QuitPage")) {
			}
		}
	}

	private void QuitGame(JsonData data)
	{
		int result = (int)data["result"];
		if (result == 1) {
			Application.Quit();
		}
	}

	private void QuitTraining(JsonData data)
	{
		// Confirming leaves training by reloading the menu scene and returning to the page kept in
		// lastscenename.
		int result = (int)data["result"];
		if (result == 1) {
			ToMenuPageT();
		}
	}
}
