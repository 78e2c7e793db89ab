// The online match from the start scene's PK button through the match scene that it registers, against a
// second client made of the project's own websocket classes; and sharing.
using System;
using System.Collections.Generic;
using System.Linq;
using cn.sharesdk.unity3d;
using GameServer;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Msg = GameMessageHandler.GameMessage;

public class MatchTests : TrainingTest {
	const string ColorCountId = "1006";
	static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }
	/// <summary>
	/// The stamina the player has at this moment, taken from the shared PhysicalManager instance.
	/// </summary>
	static int Health { get { return PhysicalManager.GetInstance().Health; } }
	/// <summary>
	/// Runs frames until the condition holds, with 30 as RunUntil's limit; the test then asserts on
	/// the result.
	/// </summary>
	static bool Until(Func<bool> condition) { return PlayerLoop.RunUntil(condition, 30); }

	/// <summary>What another user's device asks the HTTP server: the reply's result.</summary>
	static JsonData Call(string api, params string[] form) {
		var f = new Dictionary<string, Microsoft.Extensions.Primitives.StringValues>();
		// form is read as alternating name and value.
		for (int i = 0; i < form.Length; i += 2) f[form[i]] = form[i + 1];
		return JsonMapper.ToObject(Api.Handle(api, new Microsoft.AspNetCore.Http.FormCollection(f)))["result"];
	}

	/// <summary>Bob, signed up and signed in on his own device (guid, accesstoken).</summary>
	static JsonData Bob() {
		Call("signup", "username", "bob@example.com", "password", "pw1");
		return Call("signin", "username", "bob@example.com", "password", "pw1");
	}

	/// <summary>Bob's device in a match: the project's websocket client (kept across loads) that asks for a match (with a
	/// friend PK token, if any), agrees when the player picks ColorCount, ends each round with the peer, and keeps what
	/// it gets.</summary>
	class Opponent {
		public GameMessageHandler H;
		public string Guid;
		public readonly List<Msg> Got = new List<Msg>();

		public Opponent(string guid, string pktoken = "") {
			Guid = guid;
			PlayerLoop.Build(() => {
				GameObject o = new GameObject("Opponent");
				H = o.AddComponent<GameMessageHandler>();
				H.rtController = o.AddComponent<RealtimeDataController>();
				UnityEngine.Object.DontDestroyOnLoad(o);
			});
			// Every message is recorded first, so Got already holds it when the replies below are
			// sent.
			foreach (var e in new[] { H.onMatched, H.onGames, H.onResult, H.onGameData, H.onTimeSync }) e.AddListener(Got.Add);
			// Once matched, this client asks for the game to be found.
			H.onMatched.AddListener(m => H.sendFindGame(Guid));
			// It agrees to a round only when the choice under arbitration is ColorCount.
			H.onGameData.AddListener(m => { if (Type(m) == "arbitrate" && m.data["data"]["choose"]["gmid"].ToString() == ColorCountId) H.sendArbitrate(Guid, m.data["data"]); });
			// Time syncs are echoed back with the same data.
			H.onTimeSync.AddListener(m => H.sendTimeSync(m.data));
			H.rtController.connect("room1");
			JsonData me = JsonMapper.ToObject("{\"playerinfo\":{\"nickname\":\"Bob\",\"province\":\"北京\",\"country\":\"中国\",\"headimguri\":\"\"},\"playerext\":{\"level\":1}}");
			// An empty token asks for any opponent; a friend's token joins that friend's
			// challenge.
			me["pktoken"] = pktoken;
			me["targetid"] = "";
			H.sendPK(Guid, me);
		}

		public void Send(string json) { H.sendGameData(Guid, JsonMapper.ToObject(json)); }
		/// <summary>
		/// The latest message whose own type or data type matches; Enumerable.Last throws if there
		/// is none.
		/// </summary>
		public JsonData Last(string type) { return Got.Last(m => m.type == type || Type(m) == type).data; }
		public static string Type(Msg m) { return m.data.Keys.Contains("type") ? m.data["type"].ToString() : ""; }
	}

	/// <summary>Tom logged in; a match offers three grid games a round (ColorCount's prefab registered) and decides a
	/// round's game as soon as both have picked.</summary>
	static void Ready() {
		Launch();
		LogIn();
		Match.Games = new List<string> { ColorCountId, "1001", "1003" };
		Match.PickWindow = TimeSpan.Zero;
		Prefabs(ColorCountId, () => GridGame<ColorCount>().gameObject);
	}

	static bool Home() { return Application.loadedLevelName == "MainPage" && sm.curscenename == "HomePage"; }
	/// <summary>
	/// The null-conditional makes this false until the enemy panel exists.
	/// </summary>
	static bool Against(string nick) { return Application.loadedLevelName == "PKPage" && Find<EnemyInfo>()?.nameText.text == nick; }

	/// <summary>The round's three cards shown: the player taps ColorCount's, and the game comes up.</summary>
	static ColorCount Round(int round) {
		GameChooseController choose = Find<GameChooseController>();
		// The round counter must match and one of the three cards must carry ColorCount's name.
		// The buttons are named button1 to button3, hence the index + 1.
		Assert.True(Until(() => Host.Get<int>(choose, "round") == round && choose.gameText.Any(t => t.text == "颜色计数")));
		Host.Get<Button>(choose, "button" + (choose.gameText.FindIndex(t => t.text == "颜色计数") + 1)).Click();
		ColorCount game = null;
		Assert.True(Until(() => (game = Find<ColorCount>()) != null));
		// Two frames let the game deal its board before it is answered.
		PlayerLoop.RunFrames(2);
		return game;
	}

	// ColorCount: a right answer is a square of the commonest colour.
	static void Answer(ColorCount game, bool right) {
		List<GameObject> squares = game.GetComponent<GridManager>().prefabsList;
		Color most = squares.GroupBy(s => s.GetComponent<Image>().color).OrderByDescending(g => g.Count()).First().Key;
		// Picks the first square whose colour test agrees with right, so false yields a square of
		// another colour.
		Tap(squares.First(s => (s.GetComponent<Image>().color == most) == right));
		// The pause lets the answer's animation and score land before the next one.
		PlayerLoop.Run(0.3f);
	}

	/// <summary>A window script on a menu page with its objects; an ability chart gets its two images.</summary>
	static T Window<T>(string page) where T : Component {
		T w = null;
		PlayerLoop.Build(() => {
			w = Host.Script<T>(typeof(T).Name, Page(page).transform);
			foreach (DrawSpiderPolygonNew p in w.GetComponentsInChildren<DrawSpiderPolygonNew>()) {
				// Each ability chart on the page gets an Image on both of its images.
				Host.Objects(p).ImageA.AddComponent<Image>();
				p.ImageB.AddComponent<Image>();
			}
		});
		return w;
	}

	[Fact]
	public void ARandomMatchScoresThreeRoundsOfAnswersThenShowsTheResultsWhereTheOpponentCanBeAddedAsAFriend() {
		Ready();
		Opponent bob = new Opponent(Bob()["guid"].ToString());
		sm.ToBeginPKPage();
		// Starting the match spent one stamina; the timeout test shows it coming back to 6.
		Assert.Equal(5, Health);
		Assert.True(Until(() => Against("Bob")));
		Assert.Equal(new[] { "北京", "PKScene" }, new[] { Find<EnemyInfo>().locationText.text, sm.curscenename });
		StatBarController bar = Find<StatBarController>();
		// Round 1: right, then wrong: 20 - 15; the opponent right: 20. The help shows this game's picture.
		ColorCount game = Round(1);
		Find<GameHelpButton>().GetComponent<Button>().Click();
		Assert.Equal("gameinfo1006", Find<GameHelpButton>().infoImage.sprite.name);
		Answer(game, true);
		Answer(game, false);
		bob.Send("{\"type\":\"peerscore\",\"correct\":true,\"round\":1}");
		// The round's scores are shown per round: 20 − 15 = 5 for the player and 20 for the
		// opponent.
		Assert.True(Until(() => bar.playerScore.text == "5" && bar.enemyScore.text == "20"));
		// Round 2: right twice; the opponent wrong (never below 0), then right.
		game = Round(2);
		Answer(game, true);
		Answer(game, true);
		bob.Send("{\"type\":\"peerscore\",\"correct\":false,\"round\":2}");
		bob.Send("{\"type\":\"peerscore\",\"correct\":true,\"round\":2}");
		// The opponent's wrong answer leaves 0 rather than −15, and the right one then gives 20.
		// The player scores 20 + 20 = 40.
		Assert.True(Until(() => bar.playerScore.text == "40" && bar.enemyScore.text == "20"));
		// Round 3: right; the opponent right.
		game = Round(3);
		Answer(game, true);
		bob.Send("{\"type\":\"peerscore\",\"correct\":true,\"round\":3}");
		Assert.True(Until(() => Api.Received("sendpklog").Count == 1));
		// One upload per round, in order.
		Assert.Equal(new[] { 5, 40, 20 }, Api.Received("uploaddata").Select(f => (int)JsonMapper.ToObject(f["json"])["result"]["score"]));
		Dictionary<string, string> log = Api.Received("sendpklog")[0];
		// Type 0 marks this random match. Totals: 5 + 40 + 20 = 65 for the player and 20 + 20 + 20
		// = 60 for the opponent.
		Assert.Equal(new[] { "0", bob.Guid, "65", "60" }, new[] { log["type"], log["peerguid"], log["selfscore"], log["peerscore"] });
		// One result and one time sync for each of the three rounds.
		Assert.Equal(new[] { 3, 3 }, new[] { bob.Got.Count(m => m.type == "result"), bob.Got.Count(m => m.type == "timesync") });

		RadarController radar = null;
		// The end screen shows both totals and the opponent's name.
		Assert.True(Until(() => (radar = Find<RadarController>()) != null && radar.totalScore1.text == "65" && radar.totalScore2.text == "60" && Find<GameEndController>().enemyName.text == "Bob"));
		// A close match: the share prompt, with the server's tip for it.
		Assert.True(Until(() => Find<PW_Share>() != null));
		Assert.Equal("棋逢对手，不分伯仲", Find<PW_Share>().messagetext.text);
		// Choosing 0 closes the prompt so the end screen can take input.
		Find<PW_Share>().Choose(0);
		// A swipe to the right brings the rank panel back.
		Find<SlideController>().GetComponent<EventTrigger>().Execute(EventTriggerType.Drag, new PointerEventData { delta = new Vector2(40, 0) });
		Assert.True(Until(() => GameObject.Find("RankPanel").transform.localPosition.x == 0));
		// The opponent asked to be a friend: push code 1, then the request; the button is spent.
		Button add = Find<AddFriend>().GetComponent<Button>();
		add.Click();
		Assert.True(Until(() => !add.interactable && Api.Pushes.ContainsKey(bob.Guid)));
		Assert.Equal(1, (int)JsonMapper.ToObject(Api.Pushes[bob.Guid].Single()["payload"])["code"]);
		Assert.Equal(bob.Guid, Api.Received("requestfriend").Single()["friend_guid"]);
	}

	[Fact]
	public void FacesGoBothWaysWhileTheGamesArePickedButNotDuringTheGame() {
		Ready();
		// Face animations load from these prefab paths, each a RawImage.
		foreach (string face in new[] { "ku", "yun" }) PlayerLoop.RegisterPrefab("faceanimation/" + face, () => UI(face, null, typeof(RawImage)));
		Opponent bob = new Opponent(Bob()["guid"].ToString());
		PlayerLoop.TimeFactor = 3f;	// time to send faces before the roll ends
		sm.ToBeginPKPage();
		GameChooseController choose = null;
		Assert.True(Until(() => (choose = Find<GameChooseController>()) != null && Host.Get<int>(choose, "round") == 1));
		EmotionController faces = Find<EmotionController>();
		List<GameObject> buttons = faces.GetComponent<GridManager>().prefabsList;
		// The third button sends the face the opponent receives as "ku".
		Tap(buttons[2]);
		Assert.True(Until(() => bob.Got.Any(m => Opponent.Type(m) == "emotion")));
		Assert.Equal("ku", bob.Last("emotion")["image"].ToString());
		bob.Send("{\"type\":\"emotion\",\"image\":\"yun\"}");
		Assert.True(Until(() => faces.emotions.Count == 2));
		// Both the player's own face and the opponent's are shown on the player's screen.
		Assert.Equal(new[] { "ku(Clone)", "yun(Clone)" }, faces.emotions.Select(f => f.name));
		ColorCount game = Round(1);
		// Once the game is up, neither a face tapped here nor one sent by the opponent gets
		// through.
		Tap(buttons[10]);
		bob.Send("{\"type\":\"emotion\",\"image\":\"ku\"}");
		PlayerLoop.Run(1f);
		Assert.Single(bob.Got, m => Opponent.Type(m) == "emotion");
		// Every face object has been destroyed.
		Assert.DoesNotContain(faces.emotions, f => f != null);
	}

	[Fact]
	public void WithNobodyToMeetTheWaitEndsAndTheStaminaComesBack() {
		Ready();
		sm.ToBeginPKPage();
		PW_Single popup = null;
		Assert.True(Until(() => (popup = Find<PW_Single>()) != null));
		// With no second client, the wait times out into this popup; stamina is still 5 because it
		// was spent.
		Assert.Equal("等待超时，请退出重新匹配", popup.messagetext.text);
		Assert.Equal(5, Health);
		popup.Choose();
		Assert.True(Until(Home));
		// Closing the popup refunds the spent stamina, giving 6.
		Assert.Equal(6, Health);
	}

	[Fact]
	public void AMatchIsLeftByTheQuitButtonAfterTheBackKeyByPausingOrByALostNetwork() {
		Ready();
		PlayerLoop.Build(() => {	// the home page's hearts, which keep the stamina that a match spends
			RefreshPersonalInfo info = Host.UI<RefreshPersonalInfo>("PersonalInfo", Page("HomePage").transform);
			info.container = Host.UI<HeartContainer>("Hearts", info.transform);
			info.container.heartprefab = PlayerLoop.RegisterPrefab("Heart", () => UI("Heart", null, typeof(Image)));
			Host.Objects(info);
		});
		Opponent bob = new Opponent(Bob()["guid"].ToString());
		sm.ToBeginPKPage();
		Assert.True(Until(() => Against("Bob")));
		Input.PressKey(KeyCode.Escape);
		PlayerLoop.RunFrames(1);
		Assert.Equal("确定退出游戏？", Popup<PW_Choice>().messagetext.text);
		// Choosing 2 dismisses the back-key prompt and the match goes on; the quit button then
		// asks again, and choosing 1 leaves.
		Popup<PW_Choice>().Choose(2);
		Find<QuitGame>().GetComponent<Button>().Click();
		Assert.Equal("确定要离开对战吗？", Popup<PW_Choice>().messagetext.text);
		Popup<PW_Choice>().Choose(1);
		// Leaving sends the opponent a message with a code.
		Assert.True(Until(() => Home() && bob.Got.Any(m => m.data.Keys.Contains("code"))));
		// A match left by choice keeps the stamina spent.
		Assert.Equal(5, Health);
		// Twice in the background in one round: the match ends, without the stamina.
		sm.ToBeginPKPage();
		Assert.True(Until(() => Find<GameController>() != null));
		// The pauses alternate true, false, true, false: two trips to the background.
		for (int i = 0; i < 4; i++) PlayerLoop.Pause(i % 2 == 0);
		// The game's time scale is 0 while the popup is up.
		Assert.Equal(new[] { "您已离开对战，将回到主页面", "0" }, new[] { Popup<PW_Single>().messagetext.text, Time.timeScale.ToString() });
		Popup<PW_Single>().Choose();
		Assert.True(Until(Home));
		// That match's stamina is not refunded: 5 − 1 = 4.
		Assert.Equal(4, Health);
		// The network lost while waiting: the stamina comes back.
		sm.ToBeginPKPage();
		Assert.True(Until(() => Find<GameController>() != null));
		// One frame without the network is enough to end the match; reachability is restored
		// before the popup is checked.
		Application.internetReachability = NetworkReachability.NotReachable;
		PlayerLoop.RunFrames(1);
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Assert.Equal("连接错误，将退出对战，请确认网络连接是否正常", Popup<PW_Single>().messagetext.text);
		Popup<PW_Single>().Choose();
		Assert.True(Until(Home));
		// Here the stamina spent on entry comes back, so it is still 4.
		Assert.Equal(4, Health);
	}

	[Fact]
	public void ChallengingAFriendPushesTheTokenAsksTheServerAndWaitsLongerForTheFriend() {
		Ready();
		JsonData bob = Bob();
		string guid = bob["guid"].ToString();
		FriendPKClick window = Window<FriendPKClick>("FriendPage");
		sm.ToFriendPage();
		// The search result is broadcast as if the friend window had been opened on it.
		BroadcastManager.GetInstance().BroadCast("ShowFriendWindow", Call("searchuserone", "accesstoken", bob["accesstoken"].ToString(), "name", "bob@example.com"));
		window.PKClick();
		Assert.True(Until(() => Application.loadedLevelName == "PKPage" && Api.Pushes.ContainsKey(guid)));
		float start = Time.time;
		JsonData push = JsonMapper.ToObject(Api.Pushes[guid].Single()["payload"]);
		string token = push["pktoken"].ToString();
		// The push to the friend has code 2 and carries the same token the server was asked with.
		Assert.Equal(new[] { "2", token }, new[] { push["code"].ToString(), Api.Received("requestfriendpk").Single()["pktoken"] });
		// Nobody for 15 s: the inviter may keep waiting, and the friend comes with the token.
		PW_Choice ask = null;
		Assert.True(Until(() => (ask = Find<PW_Choice>()) != null));
		// The prompt comes 15 to 17 seconds after the push.
		Assert.InRange(Time.time - start, 15f, 17f);
		Assert.Equal("等待超时，是否退出好友PK", ask.messagetext.text);
		// Choosing 2 keeps waiting, and a client with the pushed token is then matched.
		ask.Choose(2);
		new Opponent(guid, token);
		Assert.True(Until(() => Against("Bob")));
	}

	[Fact]
	public void TheInboxApprovesAFriendRequestAndTakesUpAChallengeWithItsToken() {
		Ready();
		JsonData bob = Bob();
		string guid = bob["guid"].ToString(), key = bob["accesstoken"].ToString();
		// Waiting for MessageData lets the home page finish fetching before the server holds these
		// requests.
		Assert.True(Until(() => PlayerPrefs.HasKey("MessageData")));	// the home page's fetch is over
		Call("requestfriend", "accesstoken", key, "friend_guid", lm.user.guid);
		Call("requestfriendpk", "accesstoken", key, "friend_guid", lm.user.guid, "pktoken", "token-1");
		SlidePanelForFreeList list = null;
		MessageInfoController inbox = null;
		PlayerLoop.Build(() => {
			list = Host.UI<SlidePanelForFreeList>("List", Page("MessagePage").transform);
			FreeItemUIForMessage row = Host.UI<FreeItemUIForMessage>("Row", list.transform);
			row.group = list;
			Host.Objects(row).portrait.gameObject.AddComponent<Image>();
			row.gameObject.SetActive(false);
			list.itemprefab = row;
			inbox = Host.Objects(list.gameObject.AddComponent<MessageInfoController>());
		});
		sm.ToMessagePage();
		List<JsonData> shown = null;
		// The inbox shows three rows: the friend request, the PK challenge and a system message.
		Assert.True(Until(() => (shown = Host.Get<List<JsonData>>(inbox, "saveddata")).Count == 3));
		// The list's private click handler, called with a row index.
		SlidePanelForFreeList.ClickEvent tap = Host.Get<SlidePanelForFreeList.ClickEvent>(list, "OnClick");
		tap(1);
		Popup<PW_Friend>().Choose(1);
		Assert.True(Until(() => Api.Received("approvefriend").Count == 1 && Api.Pushes.ContainsKey(guid)));
		// Approving pushes code 3 to the requester, and the approved row leaves the list.
		Assert.Equal(3, (int)JsonMapper.ToObject(Api.Pushes[guid].Single()["payload"])["code"]);
		Assert.Equal(new[] { "user.RequestFriendPK", "system" }, shown.Select(m => m["type"].ToString()));
		tap(0);
		Popup<PW_Friend>().Choose(1);
		// Taking up the challenge waits for the challenger's client with the token the challenge
		// carried.
		new Opponent(guid, "token-1");
		Assert.True(Until(() => Against("Bob")));
		// Stamina is 5 once the challenged match has started.
		Assert.Equal(5, Health);
	}

	[Fact]
	public void ARankedPlayerOrAChallengerIsChallengedWithAFreshTokenAndTheirId() {
		Ready();
		JsonData bob = Bob();
		string guid = bob["guid"].ToString();
		RankListClick rank = Window<RankListClick>("RankPage");
		ChallengerListClick challenger = Window<ChallengerListClick>("ChallengerPage");
		sm.ToRankPage();
		// The ranked player's row is broadcast as if picked from the rank list.
		BroadcastManager.GetInstance().BroadCast("ShowRankWindow", Call("ranklist", "guid", guid, "count", "1")["ranklist"][0]);
		Opponent waiting = new Opponent(guid);
		rank.PKClick();
		Assert.True(Until(() => Against("Bob") && waiting.Got.Any(m => m.type == "matched")));
		// The match request names the ranked player as its target.
		Assert.Equal(guid, waiting.Last("matched")["targetid"].ToString());
		string token = waiting.Last("matched")["pktoken"].ToString();
		Assert.NotEmpty(token);
		sm.ToMenuPageH();
		Assert.True(Until(Home));
		// Bob's match against Tom, from Tom's challenger list.
		Call("sendpklog", "accesstoken", bob["accesstoken"].ToString(), "peerguid", lm.user.guid, "type", "0", "selfscore", "30", "peerscore", "20");
		JsonData challenges = Call("getpkchallenge", "accesstoken", Api.Received("userinfo")[0]["accesstoken"]);
		sm.ToChallengerPage();
		JsonData row = challenges["list"][0];
		row["info"] = challenges["infomap"][guid]["info"];
		BroadcastManager.GetInstance().BroadCast("ShowChallengerWindow", row);
		// On Tom's side the scores swap: self 20, peer 30.
		Assert.Equal(new[] { "20", "30" }, new[] { challenger.selfscore.text, challenger.peerscore.text });
		// Carol, waiting for anyone, is not met: the challenge waits for Bob.
		Opponent carol = new Opponent("carol");
		challenger.PKClick();
		// WaitSwitch is on while the challenge waits for its target.
		Assert.True(Until(() => Find<GameController>() is GameController g && Host.Get<bool>(g, "WaitSwitch")));
		PlayerLoop.Run(2);
		// A client waiting for anyone is not matched to a challenge aimed at someone else.
		Assert.Empty(carol.Got);
		waiting = new Opponent(guid);
		Assert.True(Until(() => Against("Bob") && waiting.Got.Any(m => m.type == "matched")));
		Assert.Equal(guid, waiting.Last("matched")["targetid"].ToString());
		// Each challenge gets a fresh token.
		Assert.NotEqual(token, waiting.Last("matched")["pktoken"].ToString());
	}

	[Fact]
	public void AShareTakesATipAndALinkFromTheServerGoesToTheChosenPlatformAndMayGiveStamina() {
		Launch();
		ShareButtonClick button = null;
		PlayerLoop.Build(() => {
			CustomerDefinedStyle style = Host.UI<CustomerDefinedStyle>("Share", Page("GradePage").transform);
			// This property is read as the share state and marks the share as coming from the
			// grade page.
			style.propertyNames.Add("sharestate");
			style.propertyValues.Add("grade");
			button = style.gameObject.AddComponent<ShareButtonClick>();
		});
		sm.ToGradePage();
		PlayerLoop.RunFrames(1);
		button.Click();
		Assert.Equal("未登录", Popup<PW_Choice>().messagetext.text);
		// Choosing 2 dismisses the not-logged-in prompt.
		Popup<PW_Choice>().Choose(2);
		LogIn();
		// Installed platforms are reported through the persistent object; wechat false is why the
		// first two share buttons are disabled.
		GameObject.Find("DonotDestroy").SendMessage("PlantformInstalled", "{\"wechat\":false}");
		// One stamina is spent first, so the won point shows as a rise back to 6.
		PhysicalManager.GetInstance().SpendPhysical();
		sm.ToGradePage();
		button.Click();
		PW_Share share = Popup<PW_Share>();
		Assert.Equal("哈哈我已经到这个级别了", share.messagetext.text);
		Assert.Equal(new[] { false, false, true, true }, share.sharebuttons.Select(b => b.interactable));
		share.MessageEditor("我排第一");
		UnityEngine.Random.InitState(1);	// the first draw, 248 of 1000, wins the stamina
		share.Choose(3);
		Assert.True(Until(() => Find<PW_NoReply>()?.messagetext.text == "运气不错，捡到1点体力"));
		Assert.Equal(6, Health);
		// The share record sent to the server has type level, level 1 and the grade for that
		// level.
		Assert.Equal(new[] { "level", "1", "新手" }, new[] { "type", "level", "grade" }.Select(k => Api.Received("createshare")[0][k]));
		Assert.Equal("我排第一", ShotSharePicture.GetInstance().ShareMessage);
		Assert.NotEmpty(ShotSharePicture.GetInstance().shareurl);	// the server's share id, in the link
		// The next share is answered as cancelled, which the game reports as a failed share.
		ShareSDK.NextState = ResponseState.Cancel;
		button.Click();
		Popup<PW_Share>().Choose(4);
		Assert.True(Until(() => Find<PW_NoReply>()?.messagetext.text == "分享失败"));
	}
}
