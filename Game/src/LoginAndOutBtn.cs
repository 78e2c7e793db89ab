/*
 * Switches one button between a logged-in and a logged-out label and icon. Start reads
 * LoginManager's state, and later LoginState broadcasts update it. A click either asks for
 * confirmation through a popup or opens the login page. The popup's LogoutClick reply logs out
 * only when its result is 1.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class LoginAndOutBtn : MonoBehaviour 
{
	public Image myimage;
	public Text mytext;

	void Awake()
	{
		BroadcastManager.GetInstance ().register ("LoginOutBtn", "LoginState", setshow);
		BroadcastManager.GetInstance ().register ("LoginOutBtn", "LogoutClick", PopupCallback);
	}

	void OnDestroy()
	{
		BroadcastManager.GetInstance ().unregister ("LoginOutBtn", "LoginState");
		BroadcastManager.GetInstance ().unregister ("LoginOutBtn", "LogoutClick");
	}

	private void setshow(JsonData data)
	{
		// A null payload counts as logged out.
		if (data != null && (bool)data["loginstate"]) 
		{
			mytext.text = "退出";
			myimage.sprite = Global.LoadSprite("Textures/iconleavenew");
		} 
		else 
		{
			mytext.text = "登录";
			myimage.sprite = Global.LoadSprite("Textures/iconinnew");
		}
	}

	public void pressed()
	{
		SoundManager.GetInstance ().Click ();
	}

	void Start () 
	{
		if (LoginManager.GetInstance ().LoginState) 
		{
			mytext.text = "退出";
			myimage.sprite = Global.LoadSprite("Textures/iconleavenew");
		} 
		else 
		{
			mytext.text = "登录";
			myimage.sprite = Global.LoadSprite("Textures/iconinnew");
		}
	}

	public void pointerclick()
	{
		if (LoginManager.GetInstance ().LoginState) 
		{
			// The first argument matches the LogoutClick event that PopupCallback is registered
			// for.
			PopupManager.GetInstance().PopupMessage ("LogoutClick", "确定要退出账号？", "确定", "取消");
		} 
		else 
		{
			SceneManager.GetInstance().ToLoginPage();
		}
	}
	
	private void PopupCallback(JsonData j)
	{
		if((int)j["result"] == 1)
		{
			LoginManager.GetInstance ().Logout();
		}
	}


}
