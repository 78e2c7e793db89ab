/*
 * Toggles a help panel that shows an image for the current game, and reacts to two broadcasts: one
 * hides the panel and disables the button, and the other re-enables the button. Both handlers are
 * registered in Awake and removed in OnDestroy under the same owner key.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class GameHelpButton : MonoBehaviour {
	public	Image		infoImage;
	public	Image		infoImagePanel;
	private Button	infoButton;
	private string	gameID;
	private bool isShow;

	void Awake(){
		infoButton = GetComponent<Button> ();
		BroadcastManager.GetInstance ().register ("GameHelpButton", "closeinfoimage", closeInfoImage);
		BroadcastManager.GetInstance ().register ("GameHelpButton", "setGame", setInteractable);
	}

	void OnDestroy(){
		BroadcastManager.GetInstance ().unregister ("GameHelpButton", "closeinfoimage");
		BroadcastManager.GetInstance ().unregister ("GameHelpButton", "setGame");
	}

	void Start () {
		infoImagePanel.gameObject.SetActive (false);
	}

	void setInteractable(JsonData d){
		infoButton.interactable = true;
	}

	void closeInfoImage(JsonData d){
		isShow = false;
		infoButton.interactable = false;
		if (infoImagePanel.gameObject.activeInHierarchy) {
			infoImagePanel.gameObject.SetActive (false);
		}
	}

	public void open(){
		isShow = true;
		gameID = GameController.GetInstance ().gameID;
		infoImagePanel.gameObject.SetActive (true);
		// The sprite path is built from GameController's gameID each time the panel opens, so it
		// follows whichever game is current then.
		infoImage.sprite = Global.LoadSprite ("GameInfo/gameinfo" + gameID);
	}
		

	public void close(){
		isShow = false;
		infoImagePanel.gameObject.SetActive (false);
	}

	public void OnClick(){
		if (!isShow) {
			open ();
		} else {
			close ();
		}
	}
}
