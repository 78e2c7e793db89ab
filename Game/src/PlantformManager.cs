/*
 * Tracks whether WeChat and QQ are installed. Both flags start true in Awake and change only when
 * PlantformInstalled receives a non-empty JSON message. Each "wechat" or "qq" key that is present
 * updates its flag and broadcasts the new value.
 */
using UnityEngine;
using System;
using LitJson;

public class PlantformManager : MonoBehaviour
{
	private static PlantformManager _instance;

	private bool wechatinstalled;
	private bool qqinstalled;

	public static PlantformManager GetInstance() {
		return _instance;
	}

	public bool WechatPlantform {
		get {
			return wechatinstalled;
		}
	}

	public bool QQPlantform {
		get {
			return qqinstalled;
		}
	}

	void Awake ()
	{
		_instance = this;
		qqinstalled = true;
		wechatinstalled = true;
	}

	void PlantformInstalled(string msg)
	{
		Utils.print(LogLevel.DEBUG, "\tPlantformInstalled: {0}", msg);
		if (!string.IsNullOrEmpty(msg))
		{
			JsonData data = JsonMapper.ToObject(msg);
			if (data.Keys.Contains("wechat"))
			{
				wechatinstalled = (bool)data["wechat"];
				BroadcastManager.GetInstance().BroadCast("WeChatInstalled", wechatinstalled);
			}
			if (data.Keys.Contains("qq"))
			{
				qqinstalled = (bool)data["qq"];
				BroadcastManager.GetInstance().BroadCast("QQInstalled", qqinstalled);
			}
		}
	}
	
}
