/*
 * Two-tab bar for the message screen. SetSelect colors the chosen tab's text orange-red and the
 * others gray, and shows only the chosen tab's image. While logged in, a tap selects the tab and
 * broadcasts ChangeMessageStyle with style 0 or 1. While logged out, the first tab broadcasts the
 * default message data saved in preferences, and the second opens a login popup.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class MessageTitleBar : MonoBehaviour 
{
	public Text[] statetexts;
	public Image[] stateimages;
	public int state;//0为all 1为just chat
	
	private static MessageTitleBar _instance;
	public static MessageTitleBar GetInstance()
	{
		return _instance;
	}
	
	void Awake()
	{
		_instance = this;	
	}
	
	private void SetSelect(int index)
	{
		// An inactive bar skips the visual update. index must be valid for both arrays.
		if (!isActiveAndEnabled) {
			return ;
		}
		foreach (var item in statetexts) 
		{
			item.color = new Color32(89,89,89,255);
		}
		statetexts [index].color = new Color32(255,105,80,255);
		
		foreach (var item in stateimages) {
			item.enabled = false;
		}
		stateimages [index].enabled = true;
	}
	
	public void StateClick1()
	{
		if (!LoginManager.GetInstance ().LoginState) {
			JsonData data = JsonMapper.ToObject (PlayerPrefs.GetString ("DefaultMessageData"));
			BroadcastManager.GetInstance ().BroadCast ("MessageData", data);
			return ;
		}
		SetSelect (0);
		state = 0;
		JsonData data1 = new JsonData ();
		data1 ["style"] = 0;
		BroadcastManager.GetInstance ().BroadCast ("ChangeMessageStyle", data1);
	}
	
	public void StateClick2()
	{
		if (!LoginManager.GetInstance ().LoginState) {
			PopupManager.GetInstance().PopupMessage("GoToLoginPage","未登录", "登录", "看看");
			return ;
		}
		SetSelect (1);
		state = 1;
		JsonData data1 = new JsonData ();
		data1 ["style"] = 1;
		BroadcastManager.GetInstance ().BroadCast ("ChangeMessageStyle", data1);
	}

	public void Pressed()
	{
		SoundManager.GetInstance ().Click ();
	}

	/// <summary>
	/// Unlike the public handlers, it neither checks login nor updates state.
	/// </summary>
	private void StateClick(int v)
	{
		SetSelect (v);
		JsonData data = new JsonData ();
		data ["style"] = v;
		BroadcastManager.GetInstance ().BroadCast ("ChangeMessageStyle", data);
	}
}
