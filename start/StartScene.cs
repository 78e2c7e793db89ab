// The host's part: the first scene (persistent managers, popups, the menu canvas with its pages) with its
// inspector values, and the levels that the scripts load by name.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class StartScene {
	/// <summary>APITool's host: the client calls http://dev.&lt;host&gt;/api/&lt;name&gt;.</summary>
	public const string ApiHost = "api.gameserver.example";
	public const string FirstLevel = "Launch", MenuLevel = "MainPage", TrainingLevel = "TrainingScene";

	public static readonly string[] Pages = {
		"HomePage", "LoginPage", "RegisterPage", "SettingPage", "ForgetPasswordPage", "UpdatePasswordPage",
		"PersonalPage", "FriendPage", "MessagePage", "RankPage", "GradePage", "TrainPage", "GamesPage",
		"StatisticPage", "FeedBackPage", "QuitPage", "ChallengerPage", "AssessmentPage"
	};

	public static void RegisterLevels() {
		PlayerLoop.RegisterLevel(FirstLevel, 0, Build);
		PlayerLoop.RegisterLevel(MenuLevel, 1, null);
		PlayerLoop.RegisterLevel(TrainingLevel, 4, BuildTraining);
	}

	/// <summary>The training scene: the practice page (its start button starts the game) and the result page.
	/// The game prefabs Prefabs/GamePrefabs/&lt;gmid&gt; and their guides are the host's to register.</summary>
	public static void BuildTraining() {
		new GameObject("Main Camera", typeof(Camera));
		Transform canvas = Host.Canvas("TrainingCanvas", null).transform;
		Host.UI<Text>("traintitle", canvas);
		Host.UI("Sav", canvas);
		TrainController train = Host.Script<TrainController>("TrainPage", canvas);
		train.button.gameObject.AddComponent<Image>();
		Host.UI<Text>("Text", train.button.transform);
		train.button.onClick.AddListener(train.startTraining);
		Host.Script<TimeUpController>("TimeUp", canvas);
		Host.Set(Host.UI<FlashImageController>("Flash", canvas), "flashImage", train.flashImage);
		Host.Script<TrainResultController>("TrainResult", canvas);
	}

	/// <summary>The first scene's objects.</summary>
	public static void Build() {
		GameObject managers = new GameObject("DonotDestroy");
		managers.AddComponent<BroadcastManager>();
		managers.AddComponent<DonotDestroy>();
		Host.Set(managers.AddComponent<APITool>(), "_host", ApiHost);
		managers.AddComponent<LoginManager>();
		SceneManager sm = managers.AddComponent<SceneManager>();
		sm.menuscene = MenuLevel;
		sm.beginpkscene = "LoadingScene";
		sm.begintraining = "TrainingScene";
		managers.AddComponent<SoundManager>();
		managers.AddComponent<PhysicalManager>();
		managers.AddComponent<Notification>();
		managers.AddComponent<PKAPIManager>();
		managers.AddComponent<FriendAPIManager>();
		managers.AddComponent<PlantformManager>();
		managers.AddComponent<ResourceLoad>();
		managers.AddComponent<SetHead>();
		managers.AddComponent<ShotSharePicture>();

		BuildPopups(managers.transform);

		GameObject menu = Host.Canvas("MenuPageCanvas", null, typeof(DonotDestroy), typeof(Menuroot));
		Host.Objects(menu.AddComponent<MainPageAnimation>());
		foreach (string page in Pages) Page(page, menu.transform);
		Host.UI<GuidePageControler>("GuidePage", menu.transform);
		new GameObject("Main Camera", typeof(Camera));

		GameObject launch = Host.Canvas("LaunchCanvas", null);
		Host.UI<LoginPanelAnimation>("LoginPanel", launch.transform);
		Host.Script<BrainpkDev>("DevLabel", launch.transform);
	}

	/// <summary>A page of the menu canvas, registering itself under its "pagename".</summary>
	public static GameObject Page(string name, Transform menu) {
		GameObject page = Host.UI(name, menu, typeof(CustomerDefinedStyle));
		CustomerDefinedStyle style = page.GetComponent<CustomerDefinedStyle>();
		style.propertyNames.Add("pagename");
		style.propertyValues.Add(name);
		page.AddComponent<AutoRegisterScript>();
		return page;
	}

	static void BuildPopups(Transform parent) {
		GameObject canvas = Host.Canvas("PopupCanvas", parent);
		PopupManager pm = canvas.AddComponent<PopupManager>();
		pm.noreply = Window<PW_NoReply>(canvas.transform);
		pm.single = Window<PW_Single>(canvas.transform);
		pm.choice = Window<PW_Choice>(canvas.transform);
		pm.notification = Window<PW_Notification>(canvas.transform);
		pm.friend = Window<PW_Friend>(canvas.transform);
		pm.level = Window<PW_Level>(canvas.transform);
		pm.hodeon = Window<PW_Hodeon>(canvas.transform);
		pm.share = Window<PW_Share>(canvas.transform);
		Button[] buttons = new Button[4];
		for (int i = 0; i < 4; i++) {
			buttons[i] = Host.UI("sharebutton" + i, pm.share.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
			buttons[i].GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/sharebutton" + i);
			buttons[i].spriteState = new SpriteState { highlightedSprite = Resources.Load<Sprite>("Textures/highlighted" + i),
				pressedSprite = Resources.Load<Sprite>("Textures/pressed" + i), disabledSprite = Resources.Load<Sprite>("Textures/disabled" + i) };
		}
		pm.share.sharebuttons = buttons;
	}

	static T Window<T>(Transform parent) where T : PopWindow {
		T window = Host.Script<T>(typeof(T).Name, parent);
		window.gameObject.SetActive(false);
		return window;
	}
}
