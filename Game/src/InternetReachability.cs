/*
 * Shows a connection popup once when the device reports no internet reachability, and handles the
 * user's answer. The isChecked flag latches after the first popup so Update does not reopen it
 * every frame. The string "checkconnect" is both the popup keyword and the broadcast message this
 * component listens for.
 */
using UnityEngine;

public class InternetReachability : MonoBehaviour {

    /// <summary>
    /// Set when the popup is shown and cleared only by a result of 1, so at most one popup is open
    /// at a time.
    /// </summary>
    bool isChecked = false;

    public string str1;

    public string str2;

    public string str3;

    void Awake()
    {
        BroadcastManager.GetInstance().register("InternetReachability","checkconnect",checkConnect);
    }

    void OnDestroy()
    {
        BroadcastManager.GetInstance().unregister("InternetReachability", "checkconnect");
    }
	
	// Update is called once per frame
	void Update () {
        if (Application.internetReachability == NetworkReachability.NotReachable && !isChecked)
        {
            isChecked = true;
            PopupManager.GetInstance().PopupMessage("checkconnect", str1, str2, str3);
        }
    }
    void checkConnect(LitJson.JsonData data)
    {
        if (data != null)
        {
            // Result 1 hides the popup and re-arms the check, so it shows again if the network is
            // still down. Result 2 returns to the menu page. Other values change nothing.
            if ((int)data["result"] == 1)
            {
                PopupManager.GetInstance().Hide();
                isChecked = false;
            }
            if ((int)data["result"] == 2)
            {
                SceneManager.GetInstance().ToMenuPageT();
            }
        }
    }
}
