/*
 * Wraps the game's server requests for uploads, PK records, scores, questions, rooms and training
 * suggestions. Each public method builds its request and starts a coroutine that makes one APITool
 * call and yields a single frame. Results come back through a matching callback, which parses the
 * reply as JSON. When "error" is 0 the callback broadcasts result["result"] through
 * BroadcastManager under a fixed event name; otherwise it shows a popup. The username comes from
 * LoginManager's current user, so these calls need a logged-in user.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class PKAPIManager : MonoBehaviour {
	private static PKAPIManager _instance;

	/// <summary>
	/// The instance is set only here, so GetInstance returns null until this component has woken,
	/// and a later instance replaces an earlier one.
	/// </summary>
	void Awake () {
		_instance = this;
	}

	public static PKAPIManager GetInstance() {
		return _instance;
	}

	void UploadDataCallback(string data, long token)
	{
		JsonData result = JsonMapper.ToObject(data);
		// An "error" of zero means success and nothing more is done; any other value shows the
		// failure popup keyed "UploadData".
		if((int)result["error"]==0) {
		} else {
			PopupManager.GetInstance().PopupMessage("UploadData", "数据上传失败");
		}
	}

	public void UploadData(JsonData uploaddata) {
		StartCoroutine(DoUploadData(uploaddata));
	}

	public IEnumerator DoUploadData(JsonData uploaddata) {
		APITool.GetInstance().Uploaddata(LoginManager.GetInstance().user.username, uploaddata, UploadDataCallback);
		yield return null;
	}

	void SendPKLogCallback(string data, long token)
	{
		JsonData result = JsonMapper.ToObject(data);
		if((int)result["error"]==0) {
		} else {
			PopupManager.GetInstance().PopupMessage("SendPKLog", "战绩上传失败");
		}
	}
	
	public void SendPKLog(JsonData pklogdata) {
		// Writes the current user's username and guid into the caller's own JsonData before
		// sending, so the caller sees these fields added.
		pklogdata["username"] = LoginManager.GetInstance().user.username;
		pklogdata["selfguid"] = LoginManager.GetInstance().user.guid;
		StartCoroutine(DoSendPKLog(pklogdata));
	}
	
	public IEnumerator DoSendPKLog(JsonData pklogdata) {
		APITool.GetInstance().SendPKLog(pklogdata, SendPKLogCallback);
		yield return null;
	}

	void GetPKSummaryCallback(string data, long token)
	{
		JsonData result = JsonMapper.ToObject(data);
		Utils.print(LogLevel.DEBUG, "GetPKSummary:{0}", data);
		if((int)result["error"]==0) {
			// Listeners registered for "PKData" receive only the result["result"] node, not the
			// error field.
			BroadcastManager.GetInstance().BroadCast("PKData", result["result"]);
		} else {
			PopupManager.GetInstance().PopupMessage("GetPKSummary", "获取战绩失败");
		}
	}
	
	public void GetPKSummary() {
		JsonData data = new JsonData();
		data["username"] = LoginManager.GetInstance().user.username;
		// The query window runs from Global.GetWeekStartTime to Global.ComTime. GetPKChallenge and
		// GetPKChallengeCount build the same three fields and differ only in the APITool call and
		// the event they broadcast.
		data["begintime"] = Global.GetWeekStartTime();

        data["endtime"] = Global.ComTime();
        StartCoroutine(DoGetPKSummary(data));
	}
	
	public IEnumerator DoGetPKSummary(JsonData pksummarydata) {
		APITool.GetInstance().GetPKSummary(pksummarydata, GetPKSummaryCallback);
		yield return null;
	}

	void GetPKChallengeCallback(string data, long token)
	{
		JsonData result = JsonMapper.ToObject(data);
		Utils.print(LogLevel.DEBUG, "GetPKChallenge:{0}", data);
		if((int)result["error"]==0) {
			BroadcastManager.GetInstance().BroadCast("ChallengerPKData", result["result"]);
		} else {
			PopupManager.GetInstance().PopupMessage("GetPKChallenge", "获取战绩失败");
		}
	}
	
	public void GetPKChallenge() {
		JsonData data = new JsonData();
		data["username"] = LoginManager.GetInstance().user.username;
		data["begintime"] = Global.GetWeekStartTime();
		data["endtime"] = Global.ComTime();
		StartCoroutine(DoGetPKChallenge(data));
	}
	
	public IEnumerator DoGetPKChallenge(JsonData pksummarydata) {
		APITool.GetInstance().GetPKChallenge(pksummarydata, GetPKChallengeCallback);
		yield return null;
	}

	void GetPKChallengeCountCallback(string data, long token)
	{
		JsonData result = JsonMapper.ToObject(data);
		Utils.print(LogLevel.DEBUG, "GetPKChallengeCount:{0}", data);
		if((int)result["error"]==0) {
				BroadcastManager.GetInstance().BroadCast("PKChallengeCount", result["result"]);
		} else {
			PopupManager.GetInstance().PopupMessage("GetPKChallengeCount", "获取战绩失败");
		}
	}
	
	public void GetPKChallengeCount() {
		JsonData data = new JsonData();
		data["username"] = LoginManager.GetInstance().user.username;
		data["begintime"] = Global.GetWeekStartTime();
		data["endtime"] = Global.ComTime();
		StartCoroutine(DoGetPKChallengeCount(data));
	}
	
	public IEnumerator DoGetPKChallengeCount(JsonData pksummarydata) {
		APITool.GetInstance().GetPKChallengeCount(pksummarydata, GetPKChallengeCountCallback);
		yield return null;
	}

	void GetMaxScoreCallback(string data, long token)
	{
		JsonData result = JsonMapper.ToObject(data);
		if((int)result["error"]==0) {
			BroadcastManager.GetInstance().BroadCast("GetMaxScore", result["result"]);
		} else {
			PopupManager.GetInstance().PopupMessage("GettingMaxScore", "数据获取失败");
		}
	}
	
	public void GetMaxScore(string gmid) {
		StartCoroutine(DoGetMaxScore(gmid));
	}
	
	public IEnumerator DoGetMaxScore(string gmid) {
		APITool.GetInstance().GetMaxScore(LoginManager.GetInstance().user.username, gmid, GetMaxScoreCallback);
		yield return null;
	}

	void GetQuestionCallback(string data, long token)
	{
		JsonData result = JsonMapper.ToObject(data);
		Utils.print(LogLevel.DEBUG, "获取训练题目：{0}", data);
		if((int)result["error"]==0) {
			BroadcastManager.GetInstance().BroadCast("GetQuestion", result["result"]);
		} else {
			PopupManager.GetInstance().PopupMessage("GettingQuestion", "数据获取失败");
		}
	}
	
	public void GetQuestion(string gmid, int level) {
		StartCoroutine(DoGetQuestion(gmid, level));
	}
	
	public IEnumerator DoGetQuestion(string gmid, int level) {
		APITool.GetInstance().GetQuestion(LoginManager.GetInstance().user.username, gmid, level, GetQuestionCallback);
		yield return null;
	}

	/// <summary>
	/// This overload hands the caller's callback straight to APITool, so the reply skips
	/// GetQuestionCallback's broadcast and failure popup. The caller must parse the raw string
	/// itself.
	/// </summary>
	public void GetQuestion(string gmid, int level, APITool.DataCallback callback) {
		StartCoroutine(DoGetQuestion(gmid, level, callback));
	}

	public IEnumerator DoGetQuestion(string gmid, int level, APITool.DataCallback callback) {
		APITool.GetInstance().GetQuestion(LoginManager.GetInstance().user.username, gmid, level, callback);
		yield return null;
	}
	
	void GetPKRoomCallback(string data, long token)
	{
		Utils.print(LogLevel.INFO, "获取PKRoom：{0}", data);
		// The default room callback only logs and parses the reply; callers that need the room
		// data use the overload that takes a callback.
		JsonData result = JsonMapper.ToObject(data);
	}
	
	public void GetPKRoom() {
		StartCoroutine(DoGetPKRoom());
	}
	
	public IEnumerator DoGetPKRoom() {
		APITool.GetInstance().GetPKRoom(LoginManager.GetInstance().user.username, GetPKRoomCallback);
		yield return null;
	}

	public void GetPKRoom(APITool.DataCallback callback) {
		StartCoroutine(DoGetPKRoom(callback));
	}
	
	public IEnumerator DoGetPKRoom(APITool.DataCallback callback) {
		APITool.GetInstance().GetPKRoom(LoginManager.GetInstance().user.username, callback);
		yield return null;
	}

	void GetTrainingSuggestionCallback(string data, long token)
	{
		JsonData result = JsonMapper.ToObject(data);
		Utils.print(LogLevel.DEBUG, "GetTrainingSuggestion：{0}", data);
		if((int)result["error"]==0) 
		{
			// Stores the whole result as JSON under "SuggestGames" so GetTrainingSuggestion can
			// reuse it later the same day.
			PlayerPrefs.SetString("SuggestGames", result["result"].ToJson());
			BroadcastManager.GetInstance().BroadCast("SuggestGames", result["result"]);
		} else {
			PopupManager.GetInstance().PopupMessage("GetTrainingSuggestion", "获取游戏信息失败");
		}
	}

	public void GetTrainingSuggestion() {
		// A stored result whose "timestamp" passes Global.IsTimeToday is broadcast directly, with
		// no request. A missing key or an older timestamp triggers a fresh fetch, and its callback
		// refreshes the cache. For example, a result cached yesterday fails the check and is
		// fetched again.
		if (PlayerPrefs.HasKey("SuggestGames"))
		{
			JsonData temp = JsonMapper.ToObject(PlayerPrefs.GetString("SuggestGames"));
			if (!Global.IsTimeToday((long)temp["timestamp"])) 
			{
				StartCoroutine(GetTrainingSuggestionFromAPI());
			}
			else
				BroadcastManager.GetInstance().BroadCast("SuggestGames", temp);
		}
		else
			StartCoroutine(GetTrainingSuggestionFromAPI());
	}
	
	public IEnumerator GetTrainingSuggestionFromAPI() {
		APITool.GetInstance().GetTrainingSuggestion(LoginManager.GetInstance().user.username, "app", GetTrainingSuggestionCallback);
		yield return null;
	}
}
