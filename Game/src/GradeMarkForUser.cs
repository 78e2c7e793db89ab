/*
 * Shows the user's grade icon and name by looking up the "PropertyData" level in the "LevelData"
 * table kept in PlayerPrefs.
 */
using System.Linq;
using System.Text;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class GradeMarkForUser : MonoBehaviour {
    public Image myicon;
    public Text myname;

    void Awake()
    {
        BroadcastManager.GetInstance().register(name, "PropertyData", SetShow);

    }

    void OnDestroy()
    {
        BroadcastManager.GetInstance().unregister(name, "PropertyData");
    }

    void SetShow(JsonData data)
    {
        string level = PlayerPrefs.GetString("LevelData");
        if (!string.IsNullOrEmpty(data.ToJson()) && !string.IsNullOrEmpty(level))
        {
            // Treats level as 1-based: level 3 reads entry 2, and level 0 is clamped to entry 0.
            int curlevel = Mathf.Max((int)data["level"] - 1,0);
            JsonData j = JsonMapper.ToObject(level);
            myicon.sprite = Global.LoadSprite("GradeIcons/g" + ((int)j["levels"][curlevel]["lid"] - 1).ToString("D2"));
            myname.text = j["levels"][curlevel]["name"].ToString();
        }
    }
}
