using LitJson;

/// <summary>
/// 当前用户信息：account, profile, device, location and settings of the signed-in user
/// (LoginManager.user). The Get* methods take the server's replies; a key the reply lacks keeps the
/// value held.
/// </summary>
public class UserInfoClass
{
	// 账号
	public string guid = string.Empty;
	public string username = string.Empty;
	public string password = string.Empty;
	public string ensureword = string.Empty;
	public string newpassword = string.Empty;
	public string accesstoken = string.Empty;
	public string invitecode = string.Empty;
	public string wechatopenid = string.Empty;
	public string wechattoken = string.Empty;
	public string qqopenid = string.Empty;
	public string qqtoken = string.Empty;
	public string weiboopenid = string.Empty;
	public string weibotoken = string.Empty;

	// 资料
	public string nickname = string.Empty;
	public string headimguri = string.Empty;
	public string gender = string.Empty;
	public string age = string.Empty;
	public int birthday;
	public string education = string.Empty;
	public string profession = string.Empty;
	public string mobile = string.Empty;

	// 设备与位置（IP）
	public string devicetoken = string.Empty;
	public string devicetype = string.Empty;
	public string appversion = string.Empty;
	public string IP = string.Empty;
	public string Country = string.Empty;
	public string Area = string.Empty;
	public string Region = string.Empty;
	public string City = string.Empty;
	public string County = string.Empty;
	public string ISP = string.Empty;

	// 等级与排名：-1 until the server has answered
	public int gradenumber = -1;
	public string grade = string.Empty;
	public int rank = -1;

	// 设置
	public bool vibration = false;
	public bool sound = true;
	public bool music = false;
	public bool physicalnotification = false;
	public int physical = 6;
	public string recovertime = string.Empty;

	/// <summary>
	/// signin / userinfo reply: {guid, username, invitecode, level, grade, info{nickname, headimguri, ...}}
	/// </summary>
	public void GetUserInfomation (JsonData data)
	{
		if (data == null)
			return;
		guid = Utils.getKeyValue (data, "guid", guid);
		username = Utils.getKeyValue (data, "username", username);
		invitecode = Utils.getKeyValue (data, "invitecode", invitecode);
		gradenumber = Utils.getKeyValue (data, "level", gradenumber);
		grade = Utils.getKeyValue (data, "grade", grade);

		if (!data.Keys.Contains ("info") || data ["info"] == null)
			return;
		JsonData info = data ["info"];
		nickname = Utils.getKeyValue (info, "nickname", nickname);
		headimguri = Utils.getKeyValue (info, "headimguri", headimguri);
		gender = Utils.getKeyValue (info, "gender", gender);
		// age is a string on the server, but a number reads as well
		if (info.Keys.Contains ("age") && info ["age"] != null)
			age = info ["age"].ToString ();
		birthday = Utils.getKeyValue (info, "birthday", birthday);
		education = Utils.getKeyValue (info, "education", education);
		profession = Utils.getKeyValue (info, "profession", profession);
		mobile = Utils.getKeyValue (info, "mobile", mobile);
	}

	/// <summary>
	/// getuserprop reply: {level, lid, grade, prop{...}, recent[...]}; the abilities stay in PlayerPrefs "PropertyData".
	/// </summary>
	public void GetUserProperty (JsonData data)
	{
		if (data == null)
			return;
		gradenumber = Utils.getKeyValue (data, "level", gradenumber);
		grade = Utils.getKeyValue (data, "grade", grade);
	}

	/// <summary>
	/// The settings object stored under "settings": {vibration, sound, music, physical, physicalnotification, recovertime}
	/// </summary>
	public void GetUserSetting (JsonData data)
	{
		if (data == null)
			return;
		vibration = Utils.getKeyValue (data, "vibration", vibration);
		sound = Utils.getKeyValue (data, "sound", sound);
		music = Utils.getKeyValue (data, "music", music);
		physical = Utils.getKeyValue (data, "physical", physical);
		physicalnotification = Utils.getKeyValue (data, "physicalnotification", physicalnotification);
		recovertime = Utils.getKeyValue (data, "recovertime", recovertime);
	}
}
