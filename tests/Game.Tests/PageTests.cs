/*
 * Drives the menu scene's pages: switching pages and the back key, home page figures from the
 * server, the guide, tips and what's-new slider, setting switches, feedback, links, quitting with
 * the exit survey, network loss, and a cached picture download. A test starts with Launch, or with
 * LoggedIn, which also signs up a user. Page parts are built into the running scene through
 * PlayerLoop.Build, and server traffic is checked with Api.Received. Frames advance only through
 * RunFrames, Run or RunUntil, so each assertion waits for the frames its effect needs.
 */
using System;
using System.IO;
using System.Linq;
using GameServer;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class PageTests : SceneTest {

	static void LoggedIn() {
		Launch();
		SignUp("ann@example.com");
	}

	static void Back() {
		// One frame after the key press lets the scene act on Escape.
		Input.PressKey(KeyCode.Escape);
		PlayerLoop.RunFrames(1);
	}

	/// <summary>
	/// Names, in StartScene.Pages order, of the pages whose objects are active.
	/// </summary>
	static string[] Shown() { return StartScene.Pages.Where(p => Page(p).activeSelf).ToArray(); }

	static RectTransform With<T>(string name, Transform parent) where T : Component {
		return (RectTransform)Host.UI(name, parent, typeof(T)).transform;
	}

	/// <summary>
	/// The factory builds T under the path name, lets fill set its fields, then hands it to
	/// Host.Objects. The component returned is the one on the registered object.
	/// </summary>
	static T Prefab<T>(string path, Action<T> fill = null) where T : Component {
		return PlayerLoop.RegisterPrefab(path, () => {
			T c = Host.UI<T>(path, null);
			if (fill != null) fill(c);
			return Host.Objects(c).gameObject;
		}).GetComponent<T>();
	}

	[Fact]
	public void EachPageShowsAloneAndTheBackKeyGoesToItsParent() {
		Launch();
		foreach (string p in new[] { "HomePage", "LoginPage", "RegisterPage", "SettingPage", "ForgetPasswordPage", "MessagePage", "GradePage", "GamesPage", "FeedBackPage", "QuitPage" }) {
			// Each parameterless ToX method is called by reflection and must leave only its own
			// page showing.
			typeof(SceneManager).GetMethod("To" + p, Type.EmptyTypes).Invoke(sm, null);
			Assert.Equal(new[] { p }, Shown());
		}
		sm.ToFeedBackPage();
		Back();
		Assert.Equal(new[] { "SettingPage" }, Shown());
		Back();
		Assert.Equal("HomePage", sm.curscenename);
		sm.ToRegisterPage();
		Back();
		Assert.Equal(new[] { "LoginPage" }, Shown());

		// Logged out, each of these pages is refused with the 未登录 prompt, and the setting page
		// stays showing.
		foreach (Action to in new Action[] { sm.ToUpdatePasswordPage, sm.ToPersonalPage, sm.ToFriendPage, sm.ToRankPage, sm.ToTrainPage, sm.ToStatisticPage, sm.ToChallengerPage }) {
			sm.ToSettingPage();
			to();
			Assert.Equal("未登录", Popup<PW_Choice>().messagetext.text);
			Assert.Equal(new[] { "SettingPage" }, Shown());
		}
		// Answering 1 on the prompt reloads MainPage and opens LoginPage.
		Popup<PW_Choice>().Choose(1);
		Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "MainPage" && sm.curscenename == "LoginPage"));
		Assert.Equal(new[] { "LoginPage" }, Shown());
	}

	[Fact]
	public void TheHomePageShowsTheUsersFiguresFromTheServer() {
		LoggedIn();
		// Self and peer scores of 5–1, 4–2 and 1–3 log two wins and one loss.
		foreach (int[] s in new[] { new[] { 5, 1 }, new[] { 4, 2 }, new[] { 1, 3 } }) {
			JsonData log = new JsonData();
			log["peerguid"] = "peer";
			log["type"] = 0;
			log["selfscore"] = s[0];
			log["peerscore"] = s[1];
			APITool.GetInstance().SendPKLog(log, null);
		}
		Assert.True(PlayerLoop.RunUntil(() => Api.Received("sendpklog").Count == 3));
		WinPercentageClock clock = null;
		RefreshPersonalPKData pk = null;
		RefreshMessageInfo badge = null;
		HeartContainer hearts = null;
		PlayerLoop.Build(() => {
			Transform home = Page("HomePage").transform;
			clock = Host.Script<WinPercentageClock>("Clock", home);
			// The clock's rects get the Image and Text components its display writes to.
			foreach (RectTransform rt in new[] { clock.clockpointer, clock.clockbg, clock.clocklight, clock.button }) rt.gameObject.AddComponent<Image>();
			foreach (RectTransform rt in new[] { clock.winper, clock.weektext, clock.winnumtext, clock.losenumtext }) rt.gameObject.AddComponent<Text>();
			pk = Host.Script<RefreshPersonalPKData>("PK", home);
			badge = Host.Script<RefreshMessageInfo>("Badge", home);
			RefreshPersonalInfo info = Host.Script<RefreshPersonalInfo>("Info", home);
			hearts = info.container;
			hearts.heartprefab = Host.UI("Heart", null, typeof(Image));
		});
		sm.ToHomePage();
		// 2 wins of 3 shows as 66%. The message badge and PK text must also have arrived from the
		// server.
		Assert.True(PlayerLoop.RunUntil(() => clock.winpercentage.text == "66%" && pk.wintext.text != "" && badge.number.text == "1"));
		Assert.Equal("胜：2", clock.wintext.text);
		Assert.Equal("负：1", clock.losetext.text);
		Assert.Equal("胜利次数：2", pk.wintext.text);
		Assert.Equal(Enumerable.Repeat("iconfillheart", 6), hearts.GetComponentsInChildren<Image>().Select(i => i.sprite.name));
		Assert.False(clock.MarkObj.activeSelf);

		MainPageAnimation sidebar = MainPageAnimation.GetInstance();
		GameObject.Find("MenuPageCanvas").SendMessage("ShowSidebar");
		Assert.True(PlayerLoop.RunUntil(() => sidebar.ShowState));
		Assert.True(sidebar.maskobj.activeSelf);
		// Clicking the clock opens ChallengerPage, closes the sidebar and its mask, and asks the
		// server for challenges once.
		clock.Click();
		Assert.Equal(new[] { "ChallengerPage" }, Shown());
		Assert.True(PlayerLoop.RunUntil(() => !sidebar.ShowState && Api.Received("getpkchallenge").Count == 1));
		Assert.False(sidebar.maskobj.activeSelf);
	}

	static string[] StoredTips() {
		// A missing "Tips" key reads as an empty list, so the result is an empty array.
		JsonData t = JsonMapper.ToObject(PlayerPrefs.GetString("Tips", "{\"tips\":[]}"))["tips"];
		return Enumerable.Range(0, t.Count).Select(i => (string)t[i]).ToArray();
	}

	[Fact]
	public void TheGuideShowsUntilClosedTheTipComesFromTheServerAndWhatsNewPages() {
		LoggedIn();
		GuidePageControler guide = GuidePageControler.GetInstance();
		// Right after sign-up the guide is showing. Hide stores "false" under ShowGuidePage, and
		// going home keeps it hidden.
		Assert.True(guide.gameObject.activeSelf);
		guide.Hide();
		sm.ToHomePage();
		Assert.False(guide.gameObject.activeSelf);
		Assert.Equal("false", PlayerPrefs.GetString("ShowGuidePage"));

		// The server's tip must be stored before VersionAndTips is built, since its text is
		// checked against the stored list.
		Assert.True(PlayerLoop.RunUntil(() => StoredTips().Contains("好友PK更有乐趣")));
		VersionAndTips tips = null;
		WhatisNew news = null;
		PlayerLoop.Build(() => {
			tips = Host.Script<VersionAndTips>("Tips", null);
			news = Host.UI<WhatisNew>("WhatsNew", null);
			((RectTransform)news.transform).sizeDelta = new Vector2(720, 1280);
			news.Pages = new[] { Host.UI("P0", news.transform), Host.UI("P1", news.transform), Host.UI("P2", news.transform) };
			Host.Objects(news);
		});
		PlayerLoop.RunFrames(1);
		Assert.Equal("V 1.0.0.Dev", tips.versiontext.text);
		Assert.Contains(tips.tipstext.text, StoredTips());

		news.OnSlide(new PointerEventData { delta = new Vector2(-400, 0) });
		news.EndSlide(new PointerEventData { delta = new Vector2(-20, 0) });
		PlayerLoop.Run(1.5f);
		// After the left drag of 400, page 2 sits at x 0 and page 0 two widths (2 × 720 = 1440) to
		// its left.
		Assert.Equal(0f, ((RectTransform)news.Pages[2].transform).anchoredPosition.x, 1);
		Assert.Equal(-1440f, ((RectTransform)news.Pages[0].transform).anchoredPosition.x, 1);
		// A right drag of 300 that ends with a delta of 2 leaves page 2 in place.
		news.OnSlide(new PointerEventData { delta = new Vector2(300, 0) });
		news.EndSlide(new PointerEventData { delta = new Vector2(2, 0) });
		PlayerLoop.Run(1.5f);
		Assert.Equal(0f, ((RectTransform)news.Pages[2].transform).anchoredPosition.x, 1);
		news.Hide();
		// Unity's == reports a destroyed object as null, so Hide has destroyed the slider.
		Assert.True(news == null);
	}

	static SettingButtonClick Switch(string element) {
		SettingButtonClick s = null;
		PlayerLoop.Build(() => {
			// The SettingPage child's style property "element" holds the setting key, and
			// PropertyName names that property.
			s = Host.Script<SettingButtonClick>(element, Page("SettingPage").transform);
			Host.Objects(s.mybutton);
			s.gameObject.AddComponent<BFEventHandler>();
			CustomerDefinedStyle style = s.gameObject.AddComponent<CustomerDefinedStyle>();
			style.propertyNames.Add("element");
			style.propertyValues.Add(element);
			s.PropertyName = "element";
		});
		// One frame lets the switch read its style and state before it is used.
		PlayerLoop.RunFrames(1);
		return s;
	}

	static void Tap(SettingButtonClick s) {
		s.mybutton.Click();
		s.OnMyClick();
	}

	[Fact]
	public void ASettingSwitchGoesToTheServerWhenLoggedInAndStaysOnTheDeviceOtherwise() {
		LoggedIn();
		SettingButtonClick vibration = Switch("vibration"), sound = Switch("sound");
		sm.ToSettingPage();
		// Sound starts on and vibration off.
		Assert.True(PlayerLoop.RunUntil(() => sound.mybutton.state));
		Assert.False(vibration.mybutton.state);
		Tap(vibration);
		// Logged in, a switch goes to setusersettings and is also copied to SoundManager and to
		// SettingData on the device.
		Assert.True(PlayerLoop.RunUntil(() => Api.Received("setusersettings").Any(f => f["data"].Contains("\"vibration\":true"))));
		Assert.True(Host.Get<bool>(SoundManager.GetInstance(), "vibration"));
		Assert.True((bool)JsonMapper.ToObject(PlayerPrefs.GetString("SettingData"))["vibration"]);

		lm.Logout();
		Assert.True(PlayerLoop.RunUntil(() => !lm.LoginState && sm.curscenename == "LoginPage"));
		// The count of server calls before logging out, so the logged-out tap can be shown to add
		// none.
		int sent = Api.Received("setusersettings").Count;
		sm.ToSettingPage();
		PlayerLoop.RunFrames(1);
		Assert.True(sound.mybutton.state);
		Tap(sound);
		PlayerLoop.RunFrames(5);
		Assert.False(sound.mybutton.state);
		// Logged out, the change is kept under AutoSavedData instead.
		Assert.False((bool)JsonMapper.ToObject(PlayerPrefs.GetString("AutoSavedData"))["sound"]);
		Assert.False(Host.Get<bool>(SoundManager.GetInstance(), "sound"));
		Assert.Equal(sent, Api.Received("setusersettings").Count);
	}

	[Fact]
	public void FeedbackIsAddedToTheListAsTheUsersOwnMessage() {
		Launch();
		sm.ToFeedBackPage();
		ChatMessageEditer editer = null;
		PlayerLoop.Build(() => {
			Transform page = Page("FeedBackPage").transform;
			ChatMessageList list = Host.UI("List", page, typeof(EventTrigger), typeof(ChatMessageList)).GetComponent<ChatMessageList>();
			list.sendmsgprefab = Prefab<SendMsgPrefab>("Send");
			list.msgtimeprefab = Prefab<MsgTimePrefab>("Time");
			Host.Objects(list);
			Host.UI<FeedBackMessageController>("FeedBack", page).chatlist = list;
			editer = Host.Script<ChatMessageEditer>("Editer", page);
		});
		PlayerLoop.RunFrames(1);
		editer.msgediter.text = "题目太难了";
		// endedit stores the text that Click sends.
		editer.endedit("题目太难了");
		editer.Click();
		// Sending adds one own message with the text and one time row, and empties the editor.
		Assert.Equal("题目太难了", UnityEngine.Object.FindObjectOfType<SendMsgPrefab>().msg.text);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<MsgTimePrefab>());
		Assert.Equal(string.Empty, editer.msgediter.text);
		editer.endedit(string.Empty);
		// An empty message adds nothing to the list.
		editer.Click();
		Assert.Single(UnityEngine.Object.FindObjectsOfType<SendMsgPrefab>());
	}

	[Fact]
	public void ThePolicyAndHelpLinksOpenTheirPages() {
		Launch();
		sm.GoToPolicyPage();
		// Only the shape of each opened URL is checked.
		Assert.EndsWith("/privacy-policy", Application.lastOpenedURL);
		sm.GoToHelpPage();
		Assert.StartsWith("http://blog.", Application.lastOpenedURL);
	}

	[Fact]
	public void QuittingAsksLoggedInAndTakesTheExitSurveyLoggedOut() {
		LoggedIn();
		// Escape on the home page while logged in asks before quitting, and answer 2 keeps the app
		// running.
		Back();
		PW_Choice ask = Popup<PW_Choice>();
		Assert.Equal("确定退出程序？", ask.messagetext.text);
		ask.Choose(2);
		PlayerLoop.RunFrames(1);
		Assert.False(PlayerLoop.QuitRequested);

		SurveyTabel survey = null;
		PlayerLoop.Build(() => {
			survey = Host.UI<SurveyTabel>("Survey", Page("QuitPage").transform);
			survey.tran = (RectTransform)survey.transform;
			survey.Title = With<Text>("Title", survey.transform);
			survey.InputLabel = With<Text>("InputLabel", survey.transform);
			survey.QQ = With<Text>("QQ", survey.transform);
			survey.choiceprefab = Prefab<SingleChoice>("Choice", c => { c.tran = (RectTransform)c.transform; c.toggleicon = With<Image>("Icon", c.transform); }).gameObject;
			Host.Objects(survey);
		});
		lm.Logout();
		Assert.True(PlayerLoop.RunUntil(() => sm.curscenename == "LoginPage"));
		// Logged out, Escape on the login page opens QuitPage with the survey.
		Back();
		Assert.Equal(new[] { "QuitPage" }, Shown());
		Assert.True(PlayerLoop.RunUntil(() => survey.GetComponentsInChildren<SingleChoice>().Length == 5));
		SingleChoice[] choices = survey.GetComponentsInChildren<SingleChoice>();
		Assert.Equal("耗电太多", choices[3].msgtext.text);
		choices[1].Click();
		choices[3].Click();
		// Clicking choice 4 twice unselects it, so only choices 1 and 3 are sent.
		choices[4].Click();
		choices[4].Click();
		survey.WriteSurvey("太费电");
		survey.SubmitAndQuit();
		Assert.True(PlayerLoop.RunUntil(() => PlayerLoop.QuitRequested));
		var sent = Api.Received("submitsurvey").Single();
		// Selections go out one-based with a trailing comma: choices 1 and 3 give "2,4,".
		Assert.Equal("2,4,", sent["selected"]);
		Assert.Equal("太费电", sent["comments"]);
		Assert.Equal("exit", sent["type"]);
	}

	[Fact]
	public void LosingTheNetworkAsksUntilItIsBackOrLeavesForTheMenu() {
		Launch();
		sm.ToGamesPage();
		sm.ToHomePage();
		PlayerLoop.Build(() => {
			InternetReachability watch = Host.UI<InternetReachability>("Net", null);
			watch.str1 = "网络连接失败";
			watch.str2 = "重试";
			watch.str3 = "返回";
		});
		Application.internetReachability = NetworkReachability.NotReachable;
		try {
			PlayerLoop.RunFrames(2);
			PW_Choice ask = Popup<PW_Choice>();
			Assert.Equal("网络连接失败", ask.messagetext.text);
			// Retry (1) while still offline keeps the prompt up.
			ask.Choose(1);
			PlayerLoop.RunFrames(2);
			Assert.True(ask.gameObject.activeSelf);
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			// Once reachable, retry closes the prompt.
			ask.Choose(1);
			PlayerLoop.RunFrames(2);
			Assert.False(ask.gameObject.activeSelf);
			Application.internetReachability = NetworkReachability.NotReachable;
			PlayerLoop.RunFrames(2);
			// Answer 2 reloads MainPage on GamesPage, the page opened before HomePage.
			Popup<PW_Choice>().Choose(2);
			Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "MainPage" && sm.curscenename == "GamesPage"));
		} finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
	}

	[Fact]
	public void APictureIsDownloadedOnceThenReadFromTheCacheUntilItExpires() {
		Launch();
		const string url = "http://static.example/avatar/QQ.png";
		PictureFromUrl pic = null;
		PlayerLoop.Build(() => pic = Host.UI("Pic", Page("HomePage").transform, typeof(Image), typeof(PictureFromUrl)).GetComponent<PictureFromUrl>());
		Image img = pic.GetComponent<Image>();
		pic.SetPicture(url);
		// The first download gives a texture 1 pixel wide.
		Assert.True(PlayerLoop.RunUntil(() => img.sprite != null));
		Assert.Equal(1, img.sprite.texture.width);
		// The cache holds exactly one file, named "img_" plus the sprite name.
		string file = Directory.GetFiles(Path.Combine(Application.persistentDataPath, "imagecache")).Single();
		Assert.Equal("img_" + img.sprite.name, Path.GetFileName(file));

		// Overwritten with a 3×2 image, so a width of 3 below proves SetHead read the cache and
		// not the network.
		File.WriteAllBytes(file, new Texture2D(3, 2).EncodeToPNG());
		Sprite head = null;
		SetHead.GetInstance().onHeadImageReturn += s => head = s;
		SetHead.GetInstance().requireHeadImage(url);
		Assert.True(PlayerLoop.RunUntil(() => head != null));
		Assert.Equal(3, head.texture.width);

		JsonData stamps = JsonMapper.ToObject(PlayerPrefs.GetString("expiredata"));
		// expiredata keeps a millisecond time per sprite name. Setting it 4 days back (4 × 24 ×
		// 3600 × 1000 ms) makes the entry expired.
		stamps[img.sprite.name] = Global.ComTime() - 4L * 24 * 3600 * 1000;
		PlayerPrefs.SetString("expiredata", stamps.ToJson());
		img.sprite = null;
		pic.SetPicture(url);
		Assert.True(PlayerLoop.RunUntil(() => img.sprite != null));
		// Once expired, the picture is downloaded again and is 1 pixel wide once more.
		Assert.Equal(1, img.sprite.texture.width);
	}
}
