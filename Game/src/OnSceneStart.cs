/*
 * Calls the SceneManager refresh method that matches the scenename string once the scene is ready.
 * Without a ReadXML on this object, Start refreshes right away. With one, the refresh waits for
 * its XML-loaded event and, when the user is logged out, a further half second.
 */
using UnityEngine;
using System.Collections;

public class OnSceneStart : MonoBehaviour {
	public string scenename;
	private ReadXML readxml;
	
	static	System.Collections.Generic.Dictionary<string, int>	ur;

	public void SetShow(){
		if(LoginManager.GetInstance().LoginState){
			refresh();
		}else{
			StartCoroutine (LateRefresh ());
		}
	}

	IEnumerator LateRefresh(){
		yield return new WaitForSeconds (0.5f);
		refresh ();
	}

	public void refresh(){
		SceneManager sm = SceneManager.GetInstance();
		// An unrecognized scenename refreshes nothing.
		switch(scenename){
		case "homepage":
			sm.RefreshHomePage();
			break;
		case "loginpage":
			sm.RefreshLoginPage();
			break;
		case "registerpage":
			sm.RefreshRegisterPage();
			break;
		case "challengepage":
			sm.RefreshChallengerPage();
			break;
		case "chatpage":
			// chatormail is set to true for the chat page; for the message page it is set to false
			// only when logged out and otherwise keeps its value.
			sm.chatormail = true;
			sm.RefreshChatPage();
			break;
		case "forgetpasswordpage":
			sm.RefreshForgetPasswordPage();
			break;
		case "friendpage":
			sm.RefreshFriendPage();
			break;
		case "gamespage":
			sm.RefreshGamesPage();
			break;
		case "gradepage":
			sm.RefreshGradePage();
			break;
		case "messagepage":
			if(!LoginManager.GetInstance().LoginState){
			sm.chatormail = false;
				}
			sm.RefreshMessagePage();
			break;
		case "personalpage":
			sm.RefreshPersonalPage();
			// Hides the selector only when a RollingUIManager exists in the scene.
			if(FindObjectOfType<RollingUIManager>() != null){
				FindObjectOfType<RollingUIManager>().HideSelector();
			}
			break;
		case "quitpage":
			sm.RefreshQuitPage();
			break;
		case "rankpage":
			sm.RefreshRankPage();
			break;
		case "settingpage":
			sm.RefreshSettingPage();
			break;
		case "statisticpage":
			sm.RefreshStatisticPage();
			break;
		case "trainpage":
			sm.RefreshTrainPage();
			break;
		}
	}

	/// <summary>
	/// If this object has a ReadXML, the refresh waits for its XML load event instead of running
	/// in Start.
	/// </summary>
	void Awake(){
		if (FindObjectOfType<ReadXML> () != null) {
			readxml = GetComponent<ReadXML> ();
			if (readxml != null) {
				readxml.onxmlinited += SetShow;
			}
		}
	}

	// Use this for initialization
	void Start () {
		if (readxml == null) {
			refresh();
		}
	}
}
