/*
 * Wraps many server requests behind one persistent Unity component that posts forms and hands back
 * the raw response text. Each public request method first checks that a host is set. It then packs
 * its arguments into a JsonData and passes it to a private method that starts a coroutine for its
 * APIType. The coroutine builds the URL from apiMap and the host, turns the JsonData into a form
 * that also carries the stored access token and client version, and waits for the reply. Replies
 * go to the per-call DataCallback, while network errors and timeouts go to the one shared error
 * callback. A successful login stores the returned access token, which every later request
 * carries, so login has to finish before the requests that need it.
 */
using UnityEngine;
using System.Collections;
using System;
using LitJson;
using System.Collections.Generic;

public class APITool : MonoBehaviour {

	/// <summary>
	/// Receives the error text from failed or timed-out requests. There is only one slot, so
	/// setting it through this field or SetErrorCallback replaces any earlier handler. While it is
	/// null, failures are dropped without notice.
	/// </summary>
	public ErrorCallback _error_callback = null;

	/// <summary>
	/// Gets the raw response body as text and a long token. The private methods of this class pass
	/// Utils.getToken() as that token, not the value given to StartThread.
	/// </summary>
	public delegate void DataCallback(string data, long token);
	public delegate void ErrorCallback(string error);

	/// <summary>
	/// Seconds of scaled frame time that Process waits for a reply before giving up. It is read
	/// again on every frame of the wait, so a change through TimeOut also affects requests already
	/// in flight.
	/// </summary>
	private float timeout = 6.0f;

	/// <summary>
	/// Maps each APIType to the path segment put after "/api/", or to a whole URL when the value
	/// begins with "http". Process reads it with the indexer, so a type with no entry throws
	/// instead of sending.
	/// </summary>
	private Dictionary<APIType, string> apiMap = new Dictionary<APIType, string>();

	/// <summary>
	/// Host name without a scheme, because Process adds the scheme and, in debug builds, a "dev."
	/// prefix. While it is the empty string, every public request method returns without sending
	/// and without calling either callback.
	/// </summary>
	[SerializeField]
	private string _host = string.Empty;
	/// <summary>
	/// Access token sent as the "accesstoken" field of every request. It starts empty and changes
	/// only on a successful Login reply or through SetCookie.
	/// </summary>
	private string _cookie = string.Empty;

    /// <summary>
    /// Numbered request kinds. Awake gives each value from 1 to 52 an entry in apiMap, and any new
    /// value needs its own entry there before it can be sent.
    /// </summary>
    public enum APIType
    { 
        Login = 1,
        Logout = 2,
        Register = 3,
        Hasuser = 4,
        Searchuser = 5,

        Getinvitecode = 6, 
        Searchuserbycode = 7, 
        Requestfriendbycode = 8, 

        Userinfo = 9,
        Updateuserinfo = 10,
        Updateuserpwd = 11,
        Resetuserpwd = 12,
        Userproperty = 13,

        Messagedata = 14,
        Updatemessage = 15,
        Cleanmessage = 16,

        Frienddata = 17,
        Removefriend = 18,
        Requestfriend = 19,
        Approvefriend = 20,
          
        Ranklist = 21,
        PersonalRank = 22,
        Requestfriendpk = 23,
          
        Uploaddata = 24,

        Sendpklog = 25,
        Getpksummary = 26,
        Getpkchallenge = 27,
        Getpkchallengecount = 28,

        Maxscore = 29,
        Getquestion = 30,

		Getusersettings = 31,
		Setusersettings = 32,

		Levelinfo = 33,

		Gameinfo = 34,
		Gamestatistic = 35,

		Getuserprop = 36,

		Oauthwechat = 37,
		Oauthqq = 38,
		Oauthweibo = 39,

		Pushnotification = 40,

		CreatShare = 41,

		PKRoom = 42,

		CheckVersion = 43,

		Gettips = 44,
		Getsharetips = 45,

		Gettrainingsuggestion = 46,

		Getsurveylist = 47,
		Submitsurvey = 48,

		Push = 49,

		Uploadassessmentdata = 50,

		Getuserinboxmsg = 51,
		Senduserinboxmsg = 52,
	}

	/// <summary>
	/// Runs once when the component loads: it keeps the object across scene loads, makes this the
	/// instance GetInstance returns, and fills apiMap. Dictionary.Add throws on a repeated key, so
	/// each type may be added only once. A second copy of the component would fill its own map and
	/// become the instance GetInstance returns.
	/// </summary>
	void Awake() {
		DontDestroyOnLoad(this);
		_instance = this;
		apiMap.Add(APIType.Register, "signup");
		apiMap.Add(APIType.Login, "signin");
		apiMap.Add(APIType.Logout, "signout");
		apiMap.Add(APIType.Hasuser, "hasuser");
		apiMap.Add(APIType.Searchuser, "searchuserone");

		apiMap.Add(APIType.Getinvitecode, "getinvitecode");
		apiMap.Add(APIType.Searchuserbycode, "searchuserbycode");
		apiMap.Add(APIType.Requestfriendbycode, "requestfriendbycode");

		apiMap.Add(APIType.Userinfo, "userinfo");
		apiMap.Add(APIType.Updateuserinfo, "updateuserinfo");
		apiMap.Add(APIType.Updateuserpwd, "updateuserpwd");
		apiMap.Add(APIType.Resetuserpwd, "resetuserpwd");
		apiMap.Add(APIType.Userproperty, "userproperty");

		apiMap.Add(APIType.Messagedata, "messages");
		apiMap.Add(APIType.Updatemessage, "updatemessage");
		apiMap.Add(APIType.Cleanmessage, "cleanmessage");

		apiMap.Add(APIType.Frienddata, "friends");
		apiMap.Add(APIType.Removefriend, "removefriend");
		apiMap.Add(APIType.Requestfriend, "requestfriend");
		apiMap.Add(APIType.Approvefriend, "approvefriend");

		apiMap.Add(APIType.Ranklist, "ranklist");
		apiMap.Add(APIType.PersonalRank, "rank");
		apiMap.Add(APIType.Requestfriendpk, "requestfriendpk");

		apiMap.Add(APIType.Uploaddata, "uploaddata");
			
		//Log
		apiMap.Add(APIType.Sendpklog, "sendpklog");
		apiMap.Add(APIType.Getpksummary, "getpksummary");
		apiMap.Add(APIType.Getpkchallenge, "getpkchallenge");
		apiMap.Add(APIType.Getpkchallengecount, "getpkchallengecount");

		apiMap.Add(APIType.Maxscore, "maxscore");
		apiMap.Add(APIType.Getquestion, "getquestion");

		//settings
		apiMap.Add(APIType.Getusersettings, "getusersettings");
		apiMap.Add(APIType.Setusersettings, "setusersettings");

		//level
		apiMap.Add(APIType.Levelinfo, "levelinfo");

		//game
		apiMap.Add(APIType.Gameinfo, "games");
		apiMap.Add(APIType.Gamestatistic, "gamerank");

		//props
		apiMap.Add(APIType.Getuserprop, "getuserprop");

		apiMap.Add(APIType.Oauthwechat, "oauthwechat");
		apiMap.Add(APIType.Oauthqq, "oauthqq");
		apiMap.Add(APIType.Oauthweibo, "oauthweibo");

		// This value is a whole URL, so Process sends to it as it stands and ignores the host. The
		// Pushnotification method still refuses to send while the host is empty.
		apiMap.Add(APIType.Pushnotification,"http://push.service.velbenix.example/brainpk");

		apiMap.Add(APIType.CreatShare, "createshare");

		apiMap.Add(APIType.PKRoom, "pkroom");

		//common
		apiMap.Add(APIType.CheckVersion, "checkversion");

		//tips
		apiMap.Add(APIType.Gettips, "gettips");
		apiMap.Add(APIType.Getsharetips, "getsharetips");

		//trainingsuggestion
		apiMap.Add(APIType.Gettrainingsuggestion, "gettrainingsuggestion");

		//survey
		apiMap.Add(APIType.Getsurveylist, "getsurveylist");
        apiMap.Add(APIType.Submitsurvey, "submitsurvey");


		apiMap.Add(APIType.Push, "notify");

		apiMap.Add(APIType.Uploadassessmentdata, "uploadassessmentdata");

		//chat
		apiMap.Add(APIType.Getuserinboxmsg, "getuserinboxmsg");
		apiMap.Add(APIType.Senduserinboxmsg, "senduserinboxmsg");
	}

	public void SetErrorCallback(ErrorCallback callback) {
		_error_callback = callback;
	}

	/// <summary>
	/// This is the only way network errors and timeouts leave Process, and nothing happens when no
	/// handler is set.
	/// </summary>
	private void onError(string error) {
		if (_error_callback != null) {
			_error_callback(error);
		}
	}

	/// <summary>
	/// Set in Awake, so GetInstance returns null until an APITool has woken, and returns the latest
	/// one if there are several.
	/// </summary>
	private static APITool _instance = null;

	public static APITool GetInstance() {
		return _instance;
	}

	/// <summary>
	/// Write-only setter for the wait limit, in seconds of scaled time.
	/// </summary>
	public float TimeOut {
		set { timeout = value; }
	}

	/// <summary>
	/// Sends the credentials as "username" and "password" fields. On a reply whose "error" is 0,
	/// LoginAPI stores the returned token before calling back, so requests started inside the
	/// callback already carry it.
	/// </summary>
	public void Login(string username, string password, DataCallback callback) {
		// Every public request method opens with this same guard. Nothing is sent and neither
		// callback runs, so a caller waiting for a reply gets no signal.
		if(isEmptyHost()){
			return;
		}
		JsonData logindata = new JsonData();
		logindata["username"] = username;
		logindata["password"] = password;
		LoginAPI(logindata, callback);
	}

	/// <summary>
	/// Sends only the username. The reply does not clear the stored access token.
	/// </summary>
	public void Logout(string username, DataCallback callback) {
		if(isEmptyHost()){
			return;
		}
		JsonData data = new JsonData();
		data["username"] =  username;
		LogoutAPI(data, callback);
	}

	/// <summary>
	/// The caller's JsonData is sent as it is: each top-level key becomes one form field holding
	/// that value's ToString text.
	/// </summary>
	public void Register(JsonData data,  DataCallback callback) {
		if(isEmptyHost()){
			return;
		}
		RegisterAPI(data, callback);
	}

	public void Hasuser(string username,DataCallback callback) {

		if(isEmptyHost()){
			return;
		}

		JsonData data = new JsonData();
		data["username"] = username;
		HasuserAPI(data, callback);
	}

	/// <summary>
	/// The name being searched for goes under the "name" key, beside the caller's own username.
	/// </summary>
	public void Searchuser(string username, string friendname, DataCallback callback) {

		if(isEmptyHost()){
			return;
		}

		JsonData data = new JsonData();
		data["username"]  = username;
		data["name"] = friendname;

		SearchuserAPI(data, callback);
	}

	public void GetInviteCode(string username, DataCallback callback) {

		if(isEmptyHost()){
			return;
		}

		JsonData data = new JsonData();
		data["username"]  = username;

		GetInviteCodeAPI(data, callback);
	}

	public void SearchUserByCode(string username, string friendcode, DataCallback callback) {

		if(isEmptyHost()){
			return;
		}

		JsonData data = new JsonData();
		data["username"]  = username;
		data["code"] = friendcode;

		SearchUserByCodeAPI(data, callback);
	}

	/// <summary>
	/// Same fields as SearchUserByCode, sent to the requestfriendbycode path instead.
	/// </summary>
	public void RequestFriendByCode(string username, string friendcode, DataCallback callback) {

		if(isEmptyHost()){
			return;
		}

		JsonData data = new JsonData();
		data["username"]  = username;
		data["code"] = friendcode;

		RequestFriendByCodeAPI(data, callback);
	}

	public void Updateuserinfo(JsonData data, DataCallback callback) {

		if(isEmptyHost()){
			return;
		}

		UpdateuserinfoAPI(data, callback);
	}

	public void Updateuserpwd(string username, string password, string newpassword, DataCallback callback) {

		if(isEmptyHost()){
			return;
		}

		JsonData data = new JsonData();
		data["username"]  = username;
		data["password"] = password;
		data["newpassword"] = newpassword;

		UpdateuserpwdAPI(data, callback);
	}

	public void Resetuserpwd(string username, DataCallback callback) {

		if(isEmptyHost()){
			return;
		}

		JsonData data = new JsonData();
		data["username"]  = username;

		ResetuserpwdAPI(data, callback);
	}

	public void Userinfo(string username, DataCallback callback) {

		if(isEmptyHost()){
			return;
		}

		JsonData data = new JsonData();
		data["username"]  = username;

		UserinfoAPI(data, callback);
	}

	public void Userproperty(string username, DataCallback callback) {
		if(isEmptyHost()){
			return;
		}
		JsonData data = new JsonData();
		data["username"]  = username;

		UserpropertyAPI(data, callback);
	}

	/// <summary>
	/// Unlike Frienddata, this signature puts the callback before offset and limit. The numbers
	/// stay ints in the JsonData and become text only when the form is built.
	/// </summary>
	public void Messagedata(string username, DataCallback callback, int offset, int limit){

		if(isEmptyHost()){
			return;
		}

		JsonData data = new JsonData();
		data["username"] = username;
		data["offset"] = offset;
		data["limit"] = limit;

		MessagedataAPI(data, callback);
	}

	public void Updatemessage(JsonData data, DataCallback callback){

		if(isEmptyHost()){
			return;
		}

		UpdatemessageAPI(data, callback);
	}

	public void Cleanmessage(JsonData data, DataCallback callback){

		if(isEmptyHost()){
			return;
		}

		CleanmessageAPI(data, callback);
	}

	/// <summary>
	/// Same paging fields as Messagedata, but here offset and limit come before the callback.
	/// </summary>
	public void Frienddata(string username, int offset, int limit, DataCallback callback){

		if(isEmptyHost()){
			return;
		}

		JsonData data = new JsonData();
		data["username"] = username;
		data["offset"] = offset;
		data["limit"] = limit;

		FrienddataAPI(data, callback);
	}

	public void Removefriend(string username, string friendguid, DataCallback callback){

		if(isEmptyHost()){
			return;
		}

		JsonData data = new JsonData();

		data["username"] = username;
		// The friend is named by the "friend_guid" key here and in Requestfriend, Approvefriend
		// and Requestfriendpk.
		data["friend_guid"] = friendguid;
		
		RemovefriendAPI(data, callback);
	}

	public void Requestfriend(string username, string friendguid, DataCallback callback){

		if(isEmptyHost()){
			return;
		}

		JsonData data = new JsonData();

		data["username"] = username;
		data["friend_guid"] = friendguid;

		RequestfriendAPI(data, callback);

	}

	public void Approvefriend(string username, string friendguid, DataCallback callback){

		if(isEmptyHost()){
			return;
		}

		JsonData data = new JsonData();

		data["username"] = username;
		data["friend_guid"] = friendguid;
		
		ApprovefriendAPI(data, callback);

	}

	/// <summary>
	/// The dir argument goes under the "sort" key. Like count, it reaches the server as the text of
	/// the int.
	/// </summary>
	public void Ranklist(string username, string guid, int count, int dir, DataCallback callback){

		if(isEmptyHost()){
			return;
		}

		JsonData data = new JsonData();
		
		data["username"] = username;
		data["guid"] = guid;
		data["count"] = count;
		data["sort"] = dir;
		
		RanklistAPI(data, callback);
	}

	/// <summary>
	/// Sends to APIType.PersonalRank, whose path in apiMap is "rank".
	/// </summary>
	public void PresonalRank(string username, string guid, DataCallback callback){

		if(isEmptyHost()){
			return;
		}

		JsonData data = new JsonData();
		
		data["username"] = username;
		data["guid"] = guid;
		
		PresonalRankAPI(data, callback);
	}

	public void Requestfriendpk(string username, string friendguid, string pktoken, DataCallback callback){

		if(isEmptyHost()){
			return;
		}

		JsonData data = new JsonData();

		data["username"] = username;
		data["friend_guid"] = friendguid;
		// Sent as an ordinary form field; it does not pass through the long token argument of
		// StartThread.
		data["pktoken"] = pktoken;

		RequestfriendpkAPI(data, callback);
	}

	//upload sample data to server
	public void Uploaddata(string username, JsonData uploaddata, DataCallback callback){

		if(isEmptyHost()){
			return;
		}

		JsonData data = new JsonData();

		data["username"] = username;
		// ToJson turns the whole payload into one string field. Hashtable2Form writes each
		// top-level value with ToString, which for a LitJson object or array is not its JSON text.
		data["json"] = uploaddata.ToJson();
			
		UploaddataAPI(data, callback);
	}

	//upload assessment data to server
	public void UploadAssessmentData(string username, JsonData uploaddata, DataCallback callback){

		if(isEmptyHost()){
			return;
		}

		JsonData data = new JsonData();

		data["username"] = username;
		// Same packing as Uploaddata, sent to the assessment path.
		data["json"] = uploaddata.ToJson();

		UploadAssessmentDataAPI(data, callback);
	}

	/// <summary>
	/// The PK log methods send the caller's JsonData unchanged, so its top-level keys are exactly
	/// the form fields sent, beside the token and version.
	/// </summary>
	public void SendPKLog(JsonData pklogdata, DataCallback callback){

		if(isEmptyHost()){
			return;
		}

		SendPKLogAPI(pklogdata, callback);
	}

	public void GetPKSummary(JsonData pklogdata, DataCallback callback){
		
		if(isEmptyHost()){
			return;
		}

		GetPKSummaryAPI(pklogdata, callback);
	}

	public void GetPKChallenge(JsonData pklogdata, DataCallback callback){
		
		if(isEmptyHost()){
			return;
		}

		GetPKChallengeAPI(pklogdata, callback);
	}

	public void GetPKChallengeCount(JsonData pklogdata, DataCallback callback){
		
		if(isEmptyHost()){
			return;
		}

		GetPKChallengeCountAPI(pklogdata, callback);
	}

	public void GetMaxScore(string username, string gmid, DataCallback callback) {

		if(isEmptyHost()){
			return;
		}

		JsonData data = new JsonData();
		data["username"] = username;
		data["gmid"] = gmid;
		
		GetMaxScoreAPI(data, callback);
	}

	public void GetQuestion(string username, string gmid, int level, DataCallback callback) {

		if(isEmptyHost()){
			return;
		}

		JsonData data = new JsonData();
		data["username"] = username;
		data["gmid"] = gmid;
		// Turned to text here; Hashtable2Form would do the same with the int, so the form is the
		// same either way.
		data["level"] = level.ToString();

		GetQuestionAPI(data, callback);
	}

	public void Getusersettings(string username, string key, DataCallback callback)
	{
		if(isEmptyHost()){
			return;
		}

		JsonData data = new JsonData();
		data["username"] = username;
		data["key"] = key;

		GetusersettingsAPI(data,callback);
	}

	public void Setusersettings(string username, string key, JsonData settings, DataCallback callback)
	{
		if(isEmptyHost()){
			return;
		}
		
		JsonData data = new JsonData();
		
		data["username"] = username;
		data["key"] = key;
		// Stored as JSON text under "data" for the same reason as the "json" field in Uploaddata.
		data["data"] = settings.ToJson();
		
		SetusersettingsAPI(data, callback);
	}

	public void Levelinfo(string username, DataCallback callback) {
		
		if(isEmptyHost()){
			return;
		}

		JsonData data = new JsonData();
		data["username"] = username;

		LevelinfoAPI(data, callback);
	}

	public void Gameinfo(string username, DataCallback callback){
		if(isEmptyHost()){
			return;
		}

		JsonData data = new JsonData();
		data["username"] = username;
		
		GameinfoAPI(data, callback);
	}

	//game statistic
	public void GameRank(JsonData data, DataCallback callback){
		
		if(isEmptyHost()){
			return;
		}

		// GameRank sends under APIType.Gamestatistic, whose path is "gamerank".
		GameRankAPI(data, callback);
	}

	public void Getuserprop(string username, DataCallback callback){
		if(isEmptyHost()){
			return;
		}
		
		JsonData data = new JsonData();
		data["username"] = username;

		GetuserpropAPI(data, callback);
	}

	public void Oauthwechat(JsonData data, DataCallback callback){
		if(isEmptyHost()){
			return;
		}

		OauthwechatAPI(data, callback);
	}

	public void Oauthqq(JsonData data, DataCallback callback){
		if(isEmptyHost()){
			return;
		}
		
		OauthqqAPI(data, callback);
	}

	public void Oauthweibo(JsonData data, DataCallback callback){
		if(isEmptyHost()){
			return;
		}
		
		OauthweiboAPI(data, callback);
	}

	/// <summary>
	/// Guarded by the host check even though its mapped URL never uses the host.
	/// </summary>
	public void Pushnotification(JsonData data, DataCallback callback){
		if(isEmptyHost()){
			return;
		}
		
		PushnotificationAPI(data, callback);
	}

	public void CreatShare(JsonData data, DataCallback callback){
		if(isEmptyHost()){
			return;
		}
		
		CreatShareAPI(data, callback);
	}

	//公共人机PK房间 获取
	public void GetPKRoom(string username, DataCallback callback){
		if(isEmptyHost()){
			return;
		}
		
		JsonData data = new JsonData();
		data["username"] = username;

		GetPKRoomAPI(data, callback);
	}

	/// <summary>
	/// Sends an empty JsonData, so the form carries only the access token and version fields.
	/// </summary>
	public void CheckVersion(DataCallback callback) {
		if(isEmptyHost()){
			return;
		}
		
		JsonData data = new JsonData();

		CheckVersionAPI(data, callback);	
	}

	public void GetTips(DataCallback callback) {
		if(isEmptyHost()){
			return;
		}
		
		JsonData data = new JsonData();
		
		GetTipsAPI(data, callback);	
	}

	public void GetShareTips(DataCallback callback) {
		if(isEmptyHost()){
			return;
		}
		
		JsonData data = new JsonData();
		
		GetShareTipsAPI(data, callback);	
	}

	public void GetTrainingSuggestion(string username,string type, DataCallback callback) {
		if(isEmptyHost()){
			return;
		}
		JsonData data =  new JsonData();
		data["username"] = username;
		data["type"] = type;

		GetTrainingSuggestionAPI(data, callback);
	}

	public void GetSurveyList(DataCallback callback) {
		if(isEmptyHost()){
			return;
		}
		JsonData data = new JsonData();

		GetSurveyListAPI(data,callback);
	}

	public void SubmitSurvey(JsonData data, DataCallback callback) {
		if(isEmptyHost()){
			return;
		}
		
		SubmitSurveyAPI(data,callback);
	}

	/// <summary>
	/// Push uses the "notify" path on the host, unlike Pushnotification, which has its own whole
	/// URL.
	/// </summary>
	public void Push(JsonData data, DataCallback callback) {
		if(isEmptyHost()){
			return;
		}
		
		PushAPI(data,callback);
	}

	public void GetUserInboxMsg(JsonData data, DataCallback callback) {
		if(isEmptyHost()){
			return;
		}

		GetUserInboxMsgAPI(data,callback);
	}

	public void SendUserInboxMsg(JsonData data, DataCallback callback) {
		if(isEmptyHost()){
			return;
		}

		SendUserInboxMsgAPI(data,callback);
	}

	public string GetHost() {
		return _host;
	}

	public void SetHost(string host) {
		_host = host;
	}

	/// <summary>
	/// Only the exact empty string counts as no host.
	/// </summary>
	private bool isEmptyHost() {
		if (_host == string.Empty) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Replaces the token sent with later requests. A request already started keeps the form it
	/// built when its coroutine began.
	/// </summary>
	public void SetCookie(string cookie) {
		_cookie = cookie;
	}

	public string GetCookie() {
		return _cookie;
	}

	/// <summary>
	/// Reads the reply's "error" field as an int before calling back, so the caller's callback runs
	/// only if that read succeeds. When the error is 0, result.accesstoken replaces _cookie. Other
	/// codes leave it as it was, and the callback gets the raw text either way.
	/// </summary>
	private void LoginAPI(JsonData data, DataCallback callback) {
		StartThread(APIType.Login, _host, data, 0, delegate(string rc, long t) {
			JsonData jd = Utils.JSONToJsonData(rc);
			int error = (int)jd["error"];
			if (error == 0)
			{
				_cookie = (string)jd["result"]["accesstoken"];
				Utils.print(LogLevel.DEBUG, "accesstoken received");
			}
			if(callback != null) callback(rc, Utils.getToken());
		});
	}
	
	/// <summary>
	/// The other private request methods follow this one pattern. Each starts the coroutine with
	/// the host and a token of 0, then passes the raw text to the caller's callback with
	/// Utils.getToken() in place of the returned token.
	/// </summary>
	private void LogoutAPI(JsonData data, DataCallback callback) {
		StartThread(APIType.Logout, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
		});
	}
	
	private void RegisterAPI(JsonData data, DataCallback callback) {
		StartThread(APIType.Register, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
		});
	}
	
	private void HasuserAPI(JsonData data, DataCallback callback) {
		StartThread(APIType.Hasuser, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
		});
	}
	
	private void SearchuserAPI(JsonData data, DataCallback callback) {
		StartThread(APIType.Searchuser, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
		});
	}

	private void SearchUserByCodeAPI(JsonData data, DataCallback callback) {
		StartThread(APIType.Searchuserbycode, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
		});
	}

	private void GetInviteCodeAPI(JsonData data, DataCallback callback) {
		StartThread(APIType.Getinvitecode, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
		});
	}

	private void RequestFriendByCodeAPI(JsonData data, DataCallback callback) {
		
		StartThread(APIType.Requestfriendbycode, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
		});
	}
	
	private void UserinfoAPI(JsonData data, DataCallback callback) {
		StartThread(APIType.Userinfo, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
		});
	}
	
	private void UpdateuserinfoAPI(JsonData data, DataCallback callback) {
		StartThread(APIType.Updateuserinfo, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
		});
	}
	
	private void UpdateuserpwdAPI(JsonData data, DataCallback callback) {
		StartThread(APIType.Updateuserpwd, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
		});
	}
	
	private void ResetuserpwdAPI(JsonData data, DataCallback callback) {
		StartThread(APIType.Resetuserpwd, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
		});
	}
	
	private void UserpropertyAPI(JsonData data, DataCallback callback) {
		StartThread(APIType.Userproperty, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
		});
	}

	private void MessagedataAPI(JsonData data, DataCallback callback){
		StartThread(APIType.Messagedata, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
		});
	}

	private void UpdatemessageAPI(JsonData data, DataCallback callback){
		StartThread(APIType.Updatemessage, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
		});
	}

	private void CleanmessageAPI(JsonData data, DataCallback callback){
		StartThread(APIType.Cleanmessage, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
		});
	}

	private void FrienddataAPI(JsonData data, DataCallback callback){
		StartThread(APIType.Frienddata, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
		});
	}

	private void RemovefriendAPI(JsonData data, DataCallback callback){
		StartThread(APIType.Removefriend, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
		});
	}

	private void RequestfriendAPI(JsonData data, DataCallback callback){
		StartThread(APIType.Requestfriend, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
		});
	}

	private void ApprovefriendAPI(JsonData data, DataCallback callback){
		StartThread(APIType.Approvefriend, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
		});
	}

	private void RanklistAPI(JsonData data, DataCallback callback){
		StartThread(APIType.Ranklist, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
		});
	}

	private void PresonalRankAPI(JsonData data, DataCallback callback){
		StartThread(APIType.PersonalRank, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
		});
	}
	
	private void RequestfriendpkAPI(JsonData data, DataCallback callback){
		StartThread(APIType.Requestfriendpk, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
		});
	}

	private void UploaddataAPI(JsonData data, DataCallback callback){
		StartThread(APIType.Uploaddata, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
		});
	}

	private void UploadAssessmentDataAPI(JsonData data, DataCallback callback){
		StartThread(APIType.Uploadassessmentdata, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
		});
	}

	private void SendPKLogAPI(JsonData data, DataCallback callback){
		StartThread(APIType.Sendpklog, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
		});
	}

	private void GetPKSummaryAPI(JsonData data, DataCallback callback){
		StartThread(APIType.Getpksummary, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
		});
	}

	private void GetPKChallengeAPI(JsonData data, DataCallback callback){
		StartThread(APIType.Getpkchallenge, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
		});
	}

	private void GetPKChallengeCountAPI(JsonData data, DataCallback callback){
		StartThread(APIType.Getpkchallengecount, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
		});
	}
	
	private void GetMaxScoreAPI(JsonData data, DataCallback callback){
		StartThread(APIType.Maxscore, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
		});

	}
	
	private void GetQuestionAPI(JsonData data, DataCallback callback){
		StartThread(APIType.Getquestion, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
         });
	}
	
	private void GetusersettingsAPI(JsonData data, DataCallback callback){
		StartThread(APIType.Getusersettings, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
         });
	}

    private void SetusersettingsAPI(JsonData data, DataCallback callback){
		StartThread(APIType.Setusersettings, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
         });
	}

	private void LevelinfoAPI(JsonData data, DataCallback callback){
		StartThread(APIType.Levelinfo, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
         });
	}

	private void GameinfoAPI(JsonData data, DataCallback callback){
		StartThread(APIType.Gameinfo, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
         });
	}

	private void GameRankAPI(JsonData data, DataCallback callback){
		StartThread(APIType.Gamestatistic, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
         });
	}

	private void GetuserpropAPI(JsonData data, DataCallback callback){
		StartThread(APIType.Getuserprop, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
         });
	}

	private void OauthwechatAPI(JsonData data, DataCallback callback){
		StartThread(APIType.Oauthwechat, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
         });
	}

	private void OauthqqAPI(JsonData data, DataCallback callback){
		StartThread(APIType.Oauthqq, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
         });
	}

	private void OauthweiboAPI(JsonData data, DataCallback callback){
		StartThread(APIType.Oauthweibo, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
         });
	}

	private void PushnotificationAPI(JsonData data, DataCallback callback){
		StartThread(APIType.Pushnotification, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
         });
	}

	private void CreatShareAPI(JsonData data, DataCallback callback){
		StartThread(APIType.CreatShare, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
         });
	}

	private void GetPKRoomAPI(JsonData data, DataCallback callback){
		StartThread(APIType.PKRoom, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
         });
	}

	private void CheckVersionAPI(JsonData data, DataCallback callback){

		StartThread(APIType.CheckVersion, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
		});
	}

	private void GetTipsAPI(JsonData data, DataCallback callback){
		
		StartThread(APIType.Gettips, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
		});
	}

	private void GetShareTipsAPI(JsonData data, DataCallback callback){
		
		StartThread(APIType.Getsharetips, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
		});
	}

	private void GetTrainingSuggestionAPI(JsonData data, DataCallback callback){
		StartThread(APIType.Gettrainingsuggestion, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
		});
	}

	private void GetSurveyListAPI(JsonData data, DataCallback callback){
		StartThread(APIType.Getsurveylist, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
		});
	}

	private void SubmitSurveyAPI(JsonData data, DataCallback callback){
		StartThread(APIType.Submitsurvey, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
		});
	}

	private void PushAPI(JsonData data, DataCallback callback){
		StartThread(APIType.Push, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
		});
	}

	private void GetUserInboxMsgAPI(JsonData data, DataCallback callback){
		StartThread(APIType.Getuserinboxmsg, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
		});
	}

	private void SendUserInboxMsgAPI(JsonData data, DataCallback callback){
		StartThread(APIType.Senduserinboxmsg, _host, data, 0, delegate(string rc, long t) {
			if(callback != null) callback(rc, Utils.getToken());
		});
	}

	/// <summary>
	/// No thread is made. The request runs as a Unity coroutine on this component, so it advances
	/// once per frame on the main thread and stops if the GameObject is deactivated or destroyed.
	/// StartCoroutine runs Process at once up to its first yield, so the URL and form are built
	/// during this call.
	/// </summary>
	public void StartThread(APIType type, string uri, JsonData data, long token, DataCallback callback) {
		StartCoroutine(Process(type, uri, data,  token, callback));
	}

	/// <summary>
	/// Builds the POST body: the stored access token and Global.GetVersion() first, then one field
	/// per top-level key of data. Keys are not checked, so a data key named "accesstoken" or
	/// "version" adds a second field of that name rather than replacing the first.
	/// </summary>
	private WWWForm Hashtable2Form(JsonData data) {
		WWWForm form = new WWWForm();
		form.AddField("accesstoken", _cookie);
		form.AddField("version", Global.GetVersion());
		// data must be an object-typed JsonData or a fresh empty one. LitJson will not list keys
		// for an array or a plain value, while an empty one yields none.
		foreach (string key in data.Keys) {
			form.AddField(key, data[key].ToString());
		}
		return form;
	}
	
	/// <summary>
	/// Sends one request and waits on it frame by frame. It ends in exactly one of three ways: the
	/// error handler gets the request's error, the callback gets the reply, or the error handler
	/// gets "timeout".
	/// </summary>
	public IEnumerator Process(APIType type, string uri, JsonData data, long token, DataCallback callback) {
		
		string url = string.Empty;
		// A mapped value that begins with "http", in any case, is used whole. Otherwise the build
		// target picks the scheme and prefix around the host and path. A target other than Debug
		// or Release leaves url empty.
		if(apiMap[type].ToLower().StartsWith("http")){
			url = apiMap[type];
		}else if (Global.Target == Global.BuildTarget.Debug) {
			url = "http://dev." + uri + "/api/" + apiMap[type];
		} else if (Global.Target == Global.BuildTarget.Release) {
			url = "https://" + uri + "/api/" + apiMap[type];
		}
		Utils.print (LogLevel.DEBUG, "{0} -> {1}", url, type);
		WWWForm form = Hashtable2Form (data);
		// Passing a form makes WWW send a POST. The request starts here and is polled in the loop
		// below.
		WWW www = new WWW (url, form);

		float t = 0.0f;
		// Adds each frame's scaled Time.deltaTime until the reply is done or more than timeout
		// seconds have passed. With timeout 6 at 60 frames a second and time scale 1, that is
		// about 360 frames. At time scale 0 the count does not advance.
		while (t <= timeout && !www.isDone) {
			t = t + Time.deltaTime;
			yield return null;
		}
		// The error is checked before completion, so a failed request reaches only the error
		// handler and its DataCallback is never called.
		if (www.error!=null){
			onError(www.error);
			yield break;
		}
		// Still not done at this point means the wait ran out, which is reported as "timeout"
		// through the same error handler.
		if (www.isDone) {
			if (callback != null) {
				// Hands back the token given to StartThread. Every request method in this class
				// passes 0 and ignores it.
				callback (www.text, token);
				Utils.print (LogLevel.DEBUG, "APIText : {0}", www.text);
			}
		} else {
			Debug.LogWarning("Http Error: timeout");
			onError("timeout");
			yield break;
		}
	}
}
