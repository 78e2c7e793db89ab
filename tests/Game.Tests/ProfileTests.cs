// Profile jobs: third-party login, editing and saving the profile, the personal widgets (ability spider,
// 7-day chart), the grade ladder and stamina, each on the objects its page holds.
using System;
using System.Linq;
using cn.sharesdk.unity3d;
using GameServer;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Widgets are built onto named pages before the scene manager navigates to them, and Restart
/// checks what carries over into the next start.
/// </summary>
public class ProfileTests : SceneTest {

	/// <summary>
	/// A fresh signed-up account for tests that need one.
	/// </summary>
	static void NewAccount() {
		Launch();
		SignUp("bob@example.com");
	}

	/// <summary>
	/// The result is captured through the closure, and one frame runs before it is returned so the
	/// new objects can finish setting up.
	/// </summary>
	static T Built<T>(Func<T> build) {
		T made = default(T);
		PlayerLoop.Build(() => made = build());
		PlayerLoop.RunFrames(1);
		return made;
	}

	static GameObject Prefab(string path, params Type[] components) {
		// The prefab is a UI object named by its path that carries the given components.
		return PlayerLoop.RegisterPrefab(path, () => UI(path, null, components));
	}

	// A tap on the screen point at x and y percent of the component's rect.
	static PointerEventData On(Component c, float x, float y) {
		Rect r = ((RectTransform)c.transform).rect;
		// r.x and r.y are the rect's lower-left corner in local space. For example, a 200 × 100
		// rect centred on its pivot with x 95 and y 50 gives local (90, 0), which is then moved to
		// world space.
		return new PointerEventData { position = c.transform.TransformPoint(new Vector3(r.x + r.width * x / 100, r.y + r.height * y / 100)) };
	}

	// How many times the keyword has been broadcast since this call.
	static Func<int> Heard(string keyword) {
		int n = 0;
		// The closure's counter is registered under the listener id "test" and goes up by one for
		// each broadcast.
		BroadcastManager.GetInstance().register("test", keyword, d => n++);
		return () => n;
	}

	/// <summary>
	/// The texts of all child Text components, in hierarchy order.
	/// </summary>
	static string[] Texts(Component root) { return root.GetComponentsInChildren<Text>().Select(t => t.text).ToArray(); }

	// ---- login page: the other-login list ----

	static OtherLoginList OtherLogins(Transform page) {
		OtherLoginList list = Host.UI<OtherLoginList>("OtherLoginPrefab", page);
		list.holders = new RectTransform[3];
		list.icons = new Image[3];
		list.labels = new Text[3];
		list.goicons = new Image[3];
		list.lines = new RectTransform[2];
		for (int i = 0; i < 3; i++) {
			list.holders[i] = (RectTransform)UI("holder" + i, list.transform).transform;
			list.icons[i] = Host.UI<Image>("icon", list.holders[i]);
			list.labels[i] = Host.UI<Text>("label", list.holders[i]);
			list.goicons[i] = Host.UI<Image>("go", list.holders[i]);
			// Line i is made before holder i for i equal to 1 and 2, so lines[0] sits between the
			// first two holders and lines[1] between the last two.
			if (i > 0) list.lines[i - 1] = (RectTransform)UI("line" + i, list.transform).transform;
		}
		return list;
	}

	[Fact]
	public void ThirdPartyLoginSignsInWithThePlatformsAccount() {
		Launch();
		OtherLoginList list = Built(() => OtherLogins(Page("LoginPage").transform));
		RefreshPersonalInfo info = Built(() => Info(Page("HomePage").transform));
		// The list order is the order the later loop's first item indexes into: index 1 is the
		// second entry, 0 the first and 2 the third.
		Assert.Equal(new[] { "新浪微博", "微信", "QQ" }, list.labels.Select(l => l.text));
		// The next platform request reports a cancel, so the first click must not sign in.
		ShareSDK.NextState = ResponseState.Cancel;
		list.Click(1);
		Assert.Equal("正在登录…", Popup<PW_Hodeon>().messagetext.text);
		Assert.True(PlayerLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<PW_Hodeon>() == null));
		// After a cancel, the loading popup closes, the user stays logged out and no oauthwechat
		// request is sent.
		Assert.False(lm.LoginState);
		Assert.Empty(Api.Received("oauthwechat"));
		string log = "";
		// Collects the log so the loop can check that no error text was written.
		PlayerLoop.OnLog += line => log += line + "\n";
		// Each tuple gives the list index, the expected request name, the platform name and the
		// prefix of the credential sent; the WeChat row expects a refresh value where the others
		// expect a token.
		foreach (var (at, api, platform, token) in new[] { (1, "oauthwechat", "WeChatTimeline", "refresh-"), (0, "oauthweibo", "SinaWeibo", "token-"), (2, "oauthqq", "QZone", "token-") }) {
			if (lm.LoginState) {
				// Logs out before the next platform so that each round starts from the login page.
				lm.Logout();
				Assert.True(PlayerLoop.RunUntil(() => !lm.LoginState && sm.curscenename == "LoginPage"));
			}
			list.Click(at);
			Assert.True(PlayerLoop.RunUntil(() => lm.LoginState && sm.curscenename == "HomePage"));
			// The platform's fake account answers with "openid-" or the token prefix followed by
			// the platform name.
			Assert.Equal("openid-" + platform, Api.Received(api).Last()["openid"]);
			Assert.Equal(token + platform, Api.Received(api).Last()["token"]);
			// The new account takes the platform's nickname and avatar, on the server and then on the home card.
			Assert.True(PlayerLoop.RunUntil(() => Api.Received("updateuserinfo").Any(f => f["headimguri"] == PlayerPrefs.GetString("PortraitUrl") && f["nickname"] == "nick-" + platform)));
			Assert.EndsWith("/" + platform + ".png", PlayerPrefs.GetString("PortraitUrl"));
			sm.ToHomePage();
			Assert.True(PlayerLoop.RunUntil(() => info.nickname.text == "nick-" + platform));
			Assert.Empty(PlayerLoop.Exceptions);
			Assert.DoesNotContain("错误信息", log);
		}
		// The next start signs in by itself with the platform's saved credential.
		string guid = lm.user.guid;
		Restart();
		Assert.True(PlayerLoop.RunUntil(() => sm.curscenename == "HomePage", 30));
		Assert.Equal(guid, lm.user.guid);
	}

	// ---- personal page: avatar carousel, wheel picker, profile fields ----

	class Profile { public PortraitSelecter portrait; public RollingUIManager wheel; public ItemLabelTextButton gender, age; public ItemLabelInputField nickname; }

	static T Field<T>(string element, Transform page) where T : Component {
		// The element name is also the object's name on the page.
		CustomerDefinedStyle style = Host.UI<CustomerDefinedStyle>(element, page);
		style.propertyNames.AddRange(new[] { "keyword", "element" });
		// propertyNames and propertyValues pair by index: keyword maps to UserData and element to
		// the field's name.
		style.propertyValues.AddRange(new[] { "UserData", element });
		return Host.Objects(style.gameObject.AddComponent<T>());
	}

	static RollingUIGroup Wheel(string name, Transform parent) {
		RollingUIGroup g = Host.UI<RollingUIGroup>(name, parent);
		// Nine entries per wheel, each with a Text and a RollingUI.
		g.rolluis = Enumerable.Range(0, 9).Select(i => UI("item" + i, g.transform, typeof(Text), typeof(RollingUI)).GetComponent<RollingUI>()).ToArray();
		return g;
	}

	/// <summary>
	/// T is the selecter kind added next to the PortraitSelecter: HeadImgSelecter for the personal
	/// page, HeadImgSelecterR for the register page.
	/// </summary>
	static PortraitSelecter Portraits<T>(string name, Transform page) where T : Component {
		PortraitSelecter ps = Host.UI<PortraitSelecter>(name, page);
		ps.gameObject.AddComponent<T>();
		ps.slideuis = Enumerable.Range(0, 4).Select(i => {
			SlidingUI s = UI("slide" + i, ps.transform, typeof(Image), typeof(SlidingUI)).GetComponent<SlidingUI>();
			s.tran = (RectTransform)s.transform;
			s.myimage = s.GetComponent<Image>();
			// Each slide points back at its group, which is how the selecter's slides reach it.
			s.group = ps;
			return Host.Objects(s);
		}).ToArray();
		return ps;
	}

	static Profile BuildProfile(Transform page) {
		Profile p = new Profile();
		p.portrait = Portraits<HeadImgSelecter>("Portraits", page);
		p.wheel = Host.UI<RollingUIManager>("Selector", page);
		p.wheel.group1 = Wheel("wheel1", p.wheel.transform);
		p.wheel.group2 = Wheel("wheel2", p.wheel.transform);
		Host.Objects(p.wheel);
		p.gender = Field<ItemLabelTextButton>("gender", page);
		p.age = Field<ItemLabelTextButton>("age", page);
		p.nickname = Field<ItemLabelInputField>("nickname", page);
		return p;
	}

	[Fact]
	public void TheEditedProfileIsSavedAndComesBackOnTheNextStart() {
		Launch();
		Profile p = Built(() => BuildProfile(Page("PersonalPage").transform));
		// Signing up with the avatar the register page's carousel shows.
		PortraitSelecter shown = Built(() => Portraits<HeadImgSelecterR>("SignUpPortraits", Page("RegisterPage").transform));
		sm.ToRegisterPage();
		// Waits until the carousel has an avatar and has stopped, so the avatar sent at sign-up is
		// the one shown.
		Assert.True(PlayerLoop.RunUntil(() => shown.Text != null && shown.Stop));
		SignUp("bob@example.com");
		Assert.Equal(shown.Text, Api.Received("signup").Single()["headimguri"]);
		// The personal page asks for the user data: the carousel settles on its answer.
		Func<int> answers = Heard("UserData");
		sm.ToPersonalPage();
		Assert.True(PlayerLoop.RunUntil(() => answers() == 1 && p.portrait.Text == lm.user.headimguri && p.portrait.Stop));
		Assert.Equal("保密", p.gender.mytext.text);
		Assert.Equal(lm.user.nickname, p.nickname.inputfield.text);
		// A tap on the right-hand portrait brings it to the middle; a tap above the middle of the wheel picks the entry before.
		string avatar = lm.headimglist[(lm.headimglist.IndexOf(lm.user.headimguri) + 1) % lm.headimglist.Count];
		// 95% of the width and 50% of the height is the right-hand edge at mid height.
		p.portrait.ClickSelect(On(p.portrait, 95, 50));
		Assert.True(PlayerLoop.RunUntil(() => lm.user.headimguri == avatar));
		// The same wheel serves gender and age; the field clicked decides what the wheel lists.
		foreach (var (field, choice) in new[] { (p.gender, "女"), (p.age, "100") }) {
			field.Click();
			PlayerLoop.RunFrames(1);
			// Local y grows upwards, so 70% of the height is above the wheel's middle.
			p.wheel.group2.ClickSelect(On(p.wheel.group2, 50, 70));
			Assert.True(PlayerLoop.RunUntil(() => field.mytext.text == choice));
		}
		lm.WriteNickname("思考者");
		lm.Updateuserinfo();
		// The save shows its confirmation in a no-reply popup.
		Assert.True(PlayerLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<PW_NoReply>()?.messagetext.text == "保存成功"));

		Restart();
		p = Built(() => BuildProfile(Page("PersonalPage").transform));
		Assert.True(PlayerLoop.RunUntil(() => sm.curscenename == "HomePage", 30));
		answers = Heard("UserData");
		sm.ToPersonalPage();
		Assert.True(PlayerLoop.RunUntil(() => answers() == 2 && p.portrait.Text == avatar && p.portrait.Stop));
		Assert.Equal("女", p.gender.mytext.text);
		Assert.Equal("100", p.age.mytext.text);
		Assert.Equal("思考者", p.nickname.inputfield.text);
	}

	// ---- home page: personal info card (hearts, countdown, grade, rank) and the ability charts ----

	static RefreshPersonalInfo Info(Transform page) {
		RefreshPersonalInfo info = Host.UI<RefreshPersonalInfo>("PersonalInfo", page);
		info.container = Host.UI<HeartContainer>("Hearts", info.transform);
		info.container.heartprefab = Prefab("Heart", typeof(Image));
		return Host.Objects(info);
	}

	static string Hearts(RefreshPersonalInfo info) {
		// Filled hearts give '+' and any other sprite gives '-', in child order; "++++++" means
		// six full.
		return string.Concat(info.container.GetComponentsInChildren<Image>().Select(i => i.sprite.name == "iconfillheart" ? '+' : '-'));
	}

	static T Parts<T>(string name, Transform parent) where T : Component {
		T t = Host.UI<T>(name, parent);
		// ImageA and ImageB are set by name through Host.Set, each to its own registered prefab.
		Host.Set(t, "ImageA", Prefab("PartA", typeof(Image)));
		Host.Set(t, "ImageB", Prefab("PartB", typeof(Image)));
		return Host.Objects(t);
	}

	static RefreshPersonalProperty Charts(Transform page) {
		GameObject go = UI("PersonalProperty", page, typeof(RefreshPersonalProperty));
		DrawSpiderAndTextNew spider = go.AddComponent<DrawSpiderAndTextNew>();
		spider.polygon = Parts<DrawSpiderPolygonNew>("spider", go.transform);
		spider.polygon2 = Parts<DrawSpiderPolygonNew>("spider2", go.transform);
		Host.Objects(spider);
		DrawLineAreaAndTextNew area = go.AddComponent<DrawLineAreaAndTextNew>();
		area.polygon = Parts<DrawLinePolygonNew>("area", go.transform);
		area.line = Host.UI<LineUIForLine>("line", go.transform);
		area.line.LinePrefab = Prefab("Line", typeof(Image));
		area.line.PointPrefab = PlayerLoop.RegisterPrefab("Point", () => {
			// Host.Script builds the point's own children, such as label, which then gets an
			// Image.
			PointButton b = Host.Script<PointButton>("Point", null);
			b.label.AddComponent<Image>();
			return b.gameObject;
		});
		Host.Objects(area);
		return go.GetComponent<RefreshPersonalProperty>();
	}

	[Fact]
	public void TheHomeCardShowsTheAbilitiesAndTheWeeksExperience() {
		NewAccount();
		RefreshPersonalInfo info = Built(() => Info(Page("HomePage").transform));
		RefreshPersonalProperty charts = Built(() => Charts(Page("HomePage").transform));
		// Uploads a score of 200 for game 1021 in mode 0.
		lm.UploadData(JsonMapper.ToObject("{\"gmid\":\"1021\",\"mode\":0,\"result\":{\"score\":200}}"));
		Assert.True(PlayerLoop.RunUntil(() => Api.Received("uploaddata").Count == 1));
		sm.ToHomePage();
		LineUIForLine line = charts.GetComponent<DrawLineAreaAndTextNew>().line;
		// The card and the chart fill asynchronously, so the test waits for both, including a last
		// point labelled 20.
		Assert.True(PlayerLoop.RunUntil(() => info.rank.text == "1" && info.nickname.text == lm.user.nickname && info.grade.text == "新手"
			&& line.GetComponentsInChildren<PointButton>().Select(b => b.labletext.text).LastOrDefault() == "20"));
		// Speed 210 of the next-but-one level's 320, the other abilities 200: the spider's six parts.
		DrawSpiderPolygonNew spider = charts.GetComponent<DrawSpiderAndTextNew>().polygon;
		// 210 / 320 = .65625 and 200 / 320 = .625; only enabled parts are counted.
		Assert.Equal(new[] { .65625f, .625f, .625f, .625f, .625f, .65625f },
			spider.GetComponentsInChildren<Image>().Where(i => i.enabled).Select(i => i.transform.localScale.x));
		PointButton[] points = line.GetComponentsInChildren<PointButton>();
		// Seven daily points, oldest first; only today's holds the upload.
		Assert.Equal(new[] { "0", "0", "0", "0", "0", "0", "20" }, points.Select(b => b.labletext.text));
		// Date labels run from six days back to today, in MM.dd format.
		Assert.Equal(Enumerable.Range(-6, 7).Select(d => DateTime.Now.Date.AddDays(d).ToString("MM.dd")),
			Texts(charts.GetComponent<DrawLineAreaAndTextNew>().targettran));
		PlayerLoop.RunFrames(1);
		// Today's label is shown at the start; clicking another point shows only that point's
		// label.
		Assert.True(points[6].label.activeSelf);
		points[2].OnClick();
		Assert.Equal(new[] { false, false, true, false, false, false, false }, points.Select(b => b.label.activeSelf));
	}

	// ---- grade page ----

	[Fact]
	public void TheGradeLadderShowsTheNextGradeAndTheOneSlidTo() {
		NewAccount();
		GradeSelecter ladder = null;
		GradeTable table = null;
		GradeMark mark = null;
		GradeMarkForUser mine = null;
		PlayerLoop.Build(() => {
			Transform page = Page("GradePage").transform;
			ladder = Host.UI<GradeSelecter>("GradeSelecter", page);
			ladder.gradeuiprefab = Prefab("GradeUI", typeof(Image), typeof(GradeUI)).GetComponent<GradeUI>();
			table = Host.UI<GradeTable>("GradeTable", page);
			table.itemprefab = Prefab("GradeItem", typeof(Image));
			table.textprefab = Prefab("GradeText", typeof(Text)).GetComponent<Text>();
			mark = Host.Script<GradeMark>("GradeMark", page);
			mine = Host.Script<GradeMarkForUser>("GradeMarkForUser", page);
		});
		sm.ToGradePage();
		// The ladder fills asynchronously; a name on the mark means it is ready.
		Assert.True(PlayerLoop.RunUntil(() => mark.myname.text != ""));
		// The user's own grade stays separate from the grade the mark shows.
		Assert.Equal("新手", mine.myname.text);
		Assert.Equal("学徒", mark.myname.text);
		Assert.Equal("g01", mark.myicon.sprite.name);
		// The ladder item at index 3 shows the same icon as the mark.
		Assert.Equal("g01", ladder.GetComponentsInChildren<GradeUI>()[3].GetComponent<Image>().sprite.name);
		Assert.Equal("100 经验值 0 260 速度 200 260 注意力 200 260 精准度 200 260 解决问题 200 260 计算 200 260 记忆力 200", string.Join(" ", Texts(table)));
		// One gap to the left and let go: the next grade stops in the middle.
		float gap = ladder.GetComponentsInChildren<GradeUI>()[4].GetComponent<RectTransform>().anchoredPosition.x;
		ladder.Sliding(new PointerEventData { delta = new Vector2(-gap, 0) });
		ladder.EndSlide(new PointerEventData());
		Assert.True(PlayerLoop.RunUntil(() => mark.myname.text == "见习"));
		Assert.Equal("g02", mark.myicon.sprite.name);
		Assert.StartsWith("300 经验值 0 320 速度 200", string.Join(" ", Texts(table)));
		// Sliding the ladder changes only the mark, never the user's own grade.
		Assert.Equal("新手", mine.myname.text);
	}

	// ---- stamina ----

	// The saved stamina clock set back, as if the program had been closed that long.
	static void Age(int seconds) {
		Assert.True(PlayerLoop.RunUntil(() => PlayerLoop.PendingRequests == 0));	// no earlier upload lands after this one
		JsonData s = JsonMapper.ToObject(PlayerPrefs.GetString("SettingData"));
		// Parses the saved recover time in this format, moves it back by the given seconds and
		// writes it in the same format.
		s["recovertime"] = DateTime.ParseExact((string)s["recovertime"], "yyyy-MM-dd HH:mm:ss", null).AddSeconds(-seconds).ToString("yyyy-MM-dd HH:mm:ss");
		PlayerPrefs.SetString("SettingData", s.ToJson());
		lm.SetSettingData("settings", s);
		// Waits until the server has received exactly this JSON, so a restart loads the aged
		// clock.
		Assert.True(PlayerLoop.RunUntil(() => Api.Received("setusersettings").Any(f => f["data"] == s.ToJson())));
	}

	static DateTime SavedClock() {
		return DateTime.ParseExact((string)JsonMapper.ToObject(PlayerPrefs.GetString("SettingData"))["recovertime"], "yyyy-MM-dd HH:mm:ss", null);
	}

	[Fact]
	public void StaminaIsSpentOnMatchesAndComesBackWithTimeUpToTheCap() {
		NewAccount();
		RefreshPersonalInfo info = Built(() => Info(Page("HomePage").transform));
		Assert.Equal("++++++", Hearts(info));
		// Each PK start spends one heart, so six starts empty all six.
		for (int i = 0; i < 6; i++) sm.ToBeginPKPage();
		Assert.Equal("------", Hearts(info));
		sm.ToBeginPKPage();
		// A seventh start with no hearts left is refused with a popup.
		Assert.Equal("对不起，您体力值不够啦~", Popup<PW_NoReply>().messagetext.text);
		PhysicalManager.GetInstance().AddPhysical(1);
		sm.ToHomePage();
		Assert.Equal("+-----", Hearts(info));
		// 31 minutes closed: two more points, and the countdown goes on from the 100 s left over.
		Age(2 * 900 + 100);
		Restart();
		info = Built(() => Info(Page("HomePage").transform));
		Assert.True(PlayerLoop.RunUntil(() => sm.curscenename == "HomePage", 30));
		Assert.True(PlayerLoop.RunUntil(() => Hearts(info) == "+++---" && info.timer.text.StartsWith("13:")));
		// Three plus five is more than six, so the hearts stop at the cap and the timer shows a
		// full 15:00.
		PhysicalManager.GetInstance().AddPhysical(5);
		sm.ToHomePage();
		Assert.Equal("++++++", Hearts(info));
		Assert.Equal("15:00", info.timer.text);
		// Spent again after a refund filled it: the clock starts from now.
		sm.ToBeginPKPage();
		Assert.Equal("+++++-", Hearts(info));
		// Spending from full restarts the saved clock at the current time.
		Assert.True((DateTime.Now - SavedClock()).TotalSeconds < 30);
	}
}
