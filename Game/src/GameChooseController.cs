/*
 * Drives a three-slot game selection screen that is controlled entirely through broadcast
 * messages. setGameList stores the current round and fills the three slots with names and
 * thumbnails from a shared games list. Player clicks on the three buttons reach OnClickReturn
 * through their Kuang components; it highlights the clicked frame and broadcasts "clickReturn"
 * with the round and the slot. selectedFlash locks in one slot by flashing its frame, disabling
 * and dimming the other two, and resetFrame undoes that. The enemy frames are handled separately
 * by enemyChoose and resetEnemyFrame. setGameList should run before any click, since round is
 * otherwise still 0.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;

public class GameChooseController :MonoBehaviour{
	public Button button1;
	public Button button2;
	public Button button3;
	public Kuang enemyChoose1;
	public Kuang enemyChoose2;
	public Kuang enemyChoose3;
	/// <summary>
	/// Written only by setGameList and read by OnClickReturn, so the round sent with each click is
	/// the one last loaded.
	/// </summary>
	private int round;
	public List<Image> gameImage = new List<Image>();
	public List<Text> gameText = new List<Text>();
	void Awake (){
		BroadcastManager.GetInstance().register ("GameChooseController","setGameList",setGameList);
		BroadcastManager.GetInstance().register ("GameChooseController","selectedFlash",selectedFlash);
		BroadcastManager.GetInstance().register ("GameChooseController","resetFrame",resetFrame);
		BroadcastManager.GetInstance().register ("GameChooseController","enemyChoose",enemyChoose);
		BroadcastManager.GetInstance().register ("GameChooseController","resetEnemyFrame",resetEnemyFrame);
		// Each Kuang reports clicks with the index given by setIndex below, which lets one handler
		// serve all three buttons.
		button1.GetComponent<Kuang> ().onPositionClick += new Kuang.PositionClickEventHandler (OnClickReturn);
		button2.GetComponent<Kuang> ().onPositionClick += new Kuang.PositionClickEventHandler (OnClickReturn);
		button3.GetComponent<Kuang> ().onPositionClick += new Kuang.PositionClickEventHandler (OnClickReturn);
		button1.GetComponent<Kuang> ().setIndex (1);
		button2.GetComponent<Kuang> ().setIndex (2);
		button3.GetComponent<Kuang> ().setIndex (3);
	}
	void OnDestroy(){
		BroadcastManager.GetInstance().unregister ("GameChooseController","setGameList");
		BroadcastManager.GetInstance().unregister ("GameChooseController","selectedFlash");
		BroadcastManager.GetInstance().unregister ("GameChooseController","resetFrame");
		BroadcastManager.GetInstance().unregister ("GameChooseController","enemyChoose");
		BroadcastManager.GetInstance().unregister ("GameChooseController","resetEnemyFrame");
		// A new delegate with the same target and method compares equal, so this removes the one
		// added in Awake.
		button1.GetComponent<Kuang> ().onPositionClick -= new Kuang.PositionClickEventHandler (OnClickReturn);
		button2.GetComponent<Kuang> ().onPositionClick -= new Kuang.PositionClickEventHandler (OnClickReturn);
		button3.GetComponent<Kuang> ().onPositionClick -= new Kuang.PositionClickEventHandler (OnClickReturn);
	}
	/// <summary>
	/// Has no null check, unlike the other handlers. An index outside 1 to 3 changes no frame.
	/// </summary>
	private void enemyChoose(JsonData data){
		var index = (int)data ["index"];
		switch (index) {
		case 1:
			enemyChoose1.GetComponent<Kuang> ().showEnemySelectFrame ();
			enemyChoose2.GetComponent<Kuang> ().hideFrame ();
			enemyChoose3.GetComponent<Kuang> ().hideFrame ();
			break;
		case 2:
			enemyChoose1.GetComponent<Kuang> ().hideFrame ();
			enemyChoose2.GetComponent<Kuang> ().showEnemySelectFrame ();
			enemyChoose3.GetComponent<Kuang> ().hideFrame ();
			break;
		case 3:
			enemyChoose1.GetComponent<Kuang> ().hideFrame ();
			enemyChoose2.GetComponent<Kuang> ().hideFrame ();
			enemyChoose3.GetComponent<Kuang> ().showEnemySelectFrame ();
			break;
		}
	}
	private void setGameList(JsonData data){
		if (data != null) {
			round = (int)data ["nowRound"];
			// The round selects which three entries of the games array fill the slots, starting at
			// (round - 1) * 3: round 2 reads entries 3, 4 and 5, and round 3 needs at least nine
			// entries. Any other round leaves the slots as they were.
			switch (round) {
			case 1:
				{
					for (int i = 0; i < 3; i++) {
						gameText [i].text = data ["gameList"] ["games"] [i] ["name"].ToString ();
						// The thumbnail path is the folder prefix followed by the game's gmid
						// value.
						gameImage [i].sprite = Global.LoadSprite ("Gamethunmbnials/" + data ["gameList"] ["games"] [i] ["gmid"].ToString ());
					}
					break;
				}
			case 2:
				{
					for (int i = 0; i < 3; i++) {
						gameText [i].text = data ["gameList"] ["games"] [i+3] ["name"].ToString ();
						gameImage [i].sprite = Global.LoadSprite ("Gamethunmbnials/" + data ["gameList"] ["games"] [i+3] ["gmid"].ToString ());
					}
					break;
				}
			case 3:
				{
					for (int i = 0; i < 3; i++) {
						gameText [i].text = data ["gameList"] ["games"] [i+6] ["name"].ToString ();
						gameImage [i].sprite = Global.LoadSprite ("Gamethunmbnials/" + data ["gameList"] ["games"] [i+6] ["gmid"].ToString ());
					}
					break;
				}
			}
		}
	}
	/// <summary>
	/// Index 1 to 3 shows that button's frame and hides the other two. The "clickReturn" broadcast
	/// is sent for any index.
	/// </summary>
	private void OnClickReturn(int index){
		JsonData data = new JsonData ();
		data ["round"] = round;
		data ["clickIndex"] = index;
		switch (index) {
		case 1:
			button1.GetComponent<Kuang> ().showFrame ();
			button2.GetComponent<Kuang> ().hideFrame ();
			button3.GetComponent<Kuang> ().hideFrame ();
			break;
		case 2:
			button1.GetComponent<Kuang> ().hideFrame ();
			button2.GetComponent<Kuang> ().showFrame ();
			button3.GetComponent<Kuang> ().hideFrame ();
			break;
		case 3:
			button1.GetComponent<Kuang> ().hideFrame ();
			button2.GetComponent<Kuang> ().hideFrame ();
			button3.GetComponent<Kuang> ().showFrame ();
			break;
		}
		BroadcastManager.GetInstance().BroadCast("clickReturn",data);
	}
	private void selectedFlash(JsonData data){
		if (data != null) {
			var index = (int)data["gameIndex"];
			StartCoroutine(Flash (index));
		}
	}
	/// <summary>
	/// All the frame, interactability and colour changes happen on the first step. The final wait
	/// only keeps the coroutine alive for two more seconds.
	/// </summary>
	IEnumerator Flash (int index){
		switch (index) {
		case 1:
			button1.GetComponent<Kuang>().flashFrame();
			button2.GetComponent<Kuang>().hideFrame();
			button3.GetComponent<Kuang>().hideFrame();
			button2.interactable = false;
			button3.interactable = false;
			selectedShow (1);
			break;
		case 2:
			button2.GetComponent<Kuang> ().flashFrame ();
			button1.GetComponent<Kuang> ().hideFrame ();
			button3.GetComponent<Kuang> ().hideFrame ();
			button1.interactable = false;
			button3.interactable = false;
			selectedShow (2);
			break;
		case 3:
			button3.GetComponent<Kuang> ().flashFrame ();
			button1.GetComponent<Kuang> ().hideFrame ();
			button2.GetComponent<Kuang> ().hideFrame ();
			button1.interactable = false;
			button2.interactable = false;
			selectedShow (3);
			break;
		}
		yield return new WaitForSeconds (2);
	}
	/// <summary>
	/// The two slots not chosen get black text and white images at alpha 100 of 255, about 39
	/// percent opacity. The chosen slot keeps its current colours.
	/// </summary>
	private void selectedShow (int index){
		Color32 colorActive = new Color32 (255, 255, 255, 100);
		Color32 colorUnActive = new Color32 (0, 0, 0, 100);
		switch (index) {
		case 1:
			gameText [1].color = colorUnActive;
			gameText [2].color = colorUnActive;
			gameImage [1].color = colorActive;
			gameImage [2].color = colorActive;
			break;
		case 2:
			gameText [0].color = colorUnActive;
			gameText [2].color = colorUnActive;
			gameImage [0].color = colorActive;
			gameImage [2].color = colorActive;
			break;
		case 3:
			gameText [0].color = colorUnActive;
			gameText [1].color = colorUnActive;
			gameImage [0].color = colorActive;
			gameImage [1].color = colorActive;
			break;
		}
	}
	/// <summary>
	/// Undoes selectedFlash and OnClickReturn: all frames hidden, all buttons clickable again, and
	/// every text and image restored to alpha 255.
	/// </summary>
	private void resetFrame(JsonData data){
		if (data != null) {
			button1.GetComponent<Kuang>().hideFrame();
			button2.GetComponent<Kuang>().hideFrame();
			button3.GetComponent<Kuang>().hideFrame();
			button1.interactable = true;
			button2.interactable = true;
			button3.interactable = true;
			Color32 colorActive = new Color32(255,255,255,255);
			Color32 colorUnActive = new Color32(0,0,0,255);
			foreach (var text in gameText) {
				text.color = colorUnActive;
			}
			foreach (var image in gameImage) {
				image.color = colorActive;
			}
		}
	}
	/// <summary>
	/// Clears the enemy highlight set by enemyChoose. It acts only when the message carries data.
	/// </summary>
	private void resetEnemyFrame(JsonData data){
		if (data != null) {
			enemyChoose1.GetComponent<Kuang> ().hideFrame ();
			enemyChoose2.GetComponent<Kuang> ().hideFrame ();
			enemyChoose3.GetComponent<Kuang> ().hideFrame ();
		}
	}
}
