/*
 * Drives the client's account flows end to end: registration, login by mail or automatically on a
 * later start, the form checks, password reset and change, logout, the upgrade offer and the
 * profile sent after login. Each test starts the client with Launch or NewAccount, acts through
 * the login manager lm and the scene manager sm as the pages would, and runs the player loop until
 * a condition holds. It then checks the popups shown, the current scene, the JSON saved in
 * PlayerPrefs and the requests that Api recorded.
 */
using System;
using System.Linq;
using GameServer;
using LitJson;
using UnityEngine;
using Xunit;

public class AccountTests : SceneTest {
	const string Mail = "ann@example.com", Pwd = "secret1";

	/// <summary>
	/// Always sets accept to true, so each call tests only the three fields; the refusal test
	/// clears it by hand to check the unticked agreement on its own.
	/// </summary>
	static void Register(string mail, string pwd, string ensure) {
		sm.ToRegisterPage();
		lm.WriteUsername(mail);
		lm.WritePassword(pwd);
		lm.WriteEnsureword(ensure);
		lm.accept = true;
		lm.Register();
	}

	/// <summary>
	/// Does not change page, so it relies on the login form already being current, as it is after
	/// Launch or after Logout.
	/// </summary>
	static void LogIn(string mail, string pwd) {
		lm.WriteUsername(mail);
		lm.WritePassword(pwd);
		lm.Login();
	}

	/// <summary>An account registered and logged in through the client, as a first start would leave it.</summary>
	static void NewAccount() {
		Launch();
		SignUp(Mail, Pwd);
	}

	static string NoReplyText() { return Popup<PW_NoReply>().messagetext.text; }
	/// <summary>
	/// Unlike NoReplyText, this gives false while no popup is shown yet, so it can be polled inside
	/// RunUntil while a server answer is pending.
	/// </summary>
	static bool NoReplyShows(string text) {
		PW_NoReply shown = UnityEngine.Object.FindObjectOfType<PW_NoReply>();
		return shown != null && shown.messagetext.text == text;
	}

	[Fact]
	public void RegisterCreatesTheAccountAndLogsItIn() {
		NewAccount();
		Assert.Equal(Mail, Api.Received("signup").Single()["username"]);
		// A mail-and-password login saves loginstate 0; the timeout test rewrites the same record
		// to 2 together with QQ fields.
		Assert.Equal(0, (int)JsonMapper.ToObject(PlayerPrefs.GetString("AutoSavedData"))["loginstate"]);
		Assert.Equal(lm.user.guid, (string)JsonMapper.ToObject(PlayerPrefs.GetString("UserData"))["guid"]);
	}

	[Fact]
	public void RegisterRefusesAFormThatIsWrong() {
		Launch();
		Register(Mail, Pwd, "other");
		Assert.Equal("两次密码不一致", NoReplyText());
		Register("not-an-address", Pwd, Pwd);
		Assert.Equal("邮箱格式不正确", NoReplyText());
		Register("", Pwd, Pwd);
		Assert.Equal("邮箱不能为空", NoReplyText());
		// With the agreement unticked, no popup text is checked; RunFrames(5) gives any request
		// time to go out, and the empty record then proves that none of the four attempts sent a
		// signup.
		lm.accept = false;
		lm.Register();
		PlayerLoop.RunFrames(5);
		Assert.Empty(Api.Received("signup"));
	}

	[Fact]
	public void LoginWithEmailAndPasswordShowsTheHomePage() {
		NewAccount();
		Restart();
		// Restart sets off the automatic login; waiting for it means the Logout below acts on a
		// finished login and not on one still in flight.
		PlayerLoop.RunUntil(() => lm.LoginState);
		lm.Logout();
		Assert.True(PlayerLoop.RunUntil(() => !lm.LoginState && sm.curscenename == "LoginPage"));
		LogIn(Mail, Pwd);
		Assert.Equal("正在登录…", Popup<PW_Hodeon>().messagetext.text);
		Assert.True(PlayerLoop.RunUntil(() => lm.LoginState && sm.curscenename == "HomePage"));
		Assert.Equal(Mail, lm.user.username);
	}

	[Fact]
	public void LoginChecksTheFieldsAndTheServersAnswer() {
		Launch();
		LogIn("", Pwd);
		Assert.Equal("邮箱不能为空", NoReplyText());
		LogIn(Mail, "");
		Assert.Equal("密码不能为空", NoReplyText());
		LogIn("ann.example.com", Pwd);
		Assert.Equal("邮箱格式不正确", NoReplyText());
		Assert.Empty(Api.Received("signin"));
		LogIn(Mail, Pwd);
		Assert.True(PlayerLoop.RunUntil(() => NoReplyShows("用户不存在")));
		Assert.False(lm.LoginState);
	}

	[Fact]
	public void TheSecondStartLogsInByItselfAndLandsOnTheHomePage() {
		NewAccount();
		Restart();
		Assert.True(PlayerLoop.RunUntil(() => sm.curscenename == "HomePage", 30));
		Assert.True(lm.LoginState);
		Assert.Equal("MainPage", Application.loadedLevelName);
		Assert.Equal(2, Api.Received("signin").Count);
	}

	[Fact]
	public void AnAutoLoginWithNoAnswerTimesOutToTheLoginPanel() {
		NewAccount();
		JsonData saved = JsonMapper.ToObject(PlayerPrefs.GetString("AutoSavedData"));
		// Makes the saved login loginstate 2 with made-up QQ credentials, and the 30-second
		// Api.Delay keeps the answer from arriving before the client gives up.
		saved["loginstate"] = 2;
		saved["qqopenid"] = "openid-QQ";
		saved["qqtoken"] = "token-QQ";
		PlayerPrefs.SetString("AutoSavedData", saved.ToJson());
		Api.Delay = TimeSpan.FromSeconds(30);
		Restart();
		RectTransform panel = (RectTransform)GameObject.Find("LoginPanel").transform;
		// Moved far off screen, so the check below can show that the timeout brought the login
		// panel back to the zero position.
		panel.anchoredPosition = new Vector2(0, -2000);
		VersionAndTips tips = UnityEngine.Object.FindObjectOfType<VersionAndTips>();
		Assert.True(PlayerLoop.RunUntil(() => tips.tipstext.text != ""));
		Assert.StartsWith("V ", tips.versiontext.text);
		Assert.True(PlayerLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<PW_NoReply>() != null, 20));
		Assert.Equal("自动登录超时", NoReplyText());
		Assert.Equal(Vector2.zero, panel.anchoredPosition);
		Assert.False(tips.tipstext.gameObject.activeSelf);	// the login panel hides the version and tip
		Assert.False(lm.LoginState);
	}

	[Fact]
	public void ForgotPasswordAsksAndSendsTheResetMail() {
		NewAccount();
		sm.ToForgetPasswordPage();
		lm.WriteUsername(Mail);
		lm.Resetuserpwd();
		PW_Choice ask = Popup<PW_Choice>();
		Assert.Equal("请在注册\n邮箱内确认密码更新", ask.messagetext.text);
		// Option 1 is the one that goes ahead, here sending the reset mail; the logout and upgrade
		// tests use it the same way.
		ask.Choose(1);
		Assert.True(PlayerLoop.RunUntil(() => NoReplyShows("邮件已发送")));
		Assert.Equal(Mail, Api.Received("resetuserpwd")[0]["username"]);
	}

	[Fact]
	public void ChangePasswordMakesTheNewOneTheLogin() {
		NewAccount();
		sm.ToUpdatePasswordPage();
		lm.WriteNewpassword("fresh22");
		lm.WriteEnsureword("other");
		lm.Updateuserpwd();
		Assert.Equal("两次密码不相同", NoReplyText());
		lm.WriteEnsureword("fresh22");
		lm.Updateuserpwd();
		Assert.True(PlayerLoop.RunUntil(() => Api.Received("updateuserpwd").Count == 1));
		lm.Logout();
		PlayerLoop.RunUntil(() => !lm.LoginState);
		LogIn(Mail, "fresh22");
		Assert.True(PlayerLoop.RunUntil(() => lm.LoginState));
	}

	[Fact]
	public void LogOutAfterConfirmingShowsTheLoginPage() {
		NewAccount();
		LoginAndOutBtn button = null;
		PlayerLoop.Build(() => button = Host.Script<LoginAndOutBtn>("LoginAndOut", Page("HomePage").transform));
		// One frame lets the new button set its label before the label is read.
		PlayerLoop.RunFrames(1);
		Assert.Equal("退出", button.mytext.text);
		button.pointerclick();
		PW_Choice ask = Popup<PW_Choice>();
		Assert.Equal("确定要退出账号？", ask.messagetext.text);
		ask.Choose(1);
		Assert.True(PlayerLoop.RunUntil(() => sm.curscenename == "LoginPage"));
		Assert.False(lm.LoginState);
		Assert.Equal("登录", button.mytext.text);
		Assert.Single(Api.Received("signout"));
	}

	[Fact]
	public void AnUpgradeOfferedByTheServerOpensTheDownloadPage() {
		// Set before the first start, so the version check made during that start already sees a
		// newer version on offer.
		Api.LatestVersion = "9.0.0";
		NewAccount();
		Assert.True(PlayerLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<PW_Choice>() != null));
		PW_Choice ask = Popup<PW_Choice>();
		Assert.Equal("小伙伴们快来更新吧", ask.messagetext.text);
		ask.Choose(1);
		Assert.EndsWith("/promo/wechat", Application.lastOpenedURL);
	}

	[Fact]
	public void TheClientsAddressAndPlaceGoWithTheProfile() {
		NewAccount();
		Assert.True(PlayerLoop.RunUntil(() => Api.Received("updateuserinfo").Count > 0));
		var sent = Api.Received("updateuserinfo")[0];
		Assert.Equal("上海", sent["city"]);
		Assert.Equal("电信", sent["isp"]);
		Assert.Equal("127.0.0.1", lm.user.IP);
	}

	[Fact]
	public void OnlyTheDebugBuildLabelsItself() {
		Launch();
		Assert.EndsWith(".Dev", GameObject.Find("DevLabel").GetComponent<BrainpkDev>().brainpk.text);
		Global.Target = Global.BuildTarget.Release;
		// Global.Target is static and shared by every test, so the finally puts Debug back even
		// when an assertion in between fails.
		try {
			Restart();
			Assert.Equal(string.Empty, GameObject.Find("DevLabel").GetComponent<BrainpkDev>().brainpk.text);
		} finally { Global.Target = Global.BuildTarget.Debug; }
	}
}
