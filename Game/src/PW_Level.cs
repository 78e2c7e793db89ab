/*
 * Popup announcing a level change. It sets a title by the direction of the change and shows the
 * icon and grade name for the previous and current levels. Both are looked up by zero-based index
 * into GradeIcons sprites and LoginManager.gradelist. Closing stores the chosen index as "result"
 * and passes the data to onPop.
 */
using UnityEngine;

public class PW_Level : PopWindow
{
    /// <summary>
    /// 本物体
    /// </summary>
    public GameObject Container;

    public UnityEngine.UI.Text titletext;

    public UnityEngine.UI.Image lastlevel;

    public UnityEngine.UI.Image currentlevel;

    public UnityEngine.UI.Text lastlevelt;

    public UnityEngine.UI.Text currentlevelt;


    string keyword;

    LitJson.JsonData popdata;

    public override void SetShow(LitJson.JsonData data, PopCallback callback)
    {
        keyword = data["keyword"].ToString();
        popdata = data;

        Container.SetActive(true);
        used = true;

        print("====" + data.ToJson());

        // Only 1 and -1 set the title. Any other levelChange leaves whatever title text was there
        // before.
        if ((int)data["message"]["ext"]["levelChange"] == 1)
        {
            titletext.text = "恭喜您升级啦";
        }
        else if ((int)data["message"]["ext"]["levelChange"] == -1)
        {
            titletext.text = "很遗憾，您降级了";
        }
        // Levels are turned into zero-based indices clamped at 0. For example, lastLevel 3 gives
        // index 2 and sprite "GradeIcons/g02". Levels 0 and 1 both give index 0.
        int lastlevelnum = Mathf.Max((int)data["message"]["ext"]["lastLevel"] - 1,0);
        int currentlevelnum = Mathf.Max((int)data["message"]["ext"]["currLevel"] - 1,0);



        lastlevel.sprite = Global.LoadSprite("GradeIcons/g" + lastlevelnum.ToString("D2"));
        // The same index that picks the sprite also indexes gradelist, so the icons and that list
        // must be in the same order.
        lastlevelt.text = LoginManager.GetInstance().gradelist[lastlevelnum];

        currentlevel.sprite =  Global.LoadSprite("GradeIcons/g" + currentlevelnum.ToString("D2"));
        currentlevelt.text = LoginManager.GetInstance().gradelist[currentlevelnum];

        SetPopCallback(callback);
    }

    public override void SetHide(int index)
    {
        if (used == true)
        {
            Container.SetActive(false);
            used = false;


            popdata["result"] = index;
            LitJson.JsonData data = popdata;
            keyword = string.Empty;
            popdata = new LitJson.JsonData();

            onPop(data);
        }
    }

    public override void SetHide()
    {
        SetHide(0);
    }

    public override void Choose(int index)
    {
        StopAllCoroutines();
        SetHide(index);
    }
}
