/*
 * Fills the player's name, grade and location labels from a setPlayerInfo broadcast, and shows the
 * head image. Awake loads the tag icons, subscribes setHead to SetHead's onHeadImageReturn event
 * and registers the broadcast. OnDestroy undoes both. A head URL beginning with "http" is
 * requested remotely, and the sprite arrives later through the event. Any other value is loaded as
 * a local sprite path and raised through the same event right away.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerInfo : MonoBehaviour {

    public Text nameText;
    public Text levelText;
    public Text locationText;
    public Image headImage;

    public Image tagname;
    public Image taglevel;
    public Image taglocation;

	void Awake ()
    {
        setTagImage();

        SetHead.GetInstance().onHeadImageReturn += setHead;
        BroadcastManager.GetInstance().register("PlayerInfo", "setPlayerInfo", setInfo);
	}

    void OnDestroy()
    {
        SetHead.GetInstance().onHeadImageReturn -= setHead;
        BroadcastManager.GetInstance().unregister("PlayerInfo", "setPlayerInfo");
    }

    void setTagImage()
    {
        tagname.sprite = Global.LoadSprite("Images/tagname");
        taglevel.sprite = Global.LoadSprite("Images/taglevel");
        taglocation.sprite = Global.LoadSprite("Images/taglocation");
    }

    void setInfo(LitJson.JsonData data)
    {
        Utils.print(LogLevel.DEBUG, "playerinfo: {0}", data.ToJson());
        if(data != null)
        {
            string name = data["playerinfo"]["nickname"].ToString();
            name = Global.StringToUTF32(name);

            // The converted nickname is saved in PlayerPrefs under "playerName", which persists it
            // beyond this component.
            PlayerPrefs.SetString("playerName",name);

            string level;
            // If playerext lacks a "grade" key, a fixed fallback label is shown instead.
            if (data["playerext"].Keys.Contains("grade"))
            {
                level = data["playerext"]["grade"].ToString();
            }
            else
            {
                level = "不明物体";
            }
            // Location falls back from province to country, then to a fixed label.
            string location = data["playerinfo"]["province"].ToString();
            if (location.Equals(string.Empty))
            {
                location = data["playerinfo"]["country"].ToString();
                if (location.Equals(string.Empty))
                {
                    location = "不明位置";
                }
            }
            string headurl = data["playerinfo"]["headimguri"].ToString();
            if (headurl.ToLower().StartsWith("http"))
            {
                SetHead.GetInstance().requireHeadImage(headurl);
            }
            else 
            {
                SetHead.GetInstance().loadDefaultImage(headurl);
            }
            

            nameText.text = name;
            levelText.text = level;
            locationText.text = location;
        }
    }

    void setHead(Sprite head)
    {
        // A null sprite keeps the current head image and is only logged.
        if (head != null)
        {
            headImage.sprite = head;
        }
        else
        {
            Utils.print(LogLevel.DEBUG, "Get Player HeadImage Failed");
        }
    }
}
