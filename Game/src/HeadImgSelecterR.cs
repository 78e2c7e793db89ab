/*
 * Keeps the LoginManager user's head image in step with a PortraitSelecter on the same object. A
 * "RegisterPage" broadcast picks a random portrait and centres it. After that, Update copies the
 * selecter's Text into the user whenever the selecter has stopped and the value differs from the
 * last one, but only while the current scene is "RegisterPage".
 */
using UnityEngine;
using UnityEngine.EventSystems;
using LitJson;
using System;

public class HeadImgSelecterR : MonoBehaviour {

    PortraitSelecter selecter;
    string lastselected ;
    string keyword = "RegisterPage";
    LoginManager manager;

    void Start () 
    {
        this.selecter = this.GetComponent<PortraitSelecter>();
        BroadcastManager.GetInstance().register(this.name, keyword, SetShow);
        manager = GameObject.FindObjectOfType<LoginManager>();
    }

    void SetShow(JsonData data)
    {
        int ramdom = UnityEngine.Random.Range(0, 1000);
        // Reduces 0-999 to a list position, e.g. 999 with 12 portraits gives 3.
        ramdom %= selecter.UIList.Count;
        string circle = selecter.UIList[ramdom];
        selecter.SelectPortrait(circle);
        // Recording the pick stops Update from writing the same value again.
        lastselected = circle;
        manager.user.headimguri = circle;
    }
    
    void Update () 
    {
        if (!this.isActiveAndEnabled) { return; }
        if (SceneManager.GetInstance().curscenename != keyword) { return; }

        if(selecter.Stop && lastselected != selecter.Text)
        {
            lastselected = selecter.Text;
            manager.user.headimguri = lastselected;
            Utils.print(LogLevel.DEBUG, "Set headimg in {0} to {1}", new object[] {this.name, manager.user.headimguri });
        }
	}
}
