// Training: a game chosen from the games table or the day's suggestions, played for 30 s, scored
// with the game's rules and the server's diffv, uploaded and shown; TrainingTest holds what the game tests share.
using System;
using System.Linq;
using GameServer;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public abstract class TrainingTest : SceneTest {
	protected static void LogIn() { SignUp("tom@example.com"); }

	/// <summary>The game's prefab and its guide animation, as the project's resources hold them.</summary>
	protected static void Prefabs(string gmid, Func<GameObject> game) {
		PlayerLoop.RegisterPrefab("Prefabs/GameGuideAnimationPrefabs/Animation_" + gmid, () => {
			GameObject guide = UI("Animation_" + gmid, null, typeof(AnimateStep));
			GameGuideAnimation g = guide.AddComponent<GameGuideAnimation>();
			g.actionsteps = "";
			g.preparestep = guide.GetComponent<AnimateStep>();
			return guide;
		});
		PlayerLoop.RegisterPrefab("Prefabs/GamePrefabs/" + gmid, game);
	}

	/// <summary>Waits for the training page to be ready (with the server's questions when logged in) and presses start.</summary>
	protected static TrainController PressStart() {
		TrainController tc = null;
		Assert.True(PlayerLoop.RunUntil(() => (tc = UnityEngine.Object.FindObjectOfType<TrainController>()) != null
			&& tc.button.interactable && (!lm.LoginState || tc.trainQuestions != null)));
		tc.button.Click();
		return tc;
	}

	/// <summary>The game chosen (as a games-table item does), started, and up for a frame.</summary>
	protected static T Play<T>(string gmid, Func<GameObject> prefab, bool login = false) where T : Component {
		if (login) LogIn();
		Prefabs(gmid, prefab);
		PlayerPrefs.SetString("trainID", gmid);
		sm.ToBeginTrainingPage();
		PressStart();
		if (login) Assert.True(PlayerLoop.RunUntil(() => Api.Received("maxscore").Count > 0));
		T game = null;
		Assert.True(PlayerLoop.RunUntil(() => (game = UnityEngine.Object.FindObjectOfType<T>()) != null));
		PlayerLoop.RunFrames(2);
		return game;
	}

	/// <summary>Runs the test's body logged out (the game's own questions), then again logged in (the server's).</summary>
	protected static void Both(Action<bool> body) {
		Launch();
		body(false);
		Restart();
		body(true);
	}

	/// <summary>The answers TrainResultController has counted, and the score.</summary>
	protected static void Scored(int right, int wrong, int score) {
		TrainResultController r = UnityEngine.Object.FindObjectOfType<TrainResultController>();
		Assert.Equal(new[] { right, wrong, score }, new[] { Host.Get<int>(r, "correctCount"), Host.Get<int>(r, "wrongCount"), Host.Get<int>(r, "localScore") });
	}

	/// <summary>Plays out the game's time: the game is taken down, and nothing throws.</summary>
	protected static void Ended(Component game) {
		PlayerLoop.TimeFactor = 100;
		Assert.True(PlayerLoop.RunUntil(() => game == null, 60));
		Assert.Empty(PlayerLoop.Exceptions);
	}

	protected static void Tap(GameObject o) { o.GetComponent<EventTrigger>().OnPointerDown(new PointerEventData()); }

	protected static T[] Many<T>(int n, Transform parent) where T : Component {
		return Enumerable.Range(0, n).Select(i => Host.UI<T>(typeof(T).Name + i, parent)).ToArray();
	}

	// Squares laid out by a GridManager on the host: an image, button, trigger, animation and a text.
	protected static GridManager Grid(GameObject host, bool vertical = false) {
		GridManager gm = host.AddComponent<GridManager>();
		gm.container = (RectTransform)UI("Squares", host.transform, vertical ? typeof(VerticalLayoutGroup) : typeof(GridLayoutGroup)).transform;
		gm.prefab = UI("Square", null, typeof(Image), typeof(Button), typeof(Animation), typeof(SquareManager));
		UI("Text", gm.prefab.transform, typeof(Text));
		return gm;
	}

	/// <summary>A grid game's prefab: the script with its question maker on a grid host, other references filled by child objects.</summary>
	protected static T GridGame<T>(bool vertical = false, Action<T> setup = null) where T : Component {
		GameObject root = UI(typeof(T).Name, null, typeof(CreateQuestions));
		Grid(root, vertical);
		T game = root.AddComponent<T>();
		if (setup != null) setup(game);
		return Host.Objects(game);
	}
}

public class TrainingTests : TrainingTest {
	static GameObject ColorCountGame() { return GridGame<ColorCount>().gameObject; }

	// ColorCount: a right answer is a square of the commonest colour.
	static void AnswerColorCount(bool right) {
		GridManager gm = UnityEngine.Object.FindObjectOfType<GridManager>();
		var most = gm.prefabsList.GroupBy(s => s.GetComponent<Image>().color).OrderByDescending(g => g.Count()).First().Key;
		Tap(gm.prefabsList.First(s => (s.GetComponent<Image>().color == most) == right));
		PlayerLoop.Run(0.3f);
	}

	[Fact]
	public void AGameFromTheGamesTableIsScoredUploadedAndShownThenPlayedAgainOrLeft() {
		Launch();
		LogIn();
		PlayerLoop.RunUntil(() => Api.Received("getuserprop").Count > 0 && Api.Received("userinfo").Count > 0);
		PlayerLoop.Run(1f);
		lm.user.gradenumber = 6;	// a player of grade 6: the server's diffv is 1.5
		Prefabs("1006", ColorCountGame);
		PlayerLoop.Build(() => {
			Table table = Host.UI<Table>("GameTable", Page("GamesPage").transform);
			table.itemprefab = PlayerLoop.RegisterPrefab("Items/Game", () => Host.Script<ItemForGameTable>("Item", null).gameObject).GetComponent<ItemForGameTable>();
			Host.Objects(table).gameObject.AddComponent<GameTableController>();
		});
		sm.ToGamesPage();
		ItemForGameTable[] games = UnityEngine.Object.FindObjectsOfType<ItemForGameTable>();
		Assert.Equal(33, games.Length);	// all but 配对 and 麻将排序, which have nothing to score or play
		Assert.DoesNotContain(games, i => i.gamename.text == "配对" || i.gamename.text == "麻将排序");
		games.Single(i => i.gamename.text == "颜色计数").Click();
		TrainController tc = PressStart();
		Assert.Equal("颜色计数", GameObject.Find("traintitle").GetComponent<Text>().text);
		Assert.Equal("6", Api.Received("getquestion")[0]["level"]);
		Assert.Equal(1.5f, tc.diffv);
		PlayerLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<ColorCount>() != null);
		PlayerLoop.RunFrames(2);
		AnswerColorCount(true);
		AnswerColorCount(false);
		Scored(1, 1, 8);	// (int)(20 x 1.5) = 30, then (int)(-15 x 1.5) = -22

		TrainResultController result = UnityEngine.Object.FindObjectOfType<TrainResultController>();
		Assert.True(PlayerLoop.RunUntil(() => result.transform.localPosition == Vector3.zero && result.correctPercentage.text == "50%", 60));
		Assert.Null(UnityEngine.Object.FindObjectOfType<ColorCount>());
		Assert.Equal(new[] { "8", "1", "1", "0", "颜色计数" }, new[] { result.gameScore.text, result.correctNumber.text, result.wrongNumber.text, result.historyScore.text, result.gamename.text });
		JsonData sent = JsonMapper.ToObject(Api.Received("uploaddata").Single()["json"]);
		Assert.Equal("{\"mode\":0,\"gmid\":1006,\"score\":8,\"counts\":[2,1,1]}", JsonMapper.ToJson(new { mode = (int)sent["mode"], gmid = (int)sent["gmid"],
			score = (int)sent["result"]["score"], counts = new[] { (int)sent["result"]["totalCount"], (int)sent["result"]["correctCount"], (int)sent["result"]["wrongCount"] } }));

		result.restartTraining();
		PlayerLoop.RunFrames(1);
		PressStart();
		Assert.True(PlayerLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<TrainResultController>().historyScore.text == "8"));
		Assert.Equal("8", PlayerPrefs.GetString(lm.user.guid + "trainhistorymaxscore"));
		Input.PressKey(KeyCode.Escape);
		PlayerLoop.RunFrames(1);
		Popup<PW_Choice>().Choose(1);
		Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "MainPage" && sm.curscenename == "GamesPage"));
	}

	[Fact]
	public void LoggedOutTheGameMakesItsOwnQuestionsAndTheResultKeepsNoBestScore() {
		Launch();
		ColorCount game = Play<ColorCount>("1006", ColorCountGame);
		Assert.Equal(100, Host.Get<System.Collections.IList>(game, "questions").Count);
		AnswerColorCount(true);
		TrainResultController result = UnityEngine.Object.FindObjectOfType<TrainResultController>();
		Assert.True(PlayerLoop.RunUntil(() => result.correctPercentage.text == "100%", 60));
		Assert.Equal(new[] { "20", "锁定" }, new[] { result.gameScore.text, result.historyScore.text });
		Assert.Empty(Api.Received("getquestion").Concat(Api.Received("uploaddata")).Concat(Api.Received("maxscore")));
		// The login prompt of a logged-out share, taken from the training scene, shows the login page.
		PopupManager.GetInstance().PopupMessage("GoToLoginPage", "未登录", "登录", "看看");
		PlayerLoop.RunFrames(1);
		Popup<PW_Choice>().Choose(1);
		Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "MainPage" && sm.curscenename == "LoginPage"));
		Assert.True(Page("LoginPage").activeInHierarchy);
	}

	[Fact]
	public void TheDaysSuggestionsAreFetchedOnceAndStartTheChosenGame() {
		Launch();
		LogIn();
		SuggestTrainGames suggest = null;
		TrainPropertyBoard board = null;
		PlayerLoop.Build(() => {
			Transform page = Page("TrainPage").transform;
			Host.UI<MainPageAnimation>("Main", page.parent);
			suggest = Host.Script<SuggestTrainGames>("Suggest", page);
			suggest.containerimgs = Many<Image>(3, suggest.transform);
			suggest.gameimgs = Many<Image>(3, suggest.transform);
			suggest.markimgs = Many<Image>(3, suggest.transform);
			suggest.gametexts = Many<Text>(3, suggest.transform);
			suggest.marktexts = Many<Text>(3, suggest.transform);
			board = Host.Script<TrainPropertyBoard>("Board", page);
			board.trans = Many<RectTransform>(6, board.transform);
			board.propertys = board.trans.Select(t => Host.Script<DrawSingleProperty>("Property", t)).ToArray();
			foreach (DrawSingleProperty p in board.propertys) p.trans = Many<RectTransform>(4, p.transform);
		});
		sm.ToTrainPage();
		Assert.True(PlayerLoop.RunUntil(() => suggest.label.text != "" && board.propertys[5].label.text != ""));
		Assert.Equal(new[] { "速度", "数字排序", "不踩白块", "红绿灯" }, new[] { suggest.label.text }.Concat(suggest.gametexts.Select(t => t.text)));
		Assert.Equal("记忆力 : 200", board.propertys[5].label.text);
		sm.ToHomePage();
		sm.ToTrainPage();
		PlayerLoop.RunFrames(5);
		Assert.Single(Api.Received("gettrainingsuggestion"));
		JsonData cached = JsonMapper.ToObject(PlayerPrefs.GetString("SuggestGames"));
		cached["timestamp"] = Global.ComTime() - 86400000L * 2;	// from two days ago
		PlayerPrefs.SetString("SuggestGames", cached.ToJson());
		sm.ToTrainPage();
		Assert.True(PlayerLoop.RunUntil(() => Api.Received("gettrainingsuggestion").Count == 2));

		Prefabs("1016", () => null);
		suggest.Select(2);
		Assert.Equal("1016", PlayerPrefs.GetString("trainID"));
		Assert.True(PlayerLoop.RunUntil(() => GameObject.Find("traintitle") != null));
		Assert.Equal("不踩白块", GameObject.Find("traintitle").GetComponent<Text>().text);
		Assert.Equal("TrainingScene", sm.curscenename);
		Assert.True(PlayerLoop.RunUntil(() => Api.Received("getquestion").Count == 1));
	}
}
