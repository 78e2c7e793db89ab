/*
 * Share button that asks logged-out users to log in. Otherwise it requests share tips for a state
 * taken from CustomerDefinedStyle's "sharestate" or from defaultval.
 */
using UnityEngine;
using LitJson;

public class ShareButtonClick : MonoBehaviour 
{
	string sharestate;
	public string defaultval;
	void Start()
	{
		CustomerDefinedStyle obj = GetComponent<CustomerDefinedStyle> ();
		if (obj.hasProperty ("sharestate")) {
			sharestate = obj.getProperty ("sharestate");
		} else {
			sharestate = defaultval;
		}
	}

	public void Click()
	{
		// The check happens on each click, so logging in later enables sharing without reloading.
		if (LoginManager.GetInstance().LoginState == false)
		{
			PopupManager.GetInstance().PopupMessage("GoToLoginPage", "未登录", "登录", "看看");
			return;
		}
		ShotSharePicture.GetInstance().GetShareTips(sharestate);
	}
}
