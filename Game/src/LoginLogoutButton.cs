/*
 * Keeps the account button's label in step with the login state and acts on clicks. When logged
 * in, a click asks for confirmation through PopupManager. When logged out, a click opens the login
 * page. Both broadcast subscriptions are keyed by the GameObject name, from Awake until OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using LitJson;

public class LoginLogoutButton : MonoBehaviour
{

	public Text mytext;
	private LoginManager manager;


	void Awake ()
	{
		BroadcastManager.GetInstance ().register (this.name, "LoginState", ChangeText);
		BroadcastManager.GetInstance ().register (this.name, "LogoutClick", PopupCallback);
	}

	void OnDestroy ()
	{
		BroadcastManager.GetInstance ().unregister (this.name, "LoginState");
		BroadcastManager.GetInstance ().unregister (this.name, "LogoutClick");
	}

	// Use this for initialization
	void Start ()
	{
		// manager is set here, so pointerclick relies on Start having already run.
		manager = FindObjectOfType<LoginManager> ();
		if (manager.LoginState) {
			mytext.text = "退出或切换账号";
		} else {
			mytext.text = "登录或注册账号";
		}
	}

	public void ChangeText (JsonData data)
	{
		// The LoginState broadcast carries a boolean loginstate that chooses between the same two
		// labels Start uses.
		if ((bool)data ["loginstate"]) {
			mytext.text = "退出或切换账号";
		} else {
			mytext.text = "登录或注册账号";
		}
	}

	public void pointerclick ()
	{
		if (manager.LoginState) {
			// The popup keyword is the same string as the LogoutClick event registered in Awake,
			// which ties the confirmation to PopupCallback.
			PopupManager.GetInstance ().PopupMessage ("LogoutClick", "确定要退出账号？", "确定", "取消");
		} else {
			SceneManager.GetInstance ().ToLoginPage ();
		}
	}

	private void PopupCallback (JsonData j)
	{

		int i = (int)j ["result"];
		// Only a result of 1, the positive choice, logs the user out.
		if (i == 1) {
			manager.Logout ();
		}
	}
}
