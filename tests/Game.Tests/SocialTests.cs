// The social jobs (friends, inbox, rank list, statistics, challengers, chat) with each page's own objects.
using System.Collections.Generic;
using System.Linq;
using GameServer;
using LitJson;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Tests for the social pages. Each test builds its page objects inside Launch and makes other
/// users by calling the server handler directly. It then drives the UI with pointer events and
/// waits on the frame loop until the expected requests and rows appear.
/// </summary>
public class SocialTests : SceneTest {

	/// <summary>What another user's device asks the server: the reply's result.</summary>
	static JsonData Call(string api, params string[] form) {
		var f = new Dictionary<string, StringValues>();
		// Entries are read two at a time as key then value, so form must hold an even count; an
		// odd count makes form[i + 1] run past the end of the array.
		for (int i = 0; i < form.Length; i += 2) f[form[i]] = form[i + 1];
		// The handler's string reply is parsed as JSON and only its "result" member is returned,
		// so callers read fields such as guid or accesstoken straight from it.
		return JsonMapper.ToObject(Api.Handle(api, new FormCollection(f)))["result"];
	}

	/// <summary>A user signed up and signed in on another device (guid, accesstoken, info).</summary>
	static JsonData Other(string mail) {
		// The signup reply is not checked; only the signin reply is returned, and it needs the
		// same fixed password "pw1".
		Call("signup", "username", mail, "password", "pw1");
		return Call("signin", "username", mail, "password", "pw1");
	}

	/// <summary>
	/// ToString turns any field into text, so numbers and strings alike can be compared with string
	/// literals in assertions.
	/// </summary>
	static string S(JsonData d, string key) { return d[key].ToString(); }
	static string Nick(JsonData user) { return S(user["info"], "nickname"); }

	/// <summary>Runs until every request sent so far is answered (the home page's after a login).</summary>
	static void SwitchTo(string mail, bool signup) {
		// Answers to requests already sent are let in first, so they are handled before the
		// current account is logged out.
		Settle();
		lm.Logout();
		// RunUntil's result is asserted, so a logout that does not finish fails the test here
		// instead of letting the next login start early.
		Assert.True(PlayerLoop.RunUntil(() => !lm.LoginState));
		// A new account goes through SignUp and skips the login steps below.
		if (signup) { SignUp(mail); return; }
		lm.WriteUsername(mail);
		// Only an existing account whose password is this fixed value can sign in on this path.
		lm.WritePassword("secret1");
		lm.Login();
		// Both conditions must hold: a logged-in state alone is not enough until the HomePage
		// scene is current.
		Assert.True(PlayerLoop.RunUntil(() => lm.LoginState && sm.curscenename == "HomePage"));
	}

	/// <summary>The start, with the pages' own objects (built by pages) in the first scene, as its file holds them.</summary>
	static void Launch(System.Action pages) {
		// StartScene.Build runs before pages, so the page roots exist when the pages callback
		// looks them up with GameObject.Find.
		PlayerLoop.RegisterLevel(StartScene.FirstLevel, 0, () => { StartScene.Build(); pages(); });
		PlayerLoop.RegisterLevel(StartScene.MenuLevel, 1, null);
		Application.LoadLevel(StartScene.FirstLevel);
		PlayerLoop.RunFrames(3);
	}

	/// <summary>A page's list (600 x 1000, rows 100 high) with its row prefab and its controller.</summary>
	static SlidePanelForFreeList List<TRow, TCtl>(string page) where TRow : FreeItemUI where TCtl : Component {
		// GameObject.Find returns null for an unknown page name, and reading .transform on it then
		// throws.
		SlidePanelForFreeList list = Host.UI<SlidePanelForFreeList>("List", GameObject.Find(page).transform);
		((RectTransform)list.transform).sizeDelta = new Vector2(600, 1000);
		TRow row = Host.UI<TRow>("Row", list.transform);
		// The row is pointed back at its list before its objects are built, so each copy the list
		// makes keeps that link.
		row.group = list;
		Host.Objects(row);
		// Each PictureFromUrl object in the row gets an Image on the same object.
		foreach (PictureFromUrl p in row.GetComponentsInChildren<PictureFromUrl>()) p.gameObject.AddComponent<Image>();
		// The template is hidden and handed to the list as itemprefab, so only the list's own
		// copies take part as visible rows.
		row.gameObject.SetActive(false);
		list.itemprefab = row;
		// The controller is added last, after the list already has its size and row prefab.
		Host.Objects(list.gameObject.AddComponent<TCtl>());
		return list;
	}

	/// <summary>A window script on the page with its objects; an ability chart gets its two images.</summary>
	static T Window<T>(string page) where T : Component {
		T w = Host.Script<T>(typeof(T).Name, GameObject.Find(page).transform);
		// Host.Objects returns the same component, so ImageA is reached on the built chart and
		// ImageB is read after it has been built.
		foreach (DrawSpiderPolygonNew p in w.GetComponentsInChildren<DrawSpiderPolygonNew>()) {
			Host.Objects(p).ImageA.AddComponent<Image>();
			p.ImageB.AddComponent<Image>();
		}
		return w;
	}

	static T Row<T>(SlidePanelForFreeList list, int index) where T : FreeItemUI {
		// First throws when no row carries that ListIndex, for example before the list has laid
		// out that index.
		return list.GetComponentsInChildren<T>().First(r => r.ListIndex == index);
	}

	static bool Shown(SlidePanelForFreeList list, int index) {
		// A row object can exist with the index but still read as not shown, because only an
		// active datapanel counts.
		return list.GetComponentsInChildren<FreeItemUI>().Any(r => r.ListIndex == index && r.datapanel.activeSelf);
	}

	/// <summary>The pointer on a row (dx from its centre), through the list's event trigger.</summary>
	static PointerEventData At(SlidePanelForFreeList list, int index, float dx, Vector2 delta) {
		RectTransform rt = (RectTransform)Row<FreeItemUI>(list, index).transform;
		// The point is the row rect's centre moved dx along x and taken to world space; with dx
		// 250 the event lands 250 units right of the centre.
		return new PointerEventData { position = rt.TransformPoint(rt.rect.center + new Vector2(dx, 0)), delta = delta };
	}

	static void Tap(SlidePanelForFreeList list, int index, float dx = 0) {
		PointerEventData e = At(list, index, dx, Vector2.zero);
		list.GetComponent<EventTrigger>().OnPointerDown(e);
		// The same event is sent as a press and then a click, so the trigger sees a press before
		// the click.
		list.GetComponent<EventTrigger>().OnPointerClick(e);
	}

	/// <summary>A drag from a row by delta: up past the end pages on, down past the start reloads, left swipes it open.</summary>
	static void Drag(SlidePanelForFreeList list, int index, Vector2 delta, int frames = 20) {
		PointerEventData e = At(list, index, 0, delta);
		EventTrigger ev = list.GetComponent<EventTrigger>();
		ev.OnPointerDown(e);
		// One drag event carries the whole delta, between a press and the end of the drag on the
		// same event.
		ev.OnDrag(e);
		ev.OnEndDrag(e);
		// With frames set to 0 no frame runs, and the caller acts before the list reacts.
		PlayerLoop.RunFrames(frames);
	}

	/// <summary>A pull that fetches, the page left before any frame runs, and its answer let in while the page is hidden.</summary>
	static void PullAndLeave(SlidePanelForFreeList list, Vector2 delta) {
		// Zero frames, so the page is left before the pull's request has been answered.
		Drag(list, 0, delta, 0);
		sm.ToHomePage();
		Settle();
	}

	static void SwipeDelete(SlidePanelForFreeList list, int index) {
		Drag(list, index, new Vector2(-80, 0));
		// After an 80-unit left drag, the tap goes 250 units right of the row's centre on the row
		// just swiped.
		Tap(list, index, 250);
	}

	[Fact]
	public void TheFriendListPagesByTenDeletesBySwipeAndARowOpensTheFriendWindow() {
		SlidePanelForFreeList list = null;
		FriendPKClick window = null;
		Launch(() => { list = List<FreeItemUIForFriends, FriendInfoController>("FriendPage"); window = Window<FriendPKClick>("FriendPage"); });
		SignUp("ann@example.com");
		// Eleven friends, one more than rows 0 to 9, so index 10 only appears after paging on.
		JsonData[] friends = Enumerable.Range(0, 11).Select(i => Other("f" + i + "@example.com")).ToArray();
		// Each other user approves the signed-in user's guid with its own token, which creates the
		// friendships before the page opens.
		foreach (JsonData f in friends) Call("approvefriend", "accesstoken", S(f, "accesstoken"), "friend_guid", lm.user.guid);
		sm.ToFriendPage();
		Assert.True(PlayerLoop.RunUntil(() => Shown(list, 9)));
		Assert.False(Shown(list, 10));
		// An upward drag of 250 from row 0 pages on, and the request then carries offset "10",
		// right after the ten rows already shown.
		Drag(list, 0, new Vector2(0, 250));
		Assert.True(PlayerLoop.RunUntil(() => Shown(list, 10)));
		Assert.Equal("10", Api.Received("friends").Last()["offset"]);
		Assert.Equal(Nick(friends[10]), Row<FreeItemUIForFriends>(list, 10).TNickName.text);
		// Left at once after a pull to the top: the list comes back on return.
		PullAndLeave(list, new Vector2(0, -250));
		sm.ToFriendPage();
		Assert.True(PlayerLoop.RunUntil(() => Shown(list, 9)));

		// Deleting row 0 removes the first friend; after the reload, row 0 shows the second
		// friend's nickname.
		SwipeDelete(list, 0);
		PW_Choice ask = Popup<PW_Choice>();
		Assert.Equal("确定删除好友？", ask.messagetext.text);
		// Choice 1 confirms, and only then is a removefriend request sent with the first friend's
		// guid.
		ask.Choose(1);
		Assert.True(PlayerLoop.RunUntil(() => Api.Received("removefriend").Count == 1));
		Assert.Equal(S(friends[0], "guid"), Api.Received("removefriend")[0]["friend_guid"]);
		Assert.True(PlayerLoop.RunUntil(() => Row<FreeItemUIForFriends>(list, 0).TNickName.text == Nick(friends[1])));

		Tap(list, 0);
		Assert.True(window.window.activeSelf);
		Assert.Equal(Nick(friends[1]), window.nickname.text);
		Assert.Equal("新手", window.grade.text);
		// The rank text reads "..." until its own answer arrives; it is then compared with the
		// server's rank for the same guid.
		Assert.True(PlayerLoop.RunUntil(() => window.rank.text != "..."));
		Assert.Equal(S(Call("rank", "guid", S(friends[1], "guid")), "rank"), window.rank.text);
	}

	static void Find(AddFriendClick add, string text, string shown) {
		// The text is cleared first, so the wait sees a fresh answer even when the same nickname
		// is expected as in an earlier search.
		add.nickname.text = "";
		add.WriteFriendUsername(text);
		add.BeginFindFriend();
		Assert.True(PlayerLoop.RunUntil(() => add.nickname.text == shown));
	}

	[Fact]
	public void AFriendFoundByMailOrInviteCodeIsRequestedAndApprovedFromTheOthersInbox() {
		AddFriendClick add = null;
		FriendPageAddButton open = null;
		SlidePanelForFreeList inbox = null;
		Launch(() => {
			add = Window<AddFriendClick>("FriendPage");
			open = Window<FriendPageAddButton>("FriendPage");
			inbox = List<FreeItemUIForMessage, MessageInfoController>("MessagePage");
		});
		SignUp("bob@example.com");
		// The first user's guid, nickname and invite code are kept in locals before SwitchTo signs
		// up the second user.
		string bob = lm.user.guid, bobnick = lm.user.nickname, code = lm.user.invitecode;
		SwitchTo("ann@example.com", true);
		string ann = lm.user.guid;
		sm.ToFriendPage();
		open.Click();
		Assert.True(add.window.activeSelf);
		// The search field starts out holding the signed-in user's own invite code.
		Assert.Equal(lm.user.invitecode, add.username.text);
		Find(add, "nobody@example.com", "我没有找到");
		// An unknown mail leaves the add button disabled.
		Assert.False(add.add.interactable);
		Find(add, lm.user.invitecode, lm.user.nickname);
		add.AddClick();
		// A request to oneself is refused, and the button becomes usable again.
		Assert.True(PlayerLoop.RunUntil(() => add.add.interactable));	// refused (oneself): it can be tried again
		Find(add, code, bobnick);
		Assert.Equal(code, Api.Received("searchuserbycode").Last()["code"]);
		add.AddClick();
		// The count is 2 because the refused self-request was also received; the second one goes
		// to the first user, who also gets a push.
		Assert.True(PlayerLoop.RunUntil(() => Api.Received("requestfriend").Count == 2 && Api.Pushes.ContainsKey(bob)));
		Assert.Equal(bob, Api.Received("requestfriend")[1]["friend_guid"]);
		Assert.Single(Api.Pushes[bob]);
		string log = "";
		// Every log line is collected from here on, so any error text written while the popup
		// closes can be checked.
		PlayerLoop.OnLog += line => log += line + "\n";
		PlayerLoop.Run(2.5f);	// the message popup closes, answering under the request's keyword
		// After the successful request the button stays disabled.
		Assert.False(add.add.interactable);
		Assert.DoesNotContain("错误信息", log);

		SwitchTo("bob@example.com", false);
		Settle();
		sm.ToMessagePage();
		// Row 1 has to be shown too, so the inbox holds at least two messages, with the friend
		// request at row 0.
		Assert.True(PlayerLoop.RunUntil(() => Shown(inbox, 1)));
		Tap(inbox, 0);
		PW_Friend request = Popup<PW_Friend>();
		Assert.EndsWith(" 请求添加您为好友", request.messagetext.text);
		// Choice 1 approves: approvefriend carries the requester's guid, and the request message
		// is then updated with status "-1".
		request.Choose(1);
		Assert.True(PlayerLoop.RunUntil(() => Api.Received("approvefriend").Count == 1));
		Assert.Equal(ann, Api.Received("approvefriend")[0]["friend_guid"]);
		Assert.True(PlayerLoop.RunUntil(() => Api.Received("updatemessage").Any(m => m["status"] == "-1")));
		lm.GetFriendData();
		// Friend data is fetched again, and the saved FriendData must now hold the requester's
		// guid.
		Assert.True(PlayerLoop.RunUntil(() => PlayerPrefs.GetString("FriendData").Contains(ann)));
	}

	[Fact]
	public void TheInboxPagesOpensEachKindInItsPopupMarksReadDeletesBySwipeAndCleans() {
		SlidePanelForFreeList inbox = null;
		Launch(() => inbox = List<FreeItemUIForMessage, MessageInfoController>("MessagePage"));
		SignUp("ann@example.com");
		Settle();
		JsonData bob = Other("bob@example.com");
		// Eleven PK requests with tokens t0 to t10 fill more than one page of rows 0 to 9.
		for (int i = 0; i < 11; i++) Call("requestfriendpk", "accesstoken", S(bob, "accesstoken"), "friend_guid", lm.user.guid, "pktoken", "t" + i);
		sm.ToMessagePage();
		Assert.True(PlayerLoop.RunUntil(() => Shown(inbox, 9)));
		Assert.False(Shown(inbox, 10));
		Tap(inbox, 0);
		PW_Friend pk = Popup<PW_Friend>();
		Assert.Equal(Nick(bob) + " 请求与您PK", pk.messagetext.text);
		// Choice 2 on the PK popup sends updatemessage with status "1".
		pk.Choose(2);
		Assert.True(PlayerLoop.RunUntil(() => Api.Received("updatemessage").Count == 1));
		Assert.Equal("1", Api.Received("updatemessage")[0]["status"]);

		Drag(inbox, 0, new Vector2(0, 250));
		Assert.True(PlayerLoop.RunUntil(() => Shown(inbox, 10)));
		// The later messages request carries limit "20".
		Assert.Equal("20", Api.Received("messages").Last()["limit"]);
		SwipeDelete(inbox, 2);
		Assert.True(PlayerLoop.RunUntil(() => Api.Received("updatemessage").Count == 2));
		Assert.Equal("-1", Api.Received("updatemessage")[1]["status"]);
		// After the delete, index 10 still holds a row but index 11 is not shown, so one row fewer
		// is left.
		Assert.False(Shown(inbox, 11));

		FreeItemUIForMessage welcome = Row<FreeItemUIForMessage>(inbox, 10);
		Assert.Equal("系统消息：", welcome.MessageType.text);
		Tap(inbox, 10);
		PW_Single system = Popup<PW_Single>();
		Assert.StartsWith("欢迎加入", system.messagetext.text);
		Assert.Equal("确定", system.positive.text);
		system.Choose();
		Assert.False(system.gameObject.activeSelf);
		// Once read, the row's About text turns grey (154, 154, 154) straight away, before the
		// updatemessage answer is awaited.
		Assert.Equal((Color)new Color32(154, 154, 154, 255), welcome.About.color);
		Assert.True(PlayerLoop.RunUntil(() => Api.Received("updatemessage").Count == 3));

		lm.CleanMessage();
		// Cleaning asks first; choice 1 confirms, and exactly one cleanmessage request follows.
		Popup<PW_Choice>().Choose(1);
		// The controller's BG shows once the list is empty, and row 0 is gone.
		Assert.True(PlayerLoop.RunUntil(() => inbox.GetComponent<MessageInfoController>().BG.activeSelf));
		Assert.False(Shown(inbox, 0));
		Assert.Single(Api.Received("cleanmessage"));
	}

	static string Rank(SlidePanelForFreeList list, int index) { return Row<FreeItemUIForRank>(list, index).TRank.text; }

	[Fact]
	public void TheRankListPagesAroundMeAndFromTheTopAndARowOpensThePlayersWindow() {
		SlidePanelForFreeList list = null;
		RankListClick window = null;
		RankTitleBar tabs = null;
		Launch(() => {
			list = List<FreeItemUIForRank, RankInfoController>("RankPage");
			window = Window<RankListClick>("RankPage");
			tabs = Window<RankTitleBar>("RankPage");
			tabs.statetexts = new[] { Host.UI<Text>("all", tabs.transform), Host.UI<Text>("top", tabs.transform) };
			tabs.stateimages = new[] { Host.UI<Image>("alline", tabs.transform), Host.UI<Image>("topline", tabs.transform) };
		});
		// Five users before the signed-in one and seven after make thirteen, so the signed-in user
		// ranks 6th.
		for (int i = 0; i < 5; i++) Other("a" + i + "@example.com");
		SignUp("ann@example.com");
		for (int i = 0; i < 7; i++) Other("b" + i + "@example.com");
		sm.ToRankPage();
		Assert.True(PlayerLoop.RunUntil(() => Shown(list, 7)));
		// The first list is around the signed-in user: rank 6 sits at index 0 and rank 13 at index
		// 7, the last of the thirteen.
		Assert.Equal("6", Rank(list, 0));
		Assert.Equal("13", Rank(list, 7));
		// Left at once after a pull, its answer coming while the page is hidden: the list comes back on return.
		PullAndLeave(list, new Vector2(0, -250));
		sm.ToRankPage();
		Assert.True(PlayerLoop.RunUntil(() => Shown(list, 7) && Rank(list, 0) == "6"));
		Drag(list, 0, new Vector2(0, -250));
		// A downward pull from the top reloads from rank 1 with sort "1", which puts rank 6 at
		// index 5.
		Assert.True(PlayerLoop.RunUntil(() => Rank(list, 0) == "1"));
		Assert.Equal("1", Api.Received("ranklist").Last()["sort"]);
		Assert.Equal("6", Rank(list, 5));

		tabs.StateClick2();
		// The second tab lists from the top: ten rows, ranks 1 to 10, with index 10 not shown
		// until paging.
		Assert.True(PlayerLoop.RunUntil(() => Shown(list, 9) && Rank(list, 0) == "1"));
		Assert.False(Shown(list, 10));
		Drag(list, 0, new Vector2(0, 250));
		Assert.True(PlayerLoop.RunUntil(() => Shown(list, 10)));
		// Paging on adds rank 11 at index 10, and tapping it opens the window with that rank and
		// nickname.
		Assert.Equal("11", Rank(list, 10));
		Tap(list, 10);
		Assert.True(window.window.activeSelf);
		Assert.Equal("11", window.rank.text);
		Assert.Equal(Row<FreeItemUIForRank>(list, 10).TNickName.text, window.nickname.text);
	}

	static string Upload(string gmid, int score, int avg, int correct) {
		// Builds an uploaddata JSON for mode 0 with ten questions, so 8 correct reads as "80%" and
		// an average of 1534 reads as "1.53s" on the board.
		return "{\"gmid\":\"" + gmid + "\",\"mode\":0,\"result\":{\"score\":" + score + ",\"avgResponseTime\":" + avg + ",\"correctCount\":" + correct + ",\"totalCount\":10}}";
	}

	[Fact]
	public void TheStatisticsPageShowsTheWeeksBestAndRankOfTheGameTheSelecterStopsOn() {
		Selecter selecter = null;
		StatisticBoard board = null;
		StatisticRank rank = null;
		Launch(() => {
			board = Window<StatisticBoard>("StatisticPage");
			rank = Window<StatisticRank>("StatisticPage");
			selecter = Host.UI<Selecter>("Selecter", GameObject.Find("StatisticPage").transform);
			((RectTransform)selecter.transform).sizeDelta = new Vector2(600, 200);
			selecter.itemuis = Enumerable.Range(0, 3).Select(i => {
				ItemForSelecter item = Host.UI<ItemForSelecter>("Item" + i, selecter.transform);
				item.group = selecter;
				return Host.Objects(item);
			}).ToArray();
			selecter.gameObject.AddComponent<GameSelecterControler>();
		});
		JsonData bob = Other("bob@example.com");
		Call("uploaddata", "accesstoken", S(bob, "accesstoken"), "json", Upload("1001", 300, 900, 9));
		SignUp("ann@example.com");
		// Both users play game 1001, the other scoring 300 against 200, so the signed-in user
		// shows rank 2 of two players.
		lm.UploadData(JsonMapper.ToObject(Upload("1001", 200, 1534, 8)));
		Assert.True(PlayerLoop.RunUntil(() => Api.Received("uploaddata").Count == 2));
		sm.ToStatisticPage();
		Assert.True(PlayerLoop.RunUntil(() => board.scoret.text == "200"));
		Assert.Equal("1001", Api.Received("gamerank").Last()["gmid"]);
		Assert.Equal("1.53s", board.actimet.text);
		Assert.Equal("80%", board.accuratet.text);
		Assert.Equal("排名 ：2", rank.rankt.text);
		Assert.Equal("50%", rank.percentaget.text);

		// A click at x 200 in the selecter's local space moves it to game 1002, which has no data:
		// rank "--", score "0" and "0%".
		selecter.ClickSelect(new PointerEventData { position = selecter.transform.TransformPoint(new Vector3(200, 0)) });
		Assert.True(PlayerLoop.RunUntil(() => rank.rankt.text == "排名 ：--"));
		Assert.Equal("1002", Api.Received("gamerank").Last()["gmid"]);
		Assert.Equal("0", board.scoret.text);
		Assert.Equal("0%", rank.percentaget.text);
	}

	[Fact]
	public void AChallengerOfThisWeekIsListedAndChallengedBack() {
		SlidePanelForFreeList list = null;
		ChallengerListClick window = null;
		Launch(() => { list = List<FreeItemUIForChallenger, ChallengerInfoController>("ChallengerPage"); window = Window<ChallengerListClick>("ChallengerPage"); });
		SignUp("ann@example.com");
		JsonData bob = Other("bob@example.com");
		// The other user records selfscore 300 and peerscore 250 from its own side, so the window
		// seen by the signed-in user swaps them: self 250, peer 300.
		Call("sendpklog", "accesstoken", S(bob, "accesstoken"), "peerguid", lm.user.guid, "selfscore", "300", "peerscore", "250", "type", "0");
		sm.ToChallengerPage();
		Assert.True(PlayerLoop.RunUntil(() => Shown(list, 0)));
		Assert.False(Shown(list, 1));
		Assert.Equal(Nick(bob), Row<FreeItemUIForChallenger>(list, 0).TNickName.text);
		Tap(list, 0);
		Assert.True(window.window.activeSelf);
		Assert.Equal(Nick(bob), window.peernickname.text);
		Assert.Equal("250", window.selfscore.text);
		Assert.Equal("300", window.peerscore.text);
		window.PKClick();
		// PKClick saves the other user's guid as PKTarget, and two frames later LoadingScene is
		// loaded.
		Assert.Equal(S(bob, "guid"), PlayerPrefs.GetString("PKTarget"));
		PlayerLoop.RunFrames(2);
		Assert.Equal("LoadingScene", Application.loadedLevelName);
	}

	/// <summary>A chat bubble or time label prefab (an asset) that moves its own transform.</summary>
	static T Bubble<T>() where T : MessagePrefabUI {
		T b = null;
		PlayerLoop.RegisterPrefab("Chat/" + typeof(T).Name, () => {
			b = Host.UI<T>(typeof(T).Name, null);
			// tran holds the bubble's own RectTransform, which the y helper later reads for
			// positions.
			b.tran = (RectTransform)b.transform;
			return Host.Objects(b).gameObject;
		});
		return b;
	}

	/// <summary>A drag on the chat by dy: down past the top loads older messages, up past the bottom newer.</summary>
	static void Pull(ChatMessageList view, float dy) {
		EventTrigger ev = view.GetComponent<EventTrigger>();
		PointerEventData e = new PointerEventData { delta = new Vector2(0, dy) };
		ev.OnPointerDown(e);
		ev.OnDrag(e);
		// The second drag sends the same delta again, so the chat gets two drag steps before the
		// drag ends.
		ev.OnDrag(e);
		ev.OnEndDrag(e);
		// Fifty frames run, giving the chat time to request and lay out after the pull.
		PlayerLoop.RunFrames(50);
	}

	[Fact]
	public void AChatShowsTheConversationSendsAndLoadsOlderAndNewerMessages() {
		ChatMessageList view = null;
		ChatTitle title = null;
		Launch(() => {
			title = Window<ChatTitle>("MessagePage");
			view = Host.UI<ChatMessageList>("Chat", GameObject.Find("MessagePage").transform);
			((RectTransform)view.transform).sizeDelta = new Vector2(600, 1000);
			view.gameObject.AddComponent<EventTrigger>();
			view.sendmsgprefab = Bubble<SendMsgPrefab>();
			view.receivemsgprefab = Bubble<ReceiveMsgPrefab>();
			view.msgtimeprefab = Bubble<MsgTimePrefab>();
			view.refreshObj = Host.UI("Refresh", view.transform);
			view.gameObject.AddComponent<ChatMessageController>();
		});
		System.Func<string[]> received = () => view.GetComponentsInChildren<ReceiveMsgPrefab>().Select(b => b.msg.text).ToArray();
		SignUp("ann@example.com");
		JsonData bob = Other("bob@example.com");
		// Twelve messages m0 to m11 are sent to the signed-in user.
		for (int i = 0; i < 12; i++) Call("senduserinboxmsg", "accesstoken", S(bob, "accesstoken"), "guid", lm.user.guid, "message", "m" + i);
		sm.ToMessagePage();
		PlayerPrefs.SetString("Chatguid", S(bob, "guid"));
		PlayerPrefs.SetString("Chatnickname", Nick(bob));
		// Chatguid and Chatnickname are set before the broadcast that opens the chat.
		BroadcastManager.GetInstance().BroadCast("ChatPage", new JsonData()); // as SceneManager.RefreshChatPage opens it
		Assert.Equal(Nick(bob), title.mytext.text);
		Assert.True(PlayerLoop.RunUntil(() => received().Length == 10));
		Assert.Contains("m11", received());
		// Of the twelve, only the newest ten show at first, m2 to m11, so m1 is absent.
		Assert.DoesNotContain("m1", received());

		ChatMessageController.GetInstance().SendMessage("hello");
		Assert.True(PlayerLoop.RunUntil(() => view.GetComponentsInChildren<SendMsgPrefab>().Any(b => b.msg.text == "hello")));
		Assert.Equal(S(bob, "guid"), Api.Received("senduserinboxmsg").Last()["guid"]);
		Pull(view, -100000);
		// A large downward pull loads the older messages, which brings in m0 and m1 for twelve in
		// all.
		Assert.True(PlayerLoop.RunUntil(() => received().Length == 12));
		Assert.Contains("m0", received());
		foreach (string news in new[] { "news1", "news2" }) Call("senduserinboxmsg", "accesstoken", S(bob, "accesstoken"), "guid", lm.user.guid, "message", news);
		Pull(view, 100000);
		Assert.True(PlayerLoop.RunUntil(() => received().Contains("news2")));
		// Two newer messages arrive on an upward pull, making 14 received bubbles.
		Assert.Equal(14, received().Length);
		// Single throws if no bubble or more than one bubble has that exact text; the ?. covers
		// bubbles with no Text child.
		System.Func<string, float> y = text => view.GetComponentsInChildren<MessagePrefabUI>().Single(b => b.GetComponentInChildren<Text>()?.text == text).tran.anchoredPosition.y;
		// A greater y sits higher, so hello is above news1, which is above news2.
		Assert.True(y("hello") > y("news1") && y("news1") > y("news2"));	// at the bottom, oldest first
		// A pull to the top while newer messages are under way leaves their answer as newer messages.
		Call("senduserinboxmsg", "accesstoken", S(bob, "accesstoken"), "guid", lm.user.guid, "message", "news3");
		// Every answer now waits three seconds, so the upward pull's request for newer messages is
		// still pending when the downward pull starts.
		Api.Delay = System.TimeSpan.FromSeconds(3);
		Pull(view, 10000000);
		Pull(view, -10000000);
		Api.Delay = System.TimeSpan.Zero;
		Assert.True(PlayerLoop.RunUntil(() => received().Contains("news3")));
		Settle();
		// Only news3 is added, which makes 15, and it lands under news2 as a newer message.
		Assert.Equal(15, received().Length);
		Assert.True(y("news2") > y("news3"));

		BroadcastManager.GetInstance().BroadCast("CleanChatUI", new JsonData());
		PlayerLoop.RunFrames(1);
		// One frame after CleanChatUI no chat bubbles are left.
		Assert.Empty(view.GetComponentsInChildren<MessagePrefabUI>());
	}
}
