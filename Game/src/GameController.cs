/*
 * Drives one three-round online head-to-head match from matchmaking to the result screen, reacting
 * to named events from BroadcastManager and talking to the server through WebSocketMessage.
 * Control runs as a chain of delayed callbacks. StartGame fetches a room and Match connects, then
 * onMatched and onGames lead into Prepare. Prepare rolls the round's game, shows its instructions
 * and plays a 20-second round, then hands over to TimeSync, which waits for the peer before
 * calling Prepare for the next round. Per-round scores, game names and the opponent's identity are
 * kept in PlayerPrefs keys and summed at the end for the PK log and share picture.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using LitJson;

#pragma warning disable 219, 168

/// <summary>
/// 游戏主控类，用于处理游戏逻辑
/// </summary>
public class GameController : MonoBehaviour
{
	/// <summary>
	/// 游戏说明显示时间
	/// </summary>
	private const int INFOTIME = 5;

	/// <summary>
	/// 每局游戏时长
	/// </summary>
	private const int GAMETIME = 20;

	/// <summary>
	/// 游戏页面切换时淡入淡出时间
	/// </summary>
	private const float CROSSALPHAFADETIME = 0.5f;

	/// <summary>
	/// 静态GameController实例
	/// </summary>
	private static GameController _instance;

	/// <summary>
	/// Panels are filled in by register from their role names. Every slide, fade and SetActive call
	/// below dereferences them, so each panel must have registered before the flow reaches it.
	/// parenttran is the StartGameRoot rect whose size is used to position the panels.
	/// </summary>
	private RectTransform parenttran;
	private RectTransform SpiderPanel;
	private RectTransform ConnectPanel;
	private RectTransform StatBarPanel;
	private RectTransform PreparePanel;
	private RectTransform GameInfoPanel;
	private RectTransform GamePanel;
	private RectTransform GameEndPanel;
	private RectTransform EmotionZone;
	private RectTransform RankPanel;
	private RectTransform ButtonPanel;

	/// <summary>
	/// 本地玩家当前游戏得分
	/// </summary>
	private int localScore;

	/// <summary>
	/// 远端玩家当前游戏得分
	/// </summary>
	private int remoteScore;

	/// <summary>
	/// 当前游戏关卡数
	/// </summary>
	private int nowRound = 1;

	/// <summary>
	/// 游戏id
	/// </summary>
	public string gameID = "";

	/// <summary>
	/// 游戏名
	/// </summary>
	private string gameName = "";

	/// <summary>
	/// 是否第一次Roll
	/// </summary>
	private bool isFirstRoll = true;

	/// <summary>
	/// timeInit is the Time.time at which the matchmaking wait started. WaitSwitch arms the timeout
	/// checked in Update, and MatchSwitch records that an opponent was found. hasOnResult lets
	/// onResult act once per round and is cleared in GameEnd; isGame is true only while a round is
	/// being played. isAllGameEnd is set once all rounds are over, so later pauses are not counted.
	/// </summary>
	private float timeInit;
	private bool hasOnResult;
	private bool isGame;
	private bool WaitSwitch;
	private bool MatchSwitch;
	private bool friendPK;
	private bool peerOffline;
	private bool isAllGameEnd;
	private bool isExitOnPause;

	/// <summary>
	/// 玩家的信息
	/// </summary>
	private JsonData playerInfo = new JsonData();

	/// <summary>
	/// 本次PK游戏信息
	/// </summary>
	private JsonData games = new JsonData();

	/// <summary>
	/// 本场游戏得分规则
	/// </summary>
	private JsonData rules = new JsonData();

	/// <summary>
	/// This is the server's onResult payload for the current round; uploadData copies gmid, level,
	/// questions, diffv, index and avg from it.
	/// </summary>
	public JsonData result = new JsonData();

	/// <summary>
	/// Seconds to wait for a match before the timeout popup; PlayerInfo raises it to 15 for a
	/// friend PK started first. ROLLTIME is how many seconds the roll fill takes to go from 0 to 1.
	/// </summary>
	private float WAITMATCHTIME = 12f;
	private float ROLLTIME = 5f;
	/// <summary>
	/// isChecked makes the no-network popup in Update appear at most once, and onMatched sets it so
	/// that check stops once an opponent is found. isOnGames lets onGames act only once.
	/// </summary>
	private bool isChecked;
	private bool isOnGames;

	/// <summary>
	/// Match log sent at the end of the match; its detail array gets one JSON string per round from
	/// GameEnd. logType is 0 when no PK token was stored, 1 for a friend PK started first and 2 for
	/// one started second.
	/// </summary>
	private JsonData PKLogData = new JsonData();
	private string pkroom;
	private int logType;

	/// <summary>
	/// Per-round answer log and counters, reset by Init and filled by getScoreData; uploadData
	/// derives the average response time from them. diffv scales every rule value and defaults to 1
	/// when onResult carries none.
	/// </summary>
	private JsonData answers = new JsonData();
	private int correctCount;
	private int wrongCount;
	private int resptime;
	private int type;
	private int version;
	private float diffv;
	private Canvas menuCanvas;
	/// <summary>
	/// Set to false when a long background pause forces the player out, so later onMatched,
	/// onGames, onResult and onGameData events are ignored.
	/// </summary>
	private bool canOnEvent = true;
	/// <summary>
	/// startTime is taken from DateTime.Now.Ticks when a round starts, and durationTime holds the
	/// round length in milliseconds (ticks / 10000). time1 marks when the first round began
	/// preparing, and time2 holds the ticks elapsed up to the last round.
	/// </summary>
	private long startTime;
	private int durationTime;
	private long time1;
	private long time2;
	/// <summary>
	/// Bit set for the end-of-round handshake: 0x01 means this client finished, 0x02 means the
	/// peer's time sync arrived, and 0x04 means the local wait timed out. A value of 3 means both
	/// sides are done.
	/// </summary>
	private int timesync;
	/// <summary>
	/// Unrounded score accumulators; the int fields localScore and remoteScore hold their floors.
	/// </summary>
	private float localscore;
	private float remotescore;
	/// <summary>
	/// Background timestamps from Global.ComTime and the number of pauses since the last round
	/// ended, used by OnApplicationPause.
	/// </summary>
	private long enterBackgroundTime;
	private long backForegroundTime;
	private int enterBackgroundTimes;

	public GameController ()
	{
	}

	/// <summary>
	/// Returns the cached instance, looking one up in the scene on first use. If no active
	/// GameController exists, it logs an error and returns null.
	/// </summary>
	public static GameController GetInstance ()
	{
		if (!_instance) {
			_instance = (GameController)FindObjectOfType (typeof(GameController));
			if (!_instance) {
				Debug.LogError ("There needs to be one active GameController script on a GameObject in your scene.");
			}
		}
		return _instance;
	}

	/// <summary>
	/// AWake初始化
	/// </summary>
	void Awake ()
	{
		// The menu canvas is switched to camera space so it renders through the main camera.
		menuCanvas = GameObject.Find ("MenuPageCanvas").GetComponent<Canvas> ();
		menuCanvas.renderMode = RenderMode.ScreenSpaceCamera;
		menuCanvas.worldCamera = GameObject.Find ("Main Camera").GetComponent<Camera> ();

		parenttran = GameObject.Find ("StartGameRoot").GetComponent<RectTransform> ();

		// Old per-match keys are deleted before the new match starts, so rounds never stored sum
		// as 0 in sendPkLog and Buttons, since PlayerPrefs.GetInt returns 0 for an absent key.
		cleanPlayerPrefs ();

		PlayerInfo ();

		// detail must exist as a JSON value before GameEnd appends round entries to it.
		PKLogData ["detail"] = new JsonData ();

		// Each handler is registered under the owner name GameController, and OnDestroy removes
		// the same twelve names. The popup ids used later (exitMatch, disconnect,
		// applicationpause) match names registered here.
		BroadcastManager.GetInstance ().register ("GameController", "onMatched", onMatched);
		BroadcastManager.GetInstance ().register ("GameController", "onGames", onGames);
		BroadcastManager.GetInstance ().register ("GameController", "onResult", onResult);
		BroadcastManager.GetInstance ().register ("GameController", "onGameData", onGameData);
		BroadcastManager.GetInstance ().register ("GameController", "sendScoreData", getScoreData);
		BroadcastManager.GetInstance ().register ("GameController", "clickReturn", clickReturn);
		BroadcastManager.GetInstance ().register ("GameController", "exitMatch", Exit);
		BroadcastManager.GetInstance ().register ("GameController", "slideRankPanel", SlideRankPanel);
		BroadcastManager.GetInstance ().register ("GameController", "slideEmotionPanel", SlideEmotionPanel);
		BroadcastManager.GetInstance ().register ("GameController", "onTimeSync", onTimeSync);
		BroadcastManager.GetInstance ().register ("GameController", "disconnect", Disconnect);
		BroadcastManager.GetInstance ().register ("GameController", "applicationpause", PauseExit);
	}

	/// <summary>
	/// GameController删除时取消广播注册
	/// </summary>
	void OnDestroy ()
	{
		BroadcastManager.GetInstance ().unregister ("GameController", "onMatched");
		BroadcastManager.GetInstance ().unregister ("GameController", "onGames");
		BroadcastManager.GetInstance ().unregister ("GameController", "onResult");
		BroadcastManager.GetInstance ().unregister ("GameController", "onGameData");
		BroadcastManager.GetInstance ().unregister ("GameController", "sendScoreData");
		BroadcastManager.GetInstance ().unregister ("GameController", "clickReturn");
		BroadcastManager.GetInstance ().unregister ("GameController", "exitMatch");
		BroadcastManager.GetInstance ().unregister ("GameController", "slideRankPanel");
		BroadcastManager.GetInstance ().unregister ("GameController", "slideEmotionPanel");
		BroadcastManager.GetInstance ().unregister ("GameController", "onTimeSync");
		BroadcastManager.GetInstance ().unregister ("GameController", "disconnect");
		BroadcastManager.GetInstance ().unregister ("GameController", "applicationpause");
	}

	/// <summary>
	/// Counts pauses taken before the match ends. On resume, the socket is dropped, time is frozen
	/// and the leave popup is shown if the gap between the two Global.ComTime readings exceeds 2000
	/// or this is a second pause since the last round ended. canOnEvent then goes false so later
	/// server events are dropped. A single short pause is tolerated.
	/// </summary>
	void OnApplicationPause (bool paused)
	{
		if (paused) {
			if (!isAllGameEnd) {
				enterBackgroundTime = Global.ComTime ();
				isExitOnPause = true;
				enterBackgroundTimes++;
				Utils.print (LogLevel.DEBUG, "PAUSE: {0}", isExitOnPause);
			}
		} else {
			if (isExitOnPause) {
				isExitOnPause = false;
				backForegroundTime = Global.ComTime ();
				if (backForegroundTime - enterBackgroundTime > 2000 || enterBackgroundTimes > 1) {
					canOnEvent = false;
					WebSocketMessage.GetInstance ().Disconnect ();
					Time.timeScale = 0;
					PopupManager.GetInstance ().PopupMessage ("applicationpause", "您已离开对战，将回到主页面", "确定");
				}
				Utils.print (LogLevel.DEBUG, "PAUSE: {0}", isExitOnPause);
			}
		}
	}

	/// <summary>
	/// Update检查网络状况
	/// </summary>
	void Update ()
	{
		// Runs once because isChecked blocks repeats. Time.timeScale 0 holds back all
		// WaitForSeconds-based coroutines until a popup handler sets it back to 1.
		if (Application.internetReachability == NetworkReachability.NotReachable && !isChecked) {
			isChecked = true;
			PopupManager.GetInstance ().PopupMessage ("disconnect", "连接错误，将退出对战，请确认网络连接是否正常", "确定");
			Time.timeScale = 0;
		}

		// Matchmaking timeout. With no match yet, a random match disconnects and asks the player
		// to retry, while a friend PK offers to keep waiting. If a match already arrived, the
		// timer is simply disarmed.
		if (WaitSwitch && Time.time - timeInit >= WAITMATCHTIME) {
			if (!friendPK) {
				if (!MatchSwitch) {
					ExitMatch ();
				} else {
					WaitSwitch = false;
				}
			} else {
				if (!MatchSwitch) {
					FriendExitMatch ();
				} else {
					WaitSwitch = false;
				}
			}
		}
	}

	/// <summary>
	/// 游戏页面显示出来
	/// </summary>
	void Start ()
	{
		StartGame ();
	}

	/// <summary>
	/// 加载显示元素
	/// </summary>
	private void StartGame ()
	{
		// Shows the local player, then asks LoginManager for a room; GetPkRoom continues the
		// chain.
		BroadcastManager.GetInstance ().BroadCast ("setPlayerInfo", playerInfo);
		BroadcastManager.GetInstance ().BroadCast ("playerSlideIn");
		BroadcastManager.GetInstance ().BroadCast ("drawSpider1", playerInfo);
		BroadcastManager.GetInstance ().BroadCast ("showConnect");

		LoginManager.GetInstance ().GetPKRoom (GetPkRoom);
	}

	/// <summary>
	/// 匹配房间
	/// </summary>
	/// <param name="data">Data.</param>
	private void GetPkRoom (string data, long token)
	{
		// Reads result.pkroom from the response and waits one fade time (0.5 s) before connecting.
		JsonData jsonData = JsonMapper.ToObject (data);
		pkroom = jsonData ["result"] ["pkroom"].ToString ();
		StartCoroutine (yieldCertainTime (CROSSALPHAFADETIME, Match));
	}

	/// <summary>
	/// 开始匹配
	/// </summary>
	private void Match ()
	{
		// Connects to the room, sends this player's info, and starts the wait that Update compares
		// against WAITMATCHTIME.
		WebSocketMessage.GetInstance ().Connect (pkroom);
		WebSocketMessage.GetInstance ().sendPK (playerInfo);
		timeInit = Time.time;
		WaitSwitch = true;
	}

	/// <summary>
	/// 退出匹配
	/// </summary>
	private void ExitMatch ()
	{
		// The socket is dropped before the popup because this path always leaves the match; the
		// popup's answer comes back through Exit.
		WebSocketMessage.GetInstance ().Disconnect ();
		WaitSwitch = false;
		BroadcastManager.GetInstance ().BroadCast ("hideConnect");
		PopupManager.GetInstance ().PopupMessage ("exitMatch", "等待超时，请退出重新匹配", "确定");
	}

	/// <summary>
	/// Keeps the socket open; Exit either leaves or, on result 2, restarts the wait timer.
	/// </summary>
	private void FriendExitMatch ()
	{
		WaitSwitch = false;
		PopupManager.GetInstance ().PopupMessage ("exitMatch", "等待超时，是否退出好友PK", "退出", "继续等待");
	}

	/// <summary>
	/// 匹配成功，显示对手信息，发送确认数据
	/// </summary>
	/// <param name="data">Data.</param>
	private void onMatched (JsonData data)
	{
		// Marks the match as found so Update's timeout and network checks stop, and shows the
		// opponent. It then asks the server for the game list, which comes back through onGames.
		if (canOnEvent) {
			Utils.print (LogLevel.DEBUG, "OnMatched");
			MatchSwitch = true;
			isChecked = true;
			PopupManager.GetInstance ().Hide ();
			BroadcastManager.GetInstance ().BroadCast ("hideConnect");
			BroadcastManager.GetInstance ().BroadCast ("setEnemyInfo", data);
			BroadcastManager.GetInstance ().BroadCast ("enemySlideIn");
			BroadcastManager.GetInstance ().BroadCast ("drawSpider2", data);
			WebSocketMessage.GetInstance ().sendFindGame ();
		}
	}

	/// <summary>
	/// 匹配成功后服务端给出游戏，进入准备页面
	/// </summary>
	/// <param name="data">Data 游戏信息列表</param>
	private void onGames (JsonData data)
	{
		// Handles only the first game list. InitAlpha makes the panels transparent at once; after
		// 2 s the player cards slide away and round 1 begins.
		if (!isOnGames && canOnEvent) {
			Utils.print (LogLevel.DEBUG, "OnGames");
			isOnGames = true;
			if (data != null) {
				games = data;

				GameObject.Find ("StartGameRoot").GetComponent<Image> ().color = new Color32 (237, 237, 237, 255);

				InitAlpha ();
				StartCoroutine (yieldCertainTime (CROSSALPHAFADETIME * 4, TransitOnGamesToPrepare));
			}
		}
	}

	/// <summary>
	/// 匹配成功后游戏页面滑动切换
	/// </summary>
	private void TransitOnGamesToPrepare ()
	{
		BroadcastManager.GetInstance ().BroadCast ("playerSlideOut");
		BroadcastManager.GetInstance ().BroadCast ("enemySlideOut");
		spiderSlideOut ();
		// Start of the span logged as the total time once all rounds end.
		time1 = System.DateTime.Now.Ticks;

		// Prepare runs right away, while the matching panels are switched off 2 s later, after the
		// fades have run.
		StartCoroutine (yieldCertainTime (0, Prepare));
		StartCoroutine (yieldCertainTime (4 * CROSSALPHAFADETIME, DisableObject));
	}

	/// <summary>
	/// Hides the matching and end-screen panels; GameEndPanel, RankPanel and ButtonPanel are shown
	/// again in EnableObject.
	/// </summary>
	private void DisableObject ()
	{
		BroadcastManager.GetInstance ().BroadCast ("disableOblique");
		SpiderPanel.gameObject.SetActive (false);
		ConnectPanel.gameObject.SetActive (false);
		GameEndPanel.gameObject.SetActive (false);
		RankPanel.gameObject.SetActive (false);
		ButtonPanel.gameObject.SetActive (false);
	}

	/// <summary>
	/// 开始游戏后收到服务端的反馈，得到自己当前游戏的规则数据
	/// </summary>
	/// <param name="data">Data 本场游戏规则数据</param>
	private void onResult (JsonData data)
	{
		// Accepted once per round, since GameEnd clears hasOnResult for the next one. The round's
		// type and version are looked up in the game list by gmid, and the game name is stored for
		// the result page.
		if (!hasOnResult && canOnEvent) {
			hasOnResult = true;
			Utils.print (LogLevel.DEBUG, "OnResult TIME: {0}", System.DateTime.Now);
			if (data != null) {
				result = data;
				// diffv defaults to 1 when the payload has no diffv key.
				diffv = Global.convert (data.Keys.Contains ("diffv") ? data ["diffv"] : (JsonData)1d, 1f);
				gameID = data ["gmid"].ToString ();
				gameName = Global.getGameName (gameID);
				type = getsomething (nowRound, gameID, "type");
				version = getsomething (nowRound, gameID, "version");
				storeGameName (nowRound);

				BroadcastManager.GetInstance ().BroadCast ("setGameInfo", data);
			} else {
				Utils.debug ("{0}", "onResult Data is null");
			}
		}
	}

	private void onGameData (JsonData data)
	{
		// Every message is first passed on as face data. A peerscore updates the opponent's score,
		// and an arbitrate shows the opponent's pick while this round's result is still
		// outstanding. A message with no type and code 1 marks the peer offline, which lets
		// TimeSync stop waiting for it.
		if (data != null && canOnEvent) {
			BroadcastManager.GetInstance ().BroadCast ("onFaceData", data);
			if (data.Keys.Contains ("type")) {
				if (data ["type"].ToString () == "peerscore") {
					// Only answers for the round currently counted are added to the accumulator.
					int r = (int)data ["round"];
					if (r != nowRound) {
						return;
					}
					// Mirrors getScoreData. A correct answer adds rules.correct times diffv; a
					// wrong one adds rules.wrong times diffv, and the total is clamped at 0.
					// Example: a total of 4, wrong -6 and diffv 1 give -2, which is stored as 0.
					if ((bool)data ["correct"]) {
						remotescore += (int)rules ["correct"] * diffv;
					} else {
						remotescore = ((remotescore += (int)rules ["wrong"] * diffv) > 0) ? remotescore : 0;
					}
					// The stored round comes from the message, and it is only shown live while
					// that round is being played.
					remoteScore = Mathf.FloorToInt (remotescore);
					storeRemoteScore (r);
					if (isGame && r == nowRound) {
						data ["score"] = remoteScore;
						BroadcastManager.GetInstance ().BroadCast ("showEnemyScore", data);
					} else {
						data ["score"] = remoteScore;
					}

					Utils.print (LogLevel.DEBUG, "remotescore: {0},  diffv: {1},  rules: {2}  round: {3}  remoteScore {4}", remotescore, diffv, rules.ToJson (), nowRound, remoteScore);
				} else if (data ["type"].ToString () == "arbitrate") {
					JsonData gameData = new JsonData ();
					// The peer's chosen gmid is turned into its 1-based slot among this round's
					// three games.
					int value = arbitrateResult (nowRound, data ["data"] ["choose"] ["gmid"].ToString ());
					gameData ["index"] = value;
					if (!hasOnResult) {
						BroadcastManager.GetInstance ().BroadCast ("enemyChoose", gameData);
					}
				}
			} else {
				if (data.Keys.Contains ("code") && (int)data ["code"] == 1) {
					peerOffline = true;
					BroadcastManager.GetInstance ().BroadCast ("showPeerOffline");
				}
			}
		}
	}

    /// <summary>
    /// 根据服务端下发的信息初始化游戏类型并滑动进去
    /// </summary>
    private void Prepare ()
	{
		Utils.print (LogLevel.DEBUG, "Now Round is : {0}", nowRound);
		// Rounds 1 to 3 are played. After the last round, TimeSync has moved nowRound to 4, which
		// leads to the result screen.
		if (nowRound <= 3) {
			Init (nowRound);
			gamePanelSlideOut ();

			StartCoroutine (crossAlphaFade (StatBarPanel, 1, CROSSALPHAFADETIME, statBarSlideIn, false));
			StartCoroutine (crossAlphaFade (PreparePanel, 1, CROSSALPHAFADETIME, preparePanelSlideIn, false));
			StartCoroutine (crossAlphaFade (EmotionZone, 1, CROSSALPHAFADETIME, emotionPanelSlideIn, false));
			// A random pick from 1 to 3 is sent first, since Random.Range with ints excludes the
			// upper bound. clickReturn may send the player's own pick until onResult arrives.
			// After the roll, FrameFlash uses whichever game the server chose.
			WebSocketMessage.GetInstance ().sendArbitrate (arbitrateData (nowRound, UnityEngine.Random.Range (1, 4)));
			StartCoroutine (roundRoll (ROLLTIME, FrameFlash));
			Utils.print (LogLevel.DEBUG, "Prepare TIME: {0}", System.DateTime.Now);
		} else {
			if (Application.internetReachability != NetworkReachability.NotReachable) {
				isAllGameEnd = true;
				time2 = System.DateTime.Now.Ticks - time1;
				// Ticks are 100 ns, so dividing by 100000 logs hundredths of a second.
				Utils.print(LogLevel.DEBUG, "总耗时----------------------> {0}", time2 / 100000);
				StartCoroutine (yieldCertainTime (2 * CROSSALPHAFADETIME, TransitEndToResult));
			} else {
				PopupManager.GetInstance ().PopupMessage ("disconnect", "连接错误，将退出对战，请确认网络连接是否正常", "确定");
				Time.timeScale = 0;
			}
		}
	}

	/// <summary>
	/// 各种准备界面的滑动出去,显示抽取的游戏名
	/// </summary>
	private void FrameFlash ()
	{
		// The server's choice must have arrived during the roll; if not, the match is treated as
		// disconnected. The rules loaded here are used by getScoreData and by the peerscore branch
		// for the whole round.
		if (hasOnResult) {
			JsonData bgData = new JsonData ();
			bgData ["gameIndex"] = arbitrateResult (nowRound, gameID);
			rules = getRules (nowRound, gameID);
			BroadcastManager.GetInstance ().BroadCast ("setCanCreateEmotion");
			BroadcastManager.GetInstance ().BroadCast ("selectedFlash", bgData);
			StartCoroutine (yieldCertainTime (CROSSALPHAFADETIME * 2, TransitFlashToInfo));
		} else {
			PopupManager.GetInstance ().PopupMessage ("disconnect", "连接错误，将退出对战，请确认网络连接是否正常", "确定");
			Time.timeScale = 0;
		}
	}

	private void TransitFlashToInfo ()
	{
		// Both panels fade out instantly and then slide off, while GameInfo starts in parallel.
		StartCoroutine (crossAlphaFade (PreparePanel, 0, 0, preparePanelSlideOut, true));
		StartCoroutine (crossAlphaFade (EmotionZone, 0, 0, emotionPanelSlideOut, true));
		BroadcastManager.GetInstance ().BroadCast ("destroyemotions");
		StartCoroutine (yieldCertainTime (0, GameInfo));
	}

	/// <summary>
	/// 游戏说明显示出来
	/// </summary>
	private void GameInfo ()
	{
		// With waitLastSecond true, the countdown shows 5 to 0 and waits after each value, so
		// TransitInfoToGame runs after about 6 s. Init clears the counters again right before
		// play.
		StartCoroutine (crossAlphaFade (GameInfoPanel, 1, 0, gameInfoPanelSlideIn, false));

		BroadcastManager.GetInstance ().BroadCast ("PlayGameInfo");
		StartCoroutine (timeCountDown (INFOTIME, TransitInfoToGame, true));

		Init (nowRound);
	}

	/// <summary>
	/// 游戏说明滑动切换到各游戏界面
	/// </summary>
	private void TransitInfoToGame ()
	{
		gameInfoPanelSlideOut ();
		gamePanelSlideIn ();
		BroadcastManager.GetInstance ().BroadCast ("setGameInfoActive");
		EmotionZone.gameObject.SetActive (false);
		StartCoroutine (yieldCertainTime (0, PlayGame));
	}

	/// <summary>
	/// 通知游戏面板开始游戏
	/// </summary>
	private void PlayGame ()
	{
		// Tells the game panel which game to load, then reports the start to the server. Three
		// countdowns run side by side: at 15 s the flash image and five one-second ticks begin,
		// and GameEnd fires at 20 s.
		JsonData gameData = new JsonData ();
		gameData ["gameID"] = gameID;
		BroadcastManager.GetInstance ().BroadCast ("setGame", gameData);
		isGame = true;

		WebSocketMessage.GetInstance ().sendStartGame ();
		startTime = System.DateTime.Now.Ticks;
		// timesync is cleared here so handshake bits from the previous round do not carry into
		// this one.
		timesync = 0;
		StartCoroutine (timeCountDown (GAMETIME - 5, GameFlash, false));
		StartCoroutine (timeCountDown (GAMETIME - 5, countDownSound, false));
		StartCoroutine (timeCountDown (GAMETIME, GameEnd, false));
	}

	private void countDownSound ()
	{
		StartCoroutine (countdownsound ());
	}

	/// <summary>
	/// Plays five ticks one second apart, covering the last five seconds of the round.
	/// </summary>
	IEnumerator countdownsound ()
	{
		SoundManager.GetInstance ().Ticks ();
		yield return new WaitForSeconds (1);
		SoundManager.GetInstance ().Ticks ();
		yield return new WaitForSeconds (1);
		SoundManager.GetInstance ().Ticks ();
		yield return new WaitForSeconds (1);
		SoundManager.GetInstance ().Ticks ();
		yield return new WaitForSeconds (1);
		SoundManager.GetInstance ().Ticks ();
		yield return new WaitForSeconds (1);
	}

	private void GameFlash ()
	{		
		JsonData flashData = new JsonData ();
		flashData ["isFlash"] = true;
		BroadcastManager.GetInstance ().BroadCast ("showFlashImage", flashData);
	}

	/// <summary>
	/// 游戏结束后上传游戏数据，显示时间到提示
	/// </summary>
	private void GameEnd ()
	{
		// Round length in milliseconds, since DateTime ticks are 100 ns.
		durationTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);

		uploadData ();
		// Pauses are counted per round, so the pause limit starts over here.
		enterBackgroundTimes = 0;
		
		isGame = false;
		// Clearing hasOnResult lets the next round's onResult through.
		hasOnResult = false;

		JsonData uiData = new JsonData ();
		uiData ["isShow"] = true;
		uiData ["isFlash"] = false;

		BroadcastManager.GetInstance ().BroadCast ("removeGame");

		BroadcastManager.GetInstance ().BroadCast ("showTimeUp", uiData);
		BroadcastManager.GetInstance ().BroadCast ("showFlashImage", uiData);
		BroadcastManager.GetInstance ().BroadCast ("setCanCreateEmotion");

		// The final local score is stored under this round's key before TimeSync moves nowRound
		// on.
		storeLocalScore (nowRound);

		//添加pklog detail的内容
		JsonData detail = new JsonData ();
		detail ["round"] = nowRound.ToString ();
		detail ["gmid"] = gameID;
		detail ["selfscore"] = localScore.ToString ();
		detail ["peerscore"] = remoteScore.ToString ();
		// Each detail entry is added as a JSON string, not as a nested object.
		PKLogData ["detail"].Add (detail.ToJson ());

		EmotionZone.gameObject.SetActive (true);

		// The time sync is sent 1 s after the time-up display.
		StartCoroutine (yieldCertainTime (CROSSALPHAFADETIME * 2, TimeSync));
	}

	private void TimeSync ()
	{
		// Marks this side as finished, reports the round just played and advances nowRound. If the
		// peer's sync has already come in (value 3), the next round starts now. Otherwise it waits
		// up to 3 s for the peer, or starts at once when the peer is offline.
		timesync |= 0x01;
		Utils.print (LogLevel.DEBUG, "TimeSync timesync:{0}", timesync);
		JsonData timesyncdata = new JsonData ();
		timesyncdata ["round"] = nowRound;
		WebSocketMessage.GetInstance ().sendTimeSyncData (timesyncdata);
		nowRound++;

		if (timesync == 3) {
			Utils.print (LogLevel.DEBUG, "PPPPPPPPPPrepare1后结束");
			Prepare ();
		} else {
			if (!peerOffline) {
				// Timeout case: if onTimeSync has not completed the pair, 0x04 is set so that a
				// late peer sync does not call Prepare a second time.
				StartCoroutine (yieldCertainTime (CROSSALPHAFADETIME * 6, () => {				
					if (timesync != 3) {
						timesync |= 0x04;
						Utils.print (LogLevel.DEBUG, "PPPPPPPPPPrepare2先结束超时");
						Prepare ();
					}

				}));
			} else {
				Utils.print (LogLevel.DEBUG, "PPPPPPPPPPrepare4对方掉线");
				Prepare ();
			}
		}
	}

	private void onTimeSync (JsonData data)
	{
		Utils.print (LogLevel.DEBUG, "OnTimeSync TIME: {0}", System.DateTime.Now);
		// If the peer finished first, the sync is only recorded and TimeSync will see 3. If this
		// side finished and is still waiting, the sync is recorded and the next round starts. If
		// the timeout has already fired, the late sync is ignored; any other state is only logged.
		if (timesync == 0) {
			timesync |= 0x02;
		} else if ((timesync & 0x01) > 0) {
			if ((timesync & 0x04) > 0) {
				return;
			} else {
				timesync |= 0x02;
				Utils.print (LogLevel.DEBUG, "PPPPPPPPPPrepare3先结束");
				Prepare ();
			}
		} else {
			Utils.print (LogLevel.DEBUG, "!!Timesync");
		}
	}

	/// <summary>
	/// 3场游戏都结束，显示结果页面
	/// </summary>
	private void TransitEndToResult ()
	{
		// The PK log is sent before the panels fade out; by now GameEnd has stored every round's
		// score.
		sendPkLog ();

		StartCoroutine (crossAlphaFade (StatBarPanel, 0, CROSSALPHAFADETIME, statBarSlideOut, true));
		StartCoroutine (crossAlphaFade (GamePanel, 0, CROSSALPHAFADETIME, gamePanelSlideOut, true));
		// EnableObject and GameResult both run after the 0.5 s fades, so the play panels are
		// hidden as the end panel comes in.
		StartCoroutine (yieldCertainTime (CROSSALPHAFADETIME, EnableObject));
		StartCoroutine(yieldCertainTime(CROSSALPHAFADETIME, GameResult));
	}

	private void EnableObject ()
	{
		StatBarPanel.gameObject.SetActive (false);
		PreparePanel.gameObject.SetActive (false);
		GameInfoPanel.gameObject.SetActive (false);
		GamePanel.gameObject.SetActive (false);
		GameEndPanel.gameObject.SetActive (true);
		RankPanel.gameObject.SetActive (true);
		ButtonPanel.gameObject.SetActive (true);
	}

	private void GameResult ()
	{
		StartCoroutine (crossAlphaFade (GameEndPanel, 1, CROSSALPHAFADETIME, gameEndPanelSlideIn, false));
		StartCoroutine (yieldCertainTime (CROSSALPHAFADETIME, () => {
			BroadcastManager.GetInstance ().BroadCast ("showResult");
		}));

		// Property and rank data are requested only for a logged-in player.
		if (LoginManager.GetInstance ().LoginState) {
			LoginManager.GetInstance ().GetPropertyData ();
			LoginManager.GetInstance ().GetUserRank ();
		}

		StartCoroutine (yieldCertainTime (CROSSALPHAFADETIME * 4, Rank));
	}

	private void Rank ()
	{
		BroadcastManager.GetInstance ().BroadCast ("rankResult");
		BroadcastManager.GetInstance ().BroadCast ("rankShow");
		StartCoroutine (crossAlphaFade (RankPanel, 1, CROSSALPHAFADETIME, rankPanelSlideIn, false));
		StartCoroutine (yieldCertainTime (CROSSALPHAFADETIME * 4, Buttons));
	}

	/// <summary>
	/// 显示主菜单和回放按钮
	/// </summary>
	private void Buttons ()
	{
		BroadcastManager.GetInstance ().BroadCast ("canSlide");
		rankPanelSlideOut ();
		StartCoroutine (crossAlphaFade (EmotionZone, 1, CROSSALPHAFADETIME, emotionPanelMoveIn, false));
		StartCoroutine (crossAlphaFade(ButtonPanel, 1, CROSSALPHAFADETIME, buttonPanelSlideIn, false));
		StartCoroutine(yieldCertainTime(CROSSALPHAFADETIME*2, () => {
			// The share picture gets the summed round scores from PlayerPrefs, counting 0 for any
			// round never stored.
			ShotSharePicture.GetInstance().PKFinished(PlayerPrefs.GetInt("pScore1") + PlayerPrefs.GetInt("pScore2") + PlayerPrefs.GetInt("pScore3"), PlayerPrefs.GetInt("eScore1") + PlayerPrefs.GetInt("eScore2") + PlayerPrefs.GetInt("eScore3"));
		}));
	}

	/// <summary>
	/// Swaps the rank panel out for the emotion panel; SlideEmotionPanel does the reverse.
	/// </summary>
	private void SlideRankPanel (JsonData data)
	{
		rankPanelSlideOut ();
		emotionPanelMoveIn ();
	}

	private void SlideEmotionPanel (JsonData data)
	{
		emotionPanelMoveOut ();
		rankPanelSlideIn ();
	}

	/// <summary>
	/// Sets every panel's images and texts to transparent at once (duration 0) without moving them,
	/// so later fade-ins start from alpha 0.
	/// </summary>
	private void InitAlpha ()
	{
		StartCoroutine (crossAlphaFade (StatBarPanel, 0, 0, null, false));
		StartCoroutine (crossAlphaFade (PreparePanel, 0, 0, null, false));
		StartCoroutine (crossAlphaFade (EmotionZone, 0, 0, null, false));
		StartCoroutine (crossAlphaFade (GameInfoPanel, 0, 0, null, false));
		StartCoroutine (crossAlphaFade (GameEndPanel, 0, 0, null, false));
		StartCoroutine (crossAlphaFade (RankPanel, 0, 0, null, false));
		StartCoroutine (crossAlphaFade (ButtonPanel, 0, 0, null, false));
	}

	private void cleanPlayerPrefs ()
	{
		PlayerPrefs.DeleteKey ("pScore1");
		PlayerPrefs.DeleteKey ("pScore2");
		PlayerPrefs.DeleteKey ("pScore3");
		PlayerPrefs.DeleteKey ("eScore1");
		PlayerPrefs.DeleteKey ("eScore2");
		PlayerPrefs.DeleteKey ("eScore3");
		PlayerPrefs.DeleteKey ("gameName1");
		PlayerPrefs.DeleteKey ("gameName2");
		PlayerPrefs.DeleteKey ("gameName3");
		PlayerPrefs.DeleteKey ("playerName");
		PlayerPrefs.DeleteKey ("enemyName");
		PlayerPrefs.DeleteKey ("enemyguid");
		PlayerPrefs.DeleteKey ("enemyheadimgtype");
		PlayerPrefs.DeleteKey ("enemyheadimguri");
		PlayerPrefs.DeleteKey ("trainID");
	}

	/// <summary>
	/// Panels announce themselves with a role name, and unknown names are ignored. Registering the
	/// same role again replaces the earlier panel.
	/// </summary>
	public void register (string role, RectTransform tf)
	{
		switch (role) {
		case "StatBarPanel":
			StatBarPanel = tf;
			break;
		case "ConnectPanel":
			ConnectPanel = tf;
			break;
		case "PreparePanel":
			PreparePanel = tf;
			break;
		case "GamePanel":
			GamePanel = tf;
			break;
		case "GameInfoPanel":
			GameInfoPanel = tf;
			break;
		case "GameEndPanel":
			GameEndPanel = tf;
			break;
		case "EmotionZone":
			EmotionZone = tf;
			break;
		case "RankPanel":
			RankPanel = tf;
			break;
		case "SpiderPanel":
			SpiderPanel = tf;
			break;
		case "ButtonPanel":
			ButtonPanel = tf;
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// 获取登录玩家信息
	/// </summary>
	private void PlayerInfo ()
	{
		// Uses the logged-in user's data when LoginState is true, and the default user data
		// otherwise.
		string user = PlayerPrefs.GetString ("DefaultUserData");
		if (LoginManager.GetInstance ().LoginState) {
			user = PlayerPrefs.GetString ("UserData");
		}
		logType = 0;

		Utils.print (LogLevel.DEBUG, "UserData: {0}", user);

		if (!string.IsNullOrEmpty (user)) {			
			JsonData data = JsonMapper.ToObject (user);

			string pktoken = PlayerPrefs.GetString ("PKToken");
			string pktarget = PlayerPrefs.GetString ("PKTarget");
			// A PK token without a target means this player started a friend PK first, which also
			// sets friendPK and a 15 s wait; with both set, the PK was started second. Both keys
			// are deleted after reading so the next match does not reuse them.
			if (!string.IsNullOrEmpty (pktoken) && string.IsNullOrEmpty (pktarget)) {
				//先发起
				logType = 1;
				friendPK = true;
				WAITMATCHTIME = 15f;
			} else if (!string.IsNullOrEmpty (pktoken) && !string.IsNullOrEmpty (pktarget)) {
				//后发起
				logType = 2;
			}

			playerInfo ["pktoken"] = pktoken;
			playerInfo ["targetid"] = pktarget;
			playerInfo ["playerid"] = data ["guid"].ToString ();
			playerInfo ["playerinfo"] = new JsonData ();
			playerInfo ["playerinfo"] = data ["info"];
			playerInfo ["playerext"] = new JsonData ();
			playerInfo ["playerext"] ["type"] = "app";
			playerInfo ["playerext"] ["version"] = Global.GetVersion ();
			playerInfo ["playerext"] ["client"] = SystemInfo.deviceModel;
			playerInfo ["playerext"] ["isguest"] = true;
			playerInfo ["playerext"] ["level"] = 1;
			playerInfo ["playerext"] ["ip"] = LoginManager.GetInstance ().user.IP;
			playerInfo ["playerext"] ["location"] = LoginManager.GetInstance ().user.Country + " " +
			LoginManager.GetInstance ().user.Region + " " +
			LoginManager.GetInstance ().user.City;
			playerInfo ["playerext"] ["isp"] = LoginManager.GetInstance ().user.ISP;

			PlayerPrefs.DeleteKey ("PKToken");
			PlayerPrefs.DeleteKey ("PKTarget");
			if (LoginManager.GetInstance ().LoginState) {				
				playerInfo ["playerext"] ["isguest"] = false;
				string propData = PlayerPrefs.GetString ("PropertyData");
				if (!string.IsNullOrEmpty (propData)) {
					JsonData infoData = JsonMapper.ToObject (propData);
					playerInfo ["playerext"] ["prop"] = new JsonData ();
					playerInfo ["playerext"] ["level"] = infoData ["level"];
					playerInfo ["playerext"] ["grade"] = LoginManager.GetInstance ().user.grade;
					// An absent prop key throws inside the try; entries already filled keep their
					// values and the rest stay 0.
					double[] prop = new double[6];
					try {
						prop [0] = Global.convert (infoData ["prop"] ["speed"], 200d);
						prop [1] = Global.convert (infoData ["prop"] ["memory"], 200d);
						prop [2] = Global.convert (infoData ["prop"] ["calc"], 200d);
						prop [3] = Global.convert (infoData ["prop"] ["psolving"], 200d);
						prop [4] = Global.convert (infoData ["prop"] ["flexi"], 200d);
						prop [5] = Global.convert (infoData ["prop"] ["focus"], 200d);
					} catch {
						Debug.LogWarning ("No Such Key");
					}
					playerInfo ["playerext"] ["prop"] ["speed"] = prop [0];
					playerInfo ["playerext"] ["prop"] ["memory"] = prop [1];
					playerInfo ["playerext"] ["prop"] ["calc"] = prop [2];
					playerInfo ["playerext"] ["prop"] ["psolving"] = prop [3];
					playerInfo ["playerext"] ["prop"] ["flexi"] = prop [4];
					playerInfo ["playerext"] ["prop"] ["focus"] = prop [5];
				}
			}
		} else {
			Utils.print (LogLevel.DEBUG, "UserData is empty");
		}
	}

	/// <summary>
	/// 本地玩家主动退出匹配按钮
	/// </summary>
	/// <param name="data">Data.</param>
	private void Exit (JsonData data)
	{
		// Handles the exitMatch popup answer, restoring the time scale first. Result 1 calls
		// AddPhysical(1) and returns to the menu; result 2, offered only in a friend PK, rearms
		// the wait timer.
		if (data != null) {
			Time.timeScale = 1;
			if (!friendPK) {
				if ((int)data ["result"] == 1) {
					PhysicalManager.GetInstance ().AddPhysical (1);
					SceneManager.GetInstance ().ToMenuPageH ();
				}
			} else {
				if ((int)data ["result"] == 1) {
					PhysicalManager.GetInstance ().AddPhysical (1);
					SceneManager.GetInstance ().ToMenuPageH ();
				} else if ((int)data ["result"] == 2) {
					WaitSwitch = true;
					timeInit = Time.time;
				}
			}
		}
	}

	/// <summary>
	/// 断网退出游戏
	/// </summary>
	/// <param name="data">Data.</param>
	private void Disconnect (JsonData data)
	{
		// Answer to the disconnect popup; result 1 calls AddPhysical(1) and returns to the menu.
		if (data != null) {
			Time.timeScale = 1;
			if ((int)data ["result"] == 1) {
				PhysicalManager.GetInstance ().AddPhysical (1);
				SceneManager.GetInstance ().ToMenuPageH ();
			}
		}
	}

	private void PauseExit (JsonData data)
	{
		// Answer to the pause popup; unlike Disconnect, it returns to the menu without calling
		// AddPhysical.
		if (data != null) {
			Time.timeScale = 1;
			if ((int)data ["result"] == 1) {
				SceneManager.GetInstance ().ToMenuPageH ();
			}
		}
	}

	/// <summary>
	/// 初始化数据
	/// </summary>
	/// <param name="round">Round.</param>
	private void Init (int round)
	{
		// Called from both Prepare and GameInfo. It clears the round's answers, counters and
		// accumulators, and resets the stat bar, roll and flash widgets for the given round.
		answers.Clear ();
		localScore = 0;
		remoteScore = 0;
		correctCount = 0;
		wrongCount = 0;
		resptime = 0;
		startTime = 0;
		durationTime = 0;

		localscore = 0;
		remotescore = 0;

		JsonData data = new JsonData ();
		data ["fillAmount"] = 0d;
		data ["isShow"] = false;
		data ["isFlash"] = false;
		data ["roundNumber"] = round.ToString ();
		data ["gameList"] = games;
		data ["nowRound"] = round;

		BroadcastManager.GetInstance ().BroadCast ("setGameList", data);
		BroadcastManager.GetInstance ().BroadCast ("initStatBar");
		BroadcastManager.GetInstance ().BroadCast ("roll", data);
		BroadcastManager.GetInstance ().BroadCast ("setRound", data);
		BroadcastManager.GetInstance ().BroadCast ("showTimeUp", data);
		BroadcastManager.GetInstance ().BroadCast ("showFlashImage", data);
		BroadcastManager.GetInstance ().BroadCast ("resetFrame");
	}

	/// <summary>
	/// 上传游戏数据
	/// </summary>
	private void uploadData ()
	{
		// Builds the per-round upload from the onResult payload and this round's counters. It is
		// sent only when logged in, but always logged.
		JsonData data = new JsonData ();
		data ["mode"] = 1;
		data ["gmid"] = result ["gmid"];
		data ["type"] = type;
		data ["version"] = version;
		data ["level"] = result ["level"];
		data ["questions"] = result ["questions"];
		data ["diffv"] = result ["diffv"];
		data ["index"] = result ["index"];
		data ["avg"] = result ["avg"];

		// When answers serializes to an empty string, one empty entry is added so actions is not
		// empty.
		if (string.IsNullOrEmpty (answers.ToJson ())) {
			answers.Add (new JsonData ());
		}
		data ["actions"] = answers;

		data ["result"] = new JsonData ();
		data ["result"] ["score"] = localScore;
		// No answers gives an average of 0 instead of dividing by zero; for example, resptime 3000
		// over 4 answers gives 750.
		if (correctCount + wrongCount == 0) {
			data ["result"] ["avgResponseTime"] = 0;
		} else {
			data ["result"] ["avgResponseTime"] = ((double)resptime) / (correctCount + wrongCount);
		}
		data ["result"] ["totalCount"] = correctCount + wrongCount;
		data ["result"] ["correctCount"] = correctCount;
		data ["result"] ["wrongCount"] = wrongCount;
		data ["result"] ["timeDuration"] = durationTime;

		if (LoginManager.GetInstance ().LoginState) {
			LoginManager.GetInstance ().UploadData (data);
		}
		Utils.print (LogLevel.DEBUG, "UploadData: {0}", data.ToJson ());
	}

	/// <summary>
	/// 上传pklog
	/// </summary>
	private void sendPkLog ()
	{
		// Totals are the sums of the three stored round scores.
		PKLogData ["type"] = logType.ToString ();
		PKLogData ["peerguid"] = PlayerPrefs.GetString ("enemyguid");
		PKLogData ["selfscore"] = (PlayerPrefs.GetInt ("pScore1") + PlayerPrefs.GetInt ("pScore2") + PlayerPrefs.GetInt ("pScore3")).ToString ();
		PKLogData ["peerscore"] = (PlayerPrefs.GetInt ("eScore1") + PlayerPrefs.GetInt ("eScore2") + PlayerPrefs.GetInt ("eScore3")).ToString ();
		if (LoginManager.GetInstance ().LoginState) {
			LoginManager.GetInstance ().SendPKLog (PKLogData);
		}
		Utils.print (LogLevel.DEBUG, "SendPKLog: {0}", PKLogData.ToJson ());
	}

	#region

	/// <summary>
	/// 获取对战数据
	/// </summary>
	/// <param name="data">Data.</param>
	private void getScoreData (JsonData data)
	{
		// Handles a local answer from the game panel. It is logged for upload and scored like the
		// peer branch of onGameData, then shown and forwarded to the server with the round and
		// score attached. Example: rules.correct 10 with diffv 1.5 adds 15.
		if (data != null) {
			JsonData log = new JsonData ();
			log ["correct"] = data ["correct"];
			log ["rspt"] = data ["resptime"];
			log ["ts"] = data ["timestamp"];
			resptime += (int)data ["resptime"];
			answers.Add (log);

			if ((bool)data ["correct"]) {
				correctCount++;
				localscore += (int)rules ["correct"] * diffv;
			} else {
				wrongCount++;
				localscore = ((localscore += (int)rules ["wrong"] * diffv) > 0) ? localscore : 0;
			}

			localScore = Mathf.FloorToInt (localscore);

			data ["round"] = nowRound;
			data ["score"] = localScore;
			BroadcastManager.GetInstance ().BroadCast ("showPlayerScore", data);

			WebSocketMessage.GetInstance ().sendScoreData (data);
			Utils.print (LogLevel.DEBUG, "localscore: {0},  diffv: {1},  rules: {2}  round: {3}  localScore: {4}", localscore, diffv, rules.ToJson (), nowRound, localScore);
		}
	}

	/// <summary>
	/// 玩家选择游戏类型后发送给服务端
	/// </summary>
	/// <param name="data">Data.</param>
	private void clickReturn (JsonData data)
	{
		// The pick is sent only while the server's round result is still outstanding.
		if (data != null) {
			int round = (int)data ["round"];
			int clickIndex = (int)data ["clickIndex"];
			if (!hasOnResult) {
				JsonData pkgameData = arbitrateData (round, clickIndex);
				WebSocketMessage.GetInstance ().sendArbitrate (pkgameData);
			}
		}
	}

	/// <summary>
	/// 获取本轮所选序号对应的游戏数据
	/// </summary>
	/// <returns>The game data.</returns>
	/// <param name="round">Round.</param>
	/// <param name="index">Index.</param>
	private JsonData arbitrateData (int round, int index)
	{
		// games.games holds nine entries, three per round in order. A 1-based index maps to 0-2 in
		// round 1, 3-5 in round 2 and 6-8 in round 3; for example, round 2 with index 1 gives 1 +
		// 2 = 3. Any other round returns an empty JsonData.
		JsonData gameData = new JsonData ();
		switch (round) {
		case 1:
			gameData = (JsonData)games ["games"] [index - round];
			break;
		case 2:
			gameData = (JsonData)games ["games"] [index + round];
			break;
		case 3:
			gameData = (JsonData)games ["games"] [index + round + 2];
			break;
		}
		return gameData;
	}

	/// <summary>
	/// 获取游戏的序号
	/// </summary>
	/// <returns>The arbitrate result.</returns>
	/// <param name="round">Round.</param>
	/// <param name="gameId">Game identifier.</param>
	private int arbitrateResult (int round, string gameId)
	{
		// The inverse of arbitrateData: it scans the round's three entries and returns the 1-based
		// slot whose gmid matches, or 0 if none does. With duplicate gmids, the last match wins.
		int index = 0;
		switch (round) {
		case 1:
			for (int i = 0; i < 3; i++) {
				if (games ["games"] [i] ["gmid"].ToString ().Equals (gameId)) {
					index = i + 1;
				}
			}
			break;
		case 2:
			for (int i = 0; i < 3; i++) {
				if (games ["games"] [i + 3] ["gmid"].ToString ().Equals (gameId)) {
					index = i + 1;
				}
			}
			break;
		case 3:
			for (int i = 0; i < 3; i++) {
				if (games ["games"] [i + 6] ["gmid"].ToString ().Equals (gameId)) {
					index = i + 1;
				}
			}
			break;
		}
		return index;
	}

	/// <summary>
	/// 获取游戏的type或version
	/// </summary>
	/// <returns>The something.</returns>
	/// <param name="round">Round.</param>
	/// <param name="gameId">Game identifier.</param>
	/// <param name="something">Something.</param>
	private int getsomething (int round, string gameId, string something)
	{
		// Uses the same round blocks as arbitrateResult and returns the named integer field of the
		// matching game, or 0 when none matches.
		int result = 0;
		switch (round) {
		case 1:
			for (int i = 0; i < 3; i++) {
				if (games ["games"] [i] ["gmid"].ToString ().Equals (gameId)) {
					result = (int)games ["games"] [i] [something];
				}
			}
			break;
		case 2:
			for (int i = 0; i < 3; i++) {
				if (games ["games"] [i + 3] ["gmid"].ToString ().Equals (gameId)) {
					result = (int)games ["games"] [i + 3] [something];
				}
			}
			break;
		case 3:
			for (int i = 0; i < 3; i++) {
				if (games ["games"] [i + 6] ["gmid"].ToString ().Equals (gameId)) {
					result = (int)games ["games"] [i + 6] [something];
				}
			}
			break;
		}
		return result;
	}

	/// <summary>
	/// 获取某次游戏的规则
	/// </summary>
	/// <returns>The rules.</returns>
	/// <param name="round">Round.</param>
	/// <param name="gameId">Game identifier.</param>
	private JsonData getRules (int round, string gameId)
	{
		// Same scan, returning the matching game's rules object or an empty JsonData.
		JsonData rule = new JsonData ();
		switch (round) {
		case 1:
			for (int i = 0; i < 3; i++) {
				if (games ["games"] [i] ["gmid"].ToString ().Equals (gameId)) {
					rule = (JsonData)games ["games"] [i] ["rules"];
				}
			}
			break;
		case 2:
			for (int i = 0; i < 3; i++) {
				if (games ["games"] [i + 3] ["gmid"].ToString ().Equals (gameId)) {
					rule = (JsonData)games ["games"] [i + 3] ["rules"];
				}
			}
			break;
		case 3:
			for (int i = 0; i < 3; i++) {
				if (games ["games"] [i + 6] ["gmid"].ToString ().Equals (gameId)) {
					rule = (JsonData)games ["games"] [i + 6] ["rules"];
				}
			}
			break;
		}
		return rule;
	}

	/// <summary>
	/// Rounds outside 1 to 3 store nothing; storeRemoteScore and storeGameName follow the same
	/// rule.
	/// </summary>
	private void storeLocalScore (int round)
	{
		switch (round) {
		case 1:
			PlayerPrefs.SetInt ("pScore1", localScore);
			break;
		case 2:
			PlayerPrefs.SetInt ("pScore2", localScore);
			break;
		case 3:
			PlayerPrefs.SetInt ("pScore3", localScore);
			break;
		}
	}

	private void storeRemoteScore (int round)
	{
		switch (round) {
		case 1:
			PlayerPrefs.SetInt ("eScore1", remoteScore);
			break;
		case 2:
			PlayerPrefs.SetInt ("eScore2", remoteScore);
			break;
		case 3:
			PlayerPrefs.SetInt ("eScore3", remoteScore);
			break;
		}
	}

	private void storeGameName (int round)
	{
		switch (round) {
		case 1:
			PlayerPrefs.SetString ("gameName1", gameName);
			break;
		case 2:
			PlayerPrefs.SetString ("gameName2", gameName);
			break;
		case 3:
			PlayerPrefs.SetString ("gameName3", gameName);
			break;
		}
	}

	#endregion

	/// <summary>
	/// 获取所给RectTransform包含的所有Image和Text
	/// </summary>
	private void getAllImageAndText (RectTransform rt, List<Image> imageList, List<Text> textList)
	{
		// Depth-first walk over all descendants that collects their Image and Text components. rt
		// itself is not included, so callers add it.
		for (int i = 0; i < rt.childCount; i++) {
			RectTransform childRT = rt.GetChild (i).GetComponent<RectTransform> ();
			if (childRT != null) {
				Image childImage = childRT.GetComponent<Image> ();
				Text childText = childRT.GetComponent<Text> ();
				if (childImage != null) {
					imageList.Add (childImage);
				}
				if (childText != null) {
					textList.Add (childText);
				}
			}
			getAllImageAndText (childRT, imageList, textList);
		}
	}

	/// <summary>
	/// 设置所有Image和Text的透明度
	/// </summary>
	private void setAlpha (RectTransform rt, float alpha)
	{
		// Sets alpha directly on the colors of rt and all its descendants, keeping their RGB
		// values.
		List<Image> images = new List<Image> ();
		List<Text> texts = new List<Text> ();
		Image rtimage = rt.GetComponent<Image> ();
		Text rttext = rt.GetComponent<Text> ();
		if (rtimage != null) {
			images.Add (rtimage);
		}
		if (rttext != null) {
			texts.Add (rttext);
		}
		getAllImageAndText (rt, images, texts);
		foreach (Image image in images) {
			image.color = new Color (image.color.r, image.color.g, image.color.b, alpha);
		}
		foreach (Text text in texts) {
			text.color = new Color (text.color.r, text.color.g, text.color.b, alpha);
		}
	}

	/// <summary>
	/// 淡入淡出
	/// </summary>
	private IEnumerator crossAlphaFade (RectTransform rt, float finalAlpha, float duration, CallBack call, bool isOut)
	{
		// Collects the graphics of rt and its descendants. For a fade-in (isOut false), the
		// callback runs first, so the panel is moved into place and then fades in. For a fade-out,
		// it runs after duration seconds, so the panel fades before being moved away.
		List<Image> images = new List<Image> ();
		List<Text> texts = new List<Text> ();
		Image rtimage = rt.GetComponent<Image> ();
		Text rttext = rt.GetComponent<Text> ();
		if (rtimage != null) {
			images.Add (rtimage);
		}
		if (rttext != null) {
			texts.Add (rttext);
		}
		getAllImageAndText (rt, images, texts);
		if (!isOut && call != null) {
			call ();
		}
		foreach (Image image in images) {
			image.CrossFadeAlpha (finalAlpha, duration, false);
		}
		foreach (Text text in texts) {
			text.CrossFadeAlpha (finalAlpha, duration, false);
		}
		if (isOut) {
			yield return new WaitForSeconds (duration);
			if (call != null) {
				call ();
			}
		}
	}

	/// <summary>
	/// 延迟执行回掉
	/// </summary>
	/// <returns>The certain time.</returns>
	/// <param name="time">延时时间.</param>
	/// <param name="callback">结束回掉.</param>
	private IEnumerator yieldCertainTime (float time, CallBack callback)
	{
		// Waits in scaled time, so a timeScale of 0 holds the callback back.
		yield return new WaitForSeconds (time);
		if (callback != null) {
			callback ();
		}
	}

	/// <summary>
	/// 游戏roll效果
	/// </summary>
	private IEnumerator roundRoll (float time, CallBack callback)
	{
		// The first roll waits 1 s and later ones 0.5 s. The fill then grows by Time.deltaTime /
		// time each frame and is broadcast until it passes 1; with ROLLTIME 5 this takes about 5 s
		// before the callback runs.
		if (isFirstRoll) {
			isFirstRoll = false;
			yield return new WaitForSeconds (1f);
		} else {
			yield return new WaitForSeconds (0.5f);
		}
		JsonData rollData = new JsonData ();
		float delta = 0f;
		while (delta <= 1f) {
			delta += 1f / time * Time.deltaTime;
			rollData ["fillAmount"] = (double)delta;
			BroadcastManager.GetInstance ().BroadCast ("roll", rollData);
			yield return null;
		}

		if (callback != null) {
			callback ();
		}
	}

	/// <summary>
	/// 倒计时计时并发送
	/// </summary>
	private IEnumerator timeCountDown (int countDownTime, CallBack callback, bool waitLastSecond)
	{
		JsonData timeData = new JsonData ();
		// Broadcasts each second from countDownTime down to 0. With waitLastSecond false there is
		// no wait after 0, so a count of 20 fires after 20 s; with true, it fires one second
		// later.
		for (int i = countDownTime; i >= 0; i--) {
			timeData ["time"] = i;
			BroadcastManager.GetInstance ().BroadCast ("showTime", timeData);
			if (!waitLastSecond) {
				if (i != 0) {
					yield return new WaitForSeconds (1f);
				}
			} else {
				yield return new WaitForSeconds (1f);
			}
		}

		if (callback != null) {
			callback ();
		}
	}

	private void statBarSlideIn ()
	{
		// Positions are measured from the parent's center. Example: a parent height of 1920 and a
		// bar height of 120 give y 900, putting the bar's top at the parent's top edge; slide-out
		// gives 1020, just above it.
		StatBarPanel.localPosition = new Vector3 (0, (parenttran.rect.height - StatBarPanel.rect.height) / 2, 0);
	}

	private void statBarSlideOut ()
	{
		StatBarPanel.localPosition = new Vector3 (0, (parenttran.rect.height + StatBarPanel.rect.height) / 2, 0);
	}

	private void spiderSlideIn ()
	{
		SpiderPanel.scaleTo (0.2f, 1f, false);
	}

	private void spiderSlideOut ()
	{
		// Collapsing the scale to zero hides the spider panel at once.
		SpiderPanel.localScale = Vector3.zero;
	}

	private void preparePanelSlideIn ()
	{
		// Sits directly below the stat bar; sliding out moves it one parent width to the left.
		PreparePanel.localPosition = new Vector3 (0, (parenttran.rect.height - PreparePanel.rect.height) / 2 - StatBarPanel.rect.height, 0);
	}

	private void preparePanelSlideOut ()
	{
		PreparePanel.localPosition = new Vector3 (-parenttran.rect.width, (parenttran.rect.height - PreparePanel.rect.height) / 2 - StatBarPanel.rect.height, 0);
	}

	private void gamePanelSlideIn ()
	{
		// The game and info panels align their bottom with the parent's bottom and slide out below
		// it.
		GamePanel.localPosition = new Vector3 (0, -(parenttran.rect.height - GamePanel.rect.height) / 2, 0);
	}

	private void gamePanelSlideOut ()
	{
		GamePanel.localPosition = new Vector3 (0, -(parenttran.rect.height + GamePanel.rect.height) / 2, 0);
	}

	private void gameInfoPanelSlideIn ()
	{
		GameInfoPanel.localPosition = new Vector3 (0, -(parenttran.rect.height - GameInfoPanel.rect.height) / 2, 0);
	}

	private void gameInfoPanelSlideOut ()
	{
		GameInfoPanel.localPosition = new Vector3 (0, -(parenttran.rect.height + GameInfoPanel.rect.height) / 2, 0);
	}

	private void gameEndPanelSlideIn ()
	{
		GameEndPanel.localPosition = new Vector3 (0, 0, 0);
	}

	private void emotionPanelSlideIn ()
	{
		// The emotion panel sits near the bottom, raised by a fraction of Screen.height; sliding
		// out puts it one screen width to the right.
		EmotionZone.localPosition = new Vector3 (0, -(parenttran.rect.height - EmotionZone.rect.height) / 2 + Screen.height * 0.03f, 0);
	}

	private void emotionPanelSlideOut ()
	{
		EmotionZone.localPosition = new Vector3 (Screen.width, -(parenttran.rect.height - EmotionZone.rect.height) / 2 + Screen.height * 0.11f, 0);
	}

	private void emotionPanelMoveIn ()
	{
		EmotionZone.localPositionTo (0.2f, new Vector3 (0, -(parenttran.rect.height - EmotionZone.rect.height) / 2 + Screen.height * 0.11f, 0), false);
	}

	private void emotionPanelMoveOut ()
	{
		EmotionZone.localPositionTo (0.2f, new Vector3 (Screen.width, -(parenttran.rect.height - EmotionZone.rect.height) / 2 + Screen.height * 0.11f, 0), false);
	}

	private void rankPanelSlideIn ()
	{
		RankPanel.localPositionTo (0.2f, new Vector3 (0, -(parenttran.rect.height - RankPanel.rect.height) / 2 + Screen.height * 0.11f, 0), false);
	}

	private void rankPanelSlideOut ()
	{
		RankPanel.localPositionTo (0.2f, new Vector3 (-Screen.width, -(parenttran.rect.height - RankPanel.rect.height) / 2 + Screen.height * 0.11f, 0), false);
	}

	private void buttonPanelSlideIn ()
	{
		ButtonPanel.localPositionTo (0.2f, new Vector3 (0, -(parenttran.rect.height - ButtonPanel.rect.height) / 2, 0), false);
	}

	/// <summary>
	/// Parameterless callback type used by the delay, fade, roll and countdown coroutines.
	/// </summary>
	private delegate void CallBack ();
}
