/*
 * Requests the game ranking whenever the Selecter stops on a different game. A "GameData"
 * broadcast preselects the first listed game. Update checks each frame while the "StatisticPage"
 * scene is showing, and a "GameSelecter" broadcast triggers the same check in any scene.
 */
using LitJson;
using UnityEngine;

public class GameSelecterControler : MonoBehaviour {

	Selecter selecter;
	string lastselected;
    LoginManager manager;

    string keyword = "GameData";

	void Start () {
	    selecter = GetComponent<Selecter>();
        BroadcastManager.GetInstance().register(name, keyword, SetShow);
        BroadcastManager.GetInstance().register(name, "GameSelecter", CheckSelect);
        manager = GameObject.FindObjectOfType<LoginManager>();
	}
    void OnDestroy()
    {
        BroadcastManager.GetInstance().unregister(name, keyword);
        BroadcastManager.GetInstance().unregister(name, "GameSelecter");
    }
    void SetShow(JsonData data)
    { 
        print("ssssssssss"+data.ToJson());
        string t = data["games"][0]["name"].ToString();
        selecter.SelectPortrait(t);
        // Recording the preselected name stops Update from requesting its rank once the selecter
        // rests on it.
        lastselected = t;
    }

	void Update () {
        if (!isActiveAndEnabled)
            return;

        if (SceneManager.GetInstance().curscenename != "StatisticPage")
            return;
        if (selecter.Stop && lastselected != selecter.Text)
        {
            // Updating lastselected before the call means one request per change rather than one
            // per frame.
            lastselected = selecter.Text;
            LoginManager.GetInstance().GameRank(lastselected);
        }
    }
    void CheckSelect(JsonData data)
    {
        if (selecter.Stop && lastselected != selecter.Text)
        {
            lastselected = selecter.Text;
            LoginManager.GetInstance().GameRank(lastselected);
        }
    }
}
