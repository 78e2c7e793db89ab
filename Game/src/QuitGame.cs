/*
 * Button that asks for confirmation before leaving a match. A click opens a popup keyed
 * "quitPlay", and the same name is registered as a broadcast handler. A result of 1 goes to the
 * menu page, and any other result stays.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuitGame : MonoBehaviour {

	void Awake ()
    {
        // GetComponent expects a Button on this same object.
        GetComponent<Button>().onClick.AddListener(onClick);
        BroadcastManager.GetInstance().register("QuitGame", "quitPlay", quitPlay);
	}

    void OnDestroy()
    {
        BroadcastManager.GetInstance().unregister("QuitGame", "quitPlay");
    }

    void onClick()
    {
        PopupManager.GetInstance().PopupMessage("quitPlay", "确定要离开对战吗？","是","否");
    }

    void quitPlay(LitJson.JsonData data)
    {
        if(data != null)
        {
            if ((int)data["result"] == 1)
            {
                SceneManager.GetInstance().ToMenuPageH();
            }
        }
    }
}
