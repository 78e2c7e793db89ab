/*
 * Menu panel kept as a static singleton, so the last instance to wake is the one returned. Its
 * login button label follows login-state broadcasts, and logging out goes through a confirmation
 * popup.
 */
using UnityEngine;
using LitJson;
using UnityEngine.UI;

public class MenuList : MonoBehaviour {
	private static MenuList _instance;
	public GameObject BG;
	public GameObject Container;
	public Text mytext;

	public static MenuList GetInstance(){
		return _instance;
	}

	void Awake () {
		_instance = this;
		BroadcastManager.GetInstance().register("LoginOutBtn", "LoginState", setshow);
		BroadcastManager.GetInstance().register("LoginOutBtn", "LogoutClick", PopupCallback);
	}

	void OnDestroy () {
		BroadcastManager.GetInstance().unregister("LoginOutBtn", "LoginState");
		BroadcastManager.GetInstance().unregister("LoginOutBtn", "LogoutClick");
	}

	private  void setshow(JsonData data){
		// A missing payload is treated the same as logged out.
		if(data != null && (bool)data["loginstate"]){
			mytext.text = "退出";
		}else{
			mytext.text = "登录";
		}
	}

	void Start () {
		Hide ();
		if (LoginManager.GetInstance ().LoginState) {
			mytext.text = "退出";  
		}else{
			mytext.text = "登录";	
		}
	}

	void PopupCallback(JsonData j){
		// The popup raised by toLoginPage uses the id LogoutClick, the broadcast registered in
		// Awake; only result 1 triggers the logout.
		if ((int)j["result"] == 1) {
			LoginManager.GetInstance().Logout(); 
		}
	}		

	public void Hide(){
		BG.SetActive (false);
		Container.SetActive (false);
	}

	public void Show(){
		BG.SetActive (true);
		Container.SetActive (true);
	}

	public void toFriendPage(){
		SceneManager.GetInstance().ToFriendPage();
	}

	public void toStatisticPage(){
		SceneManager.GetInstance().ToStatisticPage();
	}

	public void toAssessmentPage(){
		SceneManager.GetInstance().ToAssessmentPage();
	}

	public void toSettingPage(){
		SceneManager.GetInstance().ToSettingPage();
	}

	public void toLoginPage(){
		if(LoginManager.GetInstance().LoginState){
			// Logged-in users get a confirmation popup instead of navigation, and the answer
			// returns through PopupCallback.
			PopupManager.GetInstance().PopupMessage("LogoutClick","确定要退出账号？" , "确定", "取消"); 
		}else{
			SceneManager.GetInstance().ToLoginPage();
		}
	}
}
