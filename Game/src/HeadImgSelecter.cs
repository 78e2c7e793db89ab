/*
 * Keeps the user's head image in step with a PortraitSelecter. A UserData broadcast selects the
 * portrait named in info.headimguri and records it, so Update does not treat that as a user
 * change. On the PersonalPage scene, once the selecter reports Stop with a different Text, Update
 * copies that Text into the LoginManager's user and logs it.
 */
using LitJson;
using UnityEngine;

public class HeadImgSelecter : MonoBehaviour
{
    private PortraitSelecter selecter;
    private string lastselected;
    private string keyword = "UserData";
    private LoginManager manager;

    void Start()
    {
        selecter = GetComponent<PortraitSelecter>();
        BroadcastManager.GetInstance().register(name, keyword, SetShow);
        manager = FindObjectOfType<LoginManager>();
    }

    void OnDestroy()
    {
        BroadcastManager.GetInstance().unregister(name, keyword);
    }

    void SetShow(JsonData data)
    {
        string headimguri = data["info"]["headimguri"].ToString();
        selecter.SelectPortrait(headimguri);
        lastselected = headimguri;
    }

    void Update()
    {
        if (!isActiveAndEnabled)
        {
            return;
        }
        if (SceneManager.GetInstance().curscenename != "PersonalPage")
        {
            return;
        }
        if (selecter.Stop && lastselected != selecter.Text)
        {
            lastselected = selecter.Text;
            manager.user.headimguri = lastselected;
            Utils.print(LogLevel.DEBUG, "Set headimg in {0} to {1}", name, manager.user.headimguri);
        }
    }
}
