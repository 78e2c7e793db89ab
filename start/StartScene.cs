// The host's part: the first scene (persistent managers, popups, the menu canvas with its pages) with its
// inspector values, and the levels that the scripts load by name.
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game's levels in code and ties each one to a level name. RegisterLevels gives
/// PlayerLoop a builder for each name. Build makes the first level: the manager object with its
/// popup windows, the menu canvas with one page per Pages entry, and the launch canvas. BuildPK and
/// BuildTraining make the match and training levels. Each builder creates an object through Host,
/// then sets its components' fields, lists and click listeners at once, since later steps read them
/// (the oblique panel's containers, the train page's button and image). The scene names that Build
/// gives SceneManager must stay equal to the names registered here.
/// </summary>
public static class StartScene {
	/// <summary>APITool's host: the client calls http://dev.&lt;host&gt;/api/&lt;name&gt;.</summary>
	public const string ApiHost = "api.gameserver.example";
	/// <summary>
	/// MenuLevel reaches SceneManager through the constant, but LoadingLevel and TrainingLevel are
	/// written out again as string literals in Build, so renaming either one means changing it
	/// there too.
	/// </summary>
	public const string FirstLevel = "Launch", MenuLevel = "MainPage", TrainingLevel = "TrainingScene", LoadingLevel = "LoadingScene", PKLevel = "PKPage";

	/// <summary>
	/// Build makes one menu page for each entry, in this order, and tags each page with its own
	/// name as pagename. Adding a name here is enough to have its page created.
	/// </summary>
	public static readonly string[] Pages = {
		"HomePage", "LoginPage", "RegisterPage", "SettingPage", "ForgetPasswordPage", "UpdatePasswordPage",
		"PersonalPage", "FriendPage", "MessagePage", "RankPage", "GradePage", "TrainPage", "GamesPage",
		"StatisticPage", "FeedBackPage", "QuitPage", "ChallengerPage", "AssessmentPage"
	};

	public static void RegisterLevels() {
		PlayerLoop.RegisterLevel(FirstLevel, 0, Build);
		// MainPage gets no builder; the menu canvas that Build makes carries a DonotDestroy
		// component.
		PlayerLoop.RegisterLevel(MenuLevel, 1, null);
		PlayerLoop.RegisterLevel(TrainingLevel, 4, BuildTraining);
		// The loading level has no method of its own: its builder puts a LoadingScene script named
		// Loading under a new LoadingCanvas.
		PlayerLoop.RegisterLevel(LoadingLevel, 3, () => Host.Script<LoadingScene>("Loading", Host.UI("LoadingCanvas", null, typeof(Canvas)).transform));
		PlayerLoop.RegisterLevel(PKLevel, 2, BuildPK);
	}

	/// <summary>The match scene: GameController on StartGameRoot, the websocket client, and the panels that register
	/// with GameController, each with its scripts. The game prefabs, their guides and the faces (faceanimation/&lt;name&gt;)
	/// are the host's to register.</summary>
	public static void BuildPK() {
		new GameObject("Main Camera", typeof(Camera));
		Transform root = Host.UI("StartGameRoot", null, typeof(Canvas), typeof(Image), typeof(GameController)).transform;
		// The socket's controller and the handler's rtController are the same
		// RealtimeDataController, both on the WebSocket object; connect is set only after both are
		// attached.
		WebSocketMessage ws = Host.UI<WebSocketMessage>("WebSocket", root);
		ws.controller = ws.gameObject.AddComponent<RealtimeDataController>();
		ws.handler = ws.gameObject.AddComponent<GameMessageHandler>();
		ws.handler.rtController = ws.controller;
		ws.connect = true;
		// Every panel below goes through this helper, so each one is a child of StartGameRoot
		// whose RegisterRectTransform carries the same name the panel was created with.
		Func<string, Transform> panel = name => {
			RegisterRectTransform r = Host.UI<RegisterRectTransform>(name, root);
			r.registerName = name;
			return r.transform;
		};
		// Matching: the two players and their ability charts.
		Transform connect = panel("ConnectPanel");
		Host.UI("Connecting", connect, typeof(Text), typeof(ConnectTextController));
		// PlayerInfo and EnemyInfo go into the oblique panel's top and bottom containers, which
		// must already be set when Host.Script returns.
		ObliquePanelAnimation oblique = Host.Script<ObliquePanelAnimation>("Oblique", connect);
		Host.Script<PlayerInfo>("PlayerInfo", oblique.topcontainer);
		Host.Script<EnemyInfo>("EnemyInfo", oblique.bottomcontainer);
		GameObject spider = panel("SpiderPanel").gameObject;
		DrawSpiderAndTextNew chart = Host.Objects(spider.AddComponent<DrawSpiderAndTextNew>());
		// Both polygons of the chart get an Image on their ImageA and their ImageB objects.
		foreach (DrawSpiderPolygonNew p in new[] { chart.polygon, chart.polygon2 }) {
			Host.Objects(p).ImageA.AddComponent<Image>();
			p.ImageB.AddComponent<Image>();
		}
		Host.Objects(spider.AddComponent<DrawSpiders>());
		// Each round: the three games to pick from and the roll, the game's guide, then the game with the stat bar.
		Transform prepare = panel("PreparePanel");
		GameChooseController choose = prepare.gameObject.AddComponent<GameChooseController>();
		// i runs from 1 to 3. This names button1 to button3 and enemyChoose1 to enemyChoose3,
		// which Host.Set stores on choose by member name. gameImage and gameText are appended in
		// order, so list index 0 holds the first game.
		for (int i = 1; i <= 3; i++) {
			// Both objects carry Image, Button and Kuang, but choose keeps the Button of each
			// own-choice slot and the Kuang of each enemy slot.
			Host.Set(choose, "button" + i, Host.UI("button" + i, prepare, typeof(Image), typeof(Button), typeof(Kuang)).GetComponent<Button>());
			Host.Set(choose, "enemyChoose" + i, Host.UI("enemyChoose" + i, prepare, typeof(Image), typeof(Button), typeof(Kuang)).GetComponent<Kuang>());
			choose.gameImage.Add(Host.UI<Image>("gameImage" + i, prepare));
			choose.gameText.Add(Host.UI<Text>("gameText" + i, prepare));
		}
		Host.Script<CountDownController>("CountDown", prepare);
		Host.Script<GameInfoController>("GameInfo", panel("GameInfoPanel"));
		Transform game = panel("GamePanel");
		Host.UI<GamePicker>("GamePicker", game);
		GameHelpButton help = Host.Script<GameHelpButton>("Help", game);
		// The help object gets its Button here, and a click calls help.OnClick.
		help.gameObject.AddComponent<Button>().onClick.AddListener(help.OnClick);
		Host.Script<TimeUpController>("TimeUp", game);
		Host.Script<FlashImageController>("Flash", game);
		Transform bar = panel("StatBarPanel");
		StatBarController stat = Host.Script<StatBarController>("StatBar", bar);
		// The player, enemy and progress images of the stat bar each get an Animation on their
		// object.
		foreach (Image i in new[] { stat.playerState, stat.enemyState, stat.ProgressTransform }) i.gameObject.AddComponent<Animation>();
		Host.UI("Quit", bar, typeof(Button), typeof(QuitGame));
		// The faces to send, then the results: scores per game, the abilities' change, the players, and the buttons.
		Transform faces = panel("EmotionZone");
		GridManager grid = faces.gameObject.AddComponent<GridManager>();
		grid.isEmotion = true;
		// The cast needs the Faces object to have a RectTransform; otherwise it throws
		// InvalidCastException.
		grid.container = (RectTransform)Host.UI("Faces", faces, typeof(GridLayoutGroup)).transform;
		// The face prefab is registered under Prefabs/Face with a factory that makes an object
		// with Image, Button, Animation and SquareManager; grid.prefab takes whatever
		// RegisterPrefab returns.
		grid.prefab = PlayerLoop.RegisterPrefab("Prefabs/Face", () => Host.UI("Face", null, typeof(Image), typeof(Button), typeof(Animation), typeof(SquareManager)));
		faces.gameObject.AddComponent<EmotionController>();
		Transform end = panel("GameEndPanel");
		RadarController radar = Host.Script<RadarController>("Radar", end);
		radar.crown1.gameObject.AddComponent<Animation>();
		radar.crown2.gameObject.AddComponent<Animation>();
		Host.Script<GameEndController>("Players", end);
		Host.UI("Slide", end, typeof(InputGesture), typeof(SlideController));
		Transform rank = panel("RankPanel");
		RankController rc = rank.gameObject.AddComponent<RankController>();
		// Six images, result0 to result5, are appended in order, so rc.result[i] is the object
		// named result plus i.
		for (int i = 0; i < 6; i++) rc.result.Add(Host.UI<Image>("result" + i, rank));
		Transform buttons = panel("ButtonPanel");
		AddFriend add = Host.UI<AddFriend>("AddFriend", buttons);
		// The AddFriend object is expected to carry a Button, whose click calls addFriend.
		add.GetComponent<Button>().onClick.AddListener(add.addFriend);
		// The share button gets CustomerDefinedStyle, Button and ShareButtonClick on one object,
		// with "pk" as its default value and Click as its listener.
		ShareButtonClick share = Host.UI("Share", buttons, typeof(CustomerDefinedStyle), typeof(Button), typeof(ShareButtonClick)).GetComponent<ShareButtonClick>();
		share.defaultval = "pk";
		share.GetComponent<Button>().onClick.AddListener(share.Click);
	}

	/// <summary>The training scene: the practice page (its start button starts the game) and the result page.
	/// The game prefabs Prefabs/GamePrefabs/&lt;gmid&gt; and their guides are the host's to register.</summary>
	public static void BuildTraining() {
		new GameObject("Main Camera", typeof(Camera));
		Transform canvas = Host.Canvas("TrainingCanvas", null).transform;
		Host.UI<Text>("traintitle", canvas);
		Host.UI("Sav", canvas);
		TrainController train = Host.Script<TrainController>("TrainPage", canvas);
		// The train page's button gets its Image and a child Text label here, and a click on it
		// calls startTraining.
		train.button.gameObject.AddComponent<Image>();
		Host.UI<Text>("Text", train.button.transform);
		train.button.onClick.AddListener(train.startTraining);
		Host.Script<TimeUpController>("TimeUp", canvas);
		// Flash is handed the train page's flashImage instead of an image of its own, so both
		// scripts work on the same Image.
		Host.Set(Host.UI<FlashImageController>("Flash", canvas), "flashImage", train.flashImage);
		Host.Script<TrainResultController>("TrainResult", canvas);
	}

	/// <summary>The first scene's objects.</summary>
	public static void Build() {
		// One object holds all the managers, and BuildPopups later makes the popup canvas its
		// child.
		GameObject managers = new GameObject("DonotDestroy");
		managers.AddComponent<BroadcastManager>();
		managers.AddComponent<DonotDestroy>();
		// APITool's _host member is set to ApiHost through Host.Set, by name.
		Host.Set(managers.AddComponent<APITool>(), "_host", ApiHost);
		managers.AddComponent<LoginManager>();
		SceneManager sm = managers.AddComponent<SceneManager>();
		sm.menuscene = MenuLevel;
		// These two literals must equal LoadingLevel and TrainingLevel as registered in
		// RegisterLevels.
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

		// The menu canvas carries DonotDestroy and Menuroot; the pages and the guide page are all
		// made as its children.
		GameObject menu = Host.Canvas("MenuPageCanvas", null, typeof(DonotDestroy), typeof(Menuroot));
		Host.Objects(menu.AddComponent<MainPageAnimation>());
		foreach (string page in Pages) Page(page, menu.transform);
		Host.UI<GuidePageControler>("GuidePage", menu.transform);
		new GameObject("Main Camera", typeof(Camera));

		GameObject launch = Host.Canvas("LaunchCanvas", null);
		Host.UI<LoginPanelAnimation>("LoginPanel", launch.transform);
		Host.Script<BrainpkDev>("DevLabel", launch.transform);
		Host.Script<VersionAndTips>("VersionAndTips", launch.transform);
	}

	/// <summary>A page of the menu canvas, registering itself under its "pagename".</summary>
	public static GameObject Page(string name, Transform menu) {
		// propertyNames and propertyValues are parallel lists: "pagename" and the page name are
		// added together, so they share one index.
		GameObject page = Host.UI(name, menu, typeof(CustomerDefinedStyle));
		CustomerDefinedStyle style = page.GetComponent<CustomerDefinedStyle>();
		style.propertyNames.Add("pagename");
		style.propertyValues.Add(name);
		// AutoRegisterScript is added only after pagename is stored, because AddComponent on an
		// active object runs the new component's Awake at once.
		page.AddComponent<AutoRegisterScript>();
		return page;
	}

	/// <summary>
	/// Makes the popup canvas under the managers object with a PopupManager, fills its eight window
	/// fields through Window, and gives the share window four styled buttons.
	/// </summary>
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
		// For each i from 0 to 3, the button takes sharebutton plus i as its sprite, and
		// highlighted, pressed and disabled plus i from Textures as its states. Resources.Load
		// returns null for a missing sprite, which leaves that state empty.
		for (int i = 0; i < 4; i++) {
			buttons[i] = Host.UI("sharebutton" + i, pm.share.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
			buttons[i].GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/sharebutton" + i);
			buttons[i].spriteState = new SpriteState { highlightedSprite = Resources.Load<Sprite>("Textures/highlighted" + i),
				pressedSprite = Resources.Load<Sprite>("Textures/pressed" + i), disabledSprite = Resources.Load<Sprite>("Textures/disabled" + i) };
		}
		pm.share.sharebuttons = buttons;
	}

	/// <summary>
	/// Each window is an object named after its type, made through Host.Script and then switched
	/// off, so every popup starts hidden.
	/// </summary>
	static T Window<T>(Transform parent) where T : PopWindow {
		T window = Host.Script<T>(typeof(T).Name, parent);
		window.gameObject.SetActive(false);
		return window;
	}
}
