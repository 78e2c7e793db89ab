using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using LitJson;

public enum LogLevel
{
	DEBUG,
	INFO,
	WARNING,
	EXCEPTION
}

/// <summary>
/// 工具：log, lenient JSON reads, request tokens and StreamingAssets files.
/// </summary>
public static class Utils
{
	private static long token;

	// string.Format when args are given, else the text as it is
	public static void print(LogLevel level, string fmt, params object[] args)
	{
		string text = "[" + level + "] " + (args == null || args.Length == 0 ? fmt : string.Format(fmt, args));
		switch (level)
		{
		case LogLevel.WARNING:
			Debug.LogWarning(text);
			break;
		case LogLevel.EXCEPTION:
			Debug.LogError(text);
			break;
		default:
			Debug.Log(text);
			break;
		}
	}

	public static void debug(string fmt, params object[] args)
	{
		print(LogLevel.DEBUG, fmt, args);
	}

	public static void error(string msg)
	{
		print(LogLevel.EXCEPTION, msg);
	}

	/// <summary>
	/// data[key] as T; defaultvalue when the key is missing, null or does not convert.
	/// </summary>
	public static T getKeyValue<T>(JsonData data, string key, T defaultvalue)
	{
		if (data == null || !data.IsObject || !data.ContainsKey(key) || data[key] == null)
			return defaultvalue;
		JsonData v = data[key];
		if (typeof(T) == typeof(string))
			return (T)(object)(v.IsString ? (string)v : v.ToJson());
		object o;
		if (v.IsString)
			o = (string)v;
		else if (v.IsBoolean)
			o = (bool)v;
		else if (v.IsInt)
			o = (int)v;
		else if (v.IsLong)
			o = (long)v;
		else if (v.IsDouble)
			o = (double)v;
		else
			return defaultvalue;
		try
		{
			return (T)Convert.ChangeType(o, typeof(T), CultureInfo.InvariantCulture);
		}
		catch (Exception)
		{
			return defaultvalue;
		}
	}

	// A fresh token for each answered request
	public static long getToken()
	{
		return ++token;
	}

	public static JsonData JSONToJsonData(string json)
	{
		return JsonMapper.ToObject(json);
	}

	public static void readStreamingAssets(string path, out string text)
	{
#if UNITY_ANDROID && !UNITY_EDITOR
		WWW www = new WWW(path);
		while (!www.isDone) { }
		text = www.text;
#else
		text = File.ReadAllText(path);
#endif
	}
}
