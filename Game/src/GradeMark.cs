/*
 * Shows the grade icon and name in one of two ways. A "PropertyData" level is looked up in the
 * "LevelData" table stored in PlayerPrefs, while a "GradeLevelUpdate" broadcast supplies the
 * values directly.
 */
using LitJson;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class GradeMark : MonoBehaviour {
    public Image myicon;
    public Text myname;
    
    void Awake()
    {
        BroadcastManager.GetInstance().register(name, "GradeLevelUpdate", Refresh);
        BroadcastManager.GetInstance().register(name, "PropertyData", SetShow);
    }

    void OnDestroy()
    {
        BroadcastManager.GetInstance().unregister(name, "GradeLevelUpdate");
        BroadcastManager.GetInstance().unregister(name, "PropertyData");
    }

    void SetShow(JsonData data)
    {
        string level = PlayerPrefs.GetString("LevelData");
        if (!string.IsNullOrEmpty(data.ToJson()) && !string.IsNullOrEmpty(level))
        {
            // The level indexes levels directly, so level 2 reads the third entry. The icon uses
            // lid minus one as two digits, so lid 5 loads GradeIcons/g04.
            int curlevel = (int)data["level"];
            JsonData j = JsonMapper.ToObject(level);
            myicon.sprite =Global.LoadSprite("GradeIcons/g"+((int)j["levels"][curlevel]["lid"]-1).ToString("D2"));
            myname.text = j["levels"][curlevel]["name"].ToString();
        }
    }
    //刷新启动一场游戏后 服务器返回的等级
    void Refresh(JsonData data)
    {
        myicon.sprite = Global.LoadSprite("GradeIcons/g" + ((int)data["lid"] - 1).ToString("D2"));
        myname.text = data["name"].ToString();
    }
    
}
