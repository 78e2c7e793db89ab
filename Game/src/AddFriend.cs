/*
 * Drives a friend-request button: clicking asks the login manager to request the player saved
 * under "enemyguid", or shows a login popup when logged out. The SetShow handler registered with
 * the broadcast manager disables the button once a reply reports error 0.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class AddFriend : MonoBehaviour
{
    void Awake()
    {
        BroadcastManager.GetInstance().register("AddfriendClick", "RequestAFriend", SetShow);
    }

    void OnDestroy()
    {
        BroadcastManager.GetInstance().unregister("AddfriendClick", "RequestAFriend");
    }

    private void SetShow(LitJson.JsonData data)
    {
        // Only a reply whose error field is 0 disables the button; a missing field or any other
        // code leaves it clickable.
        if (data.Keys.Contains("error"))
        {
            if (((int)data["error"]).Equals(0))
            {
                GetComponent<Button>().interactable = false;
                return;
            }
        }
    }

    public void addFriend()
    {
        if (LoginManager.GetInstance().LoginState)
        {
            string enemyguid = PlayerPrefs.GetString("enemyguid");
            LoginManager.GetInstance().RequestFriend(enemyguid);
        }
        else
        {
            PopupManager.GetInstance().PopupMessage("GoToLoginPage", "未登录", "登录", "看看");
        }
    }
}
