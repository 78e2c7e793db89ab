// gmid -> game class (StreamingAssets/GameList.txt holds the list itself):
// 1001 ClickNumberInOrder, 1002 ClickNumberInverseOrder, 1003 MemoryMatrix, 1004 RotateMemoryMatrix (2D),
// 1005 RotateMemoryMatrix (3D), 1006 ColorCount, 1007 NumberCompare, 1008 RPSTask, 1009 NumberOrder,
// 1010 Arithmetic, 1011 EasyCalculate, 1012 Arrow, 1013 HappyGlasses, 1014 Kite, 1015 TrueColor,
// 1016 DontStepWhite, 1017 NomCat, 1018 TrafficLight, 1019 EquationCompare, 1020 RotateBallController,
// 1021 ShootArrow, 1022 ShakeMe, 1023 CountFish, 1024 CatchButterfly, 1025 ClickAddition, 1026 OneBack,
// 1027 UniqueSymbols, 1028 FruitController, 1029 ClockController, 1032 DoubleJuggle, 1033 FlipCard, 1034 Okey,
// 1035 FoodLover
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using LitJson;

/// <summary>
/// 全局工具：screen units, time, strings, the game list and the six abilities.
/// </summary>
public static class Global
{
	/// <summary>
	/// 能力类型：a game's "type" and the suggestion's "suggest" are these flags (1 &lt;&lt; ability index).
	/// </summary>
	[Flags]
	public enum GameType
	{
		speed = 1,
		memory = 2,
		calc = 4,
		psolving = 8,
		flexi = 16,
		focus = 32
	}

	public enum BuildTarget
	{
		Debug,
		Release
	}

	// Debug talks to the dev. hosts
	public static BuildTarget Target = BuildTarget.Debug;

	public static Dictionary<string, JsonData> GameList = new Dictionary<string, JsonData>();

	public static Dictionary<GameType, string> GameTypeName = new Dictionary<GameType, string>()
	{
		{ GameType.speed, "速度" },
		{ GameType.memory, "记忆力" },
		{ GameType.calc, "计算" },
		{ GameType.psolving, "解决问题" },
		{ GameType.flexi, "精准度" },
		{ GameType.focus, "注意力" }
	};

	// The spider chart's axes: speed, focus, flexi, psolving, calc, memory
	public static string[] PropertyList = { "速度", "注意力", "精准度", "解决问题", "计算", "记忆力" };

	// Sizes are laid out for a screen 360 dp wide
	public static float dp2px(float dp)
	{
		return dp * Screen.width / 360f;
	}

	public static Sprite LoadSprite(string path)
	{
		return Resources.Load<Sprite>(path);
	}

	// Milliseconds since the Unix epoch
	public static long ComTime()
	{
		return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
	}

	static DateTime ToLocal(long ms)
	{
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(ms).ToLocalTime();
	}

	static long ToMs(DateTime t)
	{
		return (long)(t.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
	}

	/// <summary>
	/// Reads a number (or numeric text) as the type of defaultvalue; null or non-numeric gives defaultvalue.
	/// </summary>
	public static T convert<T>(JsonData v, T defaultvalue)
	{
		double d;
		if (v == null)
			return defaultvalue;
		if (v.IsInt)
			d = (int)v;
		else if (v.IsLong)
			d = (long)v;
		else if (v.IsDouble)
			d = (double)v;
		else if (!v.IsString || !double.TryParse((string)v, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
			return defaultvalue;
		return (T)Convert.ChangeType(d, typeof(T), CultureInfo.InvariantCulture);
	}

	// Lists are stored as text separated by ';' (the form of PassVisualSearchController's fixed answers)
	public static string ArrayToString<T>(List<T> list)
	{
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < list.Count; i++)
		{
			if (i > 0)
				sb.Append(';');
			sb.Append(list[i]);
		}
		return sb.ToString();
	}

	public static List<string> StringToArray(string str)
	{
		if (string.IsNullOrEmpty(str))
			return new List<string>();
		return new List<string>(str.Split(';'));
	}

	public static List<int> StringArrayToIntArray(List<string> list)
	{
		List<int> ret = new List<int>();
		foreach (string s in list)
			ret.Add(int.Parse(s));
		return ret;
	}

	// Turns \uXXXX escapes left in text into the characters
	public static string StringToUTF32(string str)
	{
		if (string.IsNullOrEmpty(str))
			return str;
		return Regex.Replace(str, @"\\u([0-9a-fA-F]{4})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
	}

	// Display length: a wide (non-ASCII) character counts 2, others 1
	public static int CalculateStringLength(string str)
	{
		int len = 0;
		foreach (char c in str)
			len += c > 127 ? 2 : 1;
		return len;
	}

	// Cuts to len display units (see CalculateStringLength) and marks the cut with "..."
	public static string CutString(string str, int len)
	{
		if (string.IsNullOrEmpty(str) || CalculateStringLength(str) <= len)
			return str;
		StringBuilder sb = new StringBuilder();
		int cur = 0;
		foreach (char c in str)
		{
			cur += c > 127 ? 2 : 1;
			if (cur > len)
				break;
			sb.Append(c);
		}
		return sb.Append("...").ToString();
	}

	// Lines the text takes at fontSize px in width px: a wide character is fontSize wide, others half
	public static int CalculateStringLines(string text, float fontSize, float width)
	{
		int lines = 0;
		foreach (string line in text.Split('\n'))
		{
			float w = CalculateStringLength(line) * fontSize / 2f;
			lines += width > 0 ? Mathf.Max(1, Mathf.CeilToInt(w / width)) : 1;
		}
		return lines;
	}

	// A message time: "HH:mm" today, "昨天 HH:mm" yesterday, else with the date
	public static string ConvertTime(long ms)
	{
		DateTime t = ToLocal(ms);
		DateTime today = DateTime.Now.Date;
		if (t.Date == today)
			return t.ToString("HH:mm");
		if (t.Date == today.AddDays(-1))
			return "昨天 " + t.ToString("HH:mm");
		if (t.Year == today.Year)
			return t.ToString("M月d日 HH:mm");
		return t.ToString("yyyy年M月d日 HH:mm");
	}

	// How long ago the time (ms) was
	public static string TimeDiff(long ms)
	{
		TimeSpan d = DateTime.Now - ToLocal(ms);
		if (d.TotalMinutes < 1)
			return "刚刚";
		if (d.TotalHours < 1)
			return (int)d.TotalMinutes + "分钟前";
		if (d.TotalDays < 1)
			return (int)d.TotalHours + "小时前";
		return (int)d.TotalDays + "天前";
	}

	public static bool IsTimeToday(long ms)
	{
		return ToLocal(ms).Date == DateTime.Now.Date;
	}

	// Monday 00:00 of this week, local time, in ms
	public static long GetWeekStartTime()
	{
		DateTime today = DateTime.Now.Date;
		return ToMs(today.AddDays(-(((int)today.DayOfWeek + 6) % 7)));
	}

	// count different numbers from 0..total-1 in random order
	public static List<int> CreatRandomList(int total, int count)
	{
		List<int> all = new List<int>();
		for (int i = 0; i < total; i++)
			all.Add(i);
		List<int> ret = new List<int>();
		for (int i = 0; i < count && all.Count > 0; i++)
		{
			int index = UnityEngine.Random.Range(0, all.Count);
			ret.Add(all[index]);
			all.RemoveAt(index);
		}
		return ret;
	}

	// Nickname filter: drops characters outside the basic plane (emoji) and control characters
	public static string Filter(string str)
	{
		if (string.IsNullOrEmpty(str))
			return str;
		StringBuilder sb = new StringBuilder();
		foreach (char c in str)
		{
			if (!char.IsSurrogate(c) && !char.IsControl(c))
				sb.Append(c);
		}
		return sb.ToString().Trim();
	}

	/// <summary>
	/// The "games" result: {"games":[{gmid, name, type, rules:{correct, wrong}}]}, kept by gmid.
	/// </summary>
	public static void UpdateGameList(JsonData data)
	{
		GameList.Clear();
		for (int i = 0; i < data["games"].Count; i++)
		{
			GameList[data["games"][i]["gmid"].ToString()] = data["games"][i];
		}
	}

	public static string getGameName(string gmid)
	{
		JsonData game;
		if (gmid != null && GameList.TryGetValue(gmid, out game))
			return game["name"].ToString();
		return string.Empty;
	}

	// Display names of the abilities set in type
	public static List<string> GetGameTypeList(int type)
	{
		List<string> list = new List<string>();
		foreach (KeyValuePair<GameType, string> kv in GameTypeName)
		{
			if ((type & (int)kv.Key) != 0)
				list.Add(kv.Value);
		}
		return list;
	}

	public static string GetGameTypeName(int type)
	{
		return string.Join("、", GetGameTypeList(type).ToArray());
	}

	public static Color GetPropertyColor(string property)
	{
		switch (property)
		{
		case "速度":
			return new Color32(255, 170, 45, 255);
		case "注意力":
			return new Color32(110, 200, 90, 255);
		case "精准度":
			return new Color32(60, 190, 230, 255);
		case "解决问题":
			return new Color32(160, 120, 230, 255);
		case "计算":
			return new Color32(255, 120, 160, 255);
		case "记忆力":
			return new Color32(80, 140, 240, 255);
		}
		return new Color32(154, 154, 154, 255);
	}

	// What a share needs from the last match (totals of the 3 rounds) and the last training
	public static JsonData getShareInfo()
	{
		JsonData data = new JsonData();
		data["enemyguid"] = PlayerPrefs.GetString("enemyguid");
		data["playertotalscore"] = PlayerPrefs.GetInt("pScore1") + PlayerPrefs.GetInt("pScore2") + PlayerPrefs.GetInt("pScore3");
		data["enemytotalscore"] = PlayerPrefs.GetInt("eScore1") + PlayerPrefs.GetInt("eScore2") + PlayerPrefs.GetInt("eScore3");
		data["trainscore"] = PlayerPrefs.GetInt("trainscore");
		data["trainaveragetime"] = (double)PlayerPrefs.GetFloat("trainaveragetime");
		data["traincorrectpercentage"] = (double)PlayerPrefs.GetFloat("traincorrectpercentage");
		data["trainid"] = PlayerPrefs.GetString("trainid");
		return data;
	}

	public static string getSystemName()
	{
#if UNITY_ANDROID
		return "Android";
#elif UNITY_IOS
		return "iOS";
#else
		return Environment.OSVersion.Platform.ToString();
#endif
	}

	public static string GetVersion()
	{
		return "1.0.0";
	}
}
