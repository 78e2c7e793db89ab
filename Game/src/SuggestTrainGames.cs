/*
 * Shows three suggested games from a "SuggestGames" broadcast and highlights the selected one. On
 * Select, it stores that game's id under "trainID" in PlayerPrefs and opens the training page.
 * Only SetShow fills gameids, so Select and TrainClick need a broadcast to have arrived first.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SuggestTrainGames : MonoBehaviour {          //推荐训练

    public Text label;
    public Image[] containerimgs;
    public Image[] gameimgs;
    public Image[] markimgs;
    public Text[] gametexts;
    public Text[] marktexts;
    public int SelectedIndex;
    private string[] gameids;
    //发送广播获取数据监测数据填充消息
    void Awake()
    {
        BroadcastManager.GetInstance().register(name, "SuggestGames", SetShow);
    }
    void OnDestroy()
    {
        BroadcastManager.GetInstance().unregister(name, "SuggestGames");
    }
    void SetShow(JsonData data)
    {
        // The list needs at least three entries, and each gmid also names its thumbnail under
        // Gamethunmbnials.
        gameids = new string[3];
        gameids[0] = data["list"][0]["gmid"].ToString();
        gameids[1] = data["list"][1]["gmid"].ToString();
        gameids[2] = data["list"][2]["gmid"].ToString();
        // The suggest number is cast to Global.GameType to pick the label text.
        label.text = Global.GameTypeName[(Global.GameType)(int)data["suggest"]];
        gameimgs[0].sprite = Global.LoadSprite("Gamethunmbnials/" + data["list"][0]["gmid"]);
        gameimgs[1].sprite = Global.LoadSprite("Gamethunmbnials/" + data["list"][1]["gmid"]);
        gameimgs[2].sprite = Global.LoadSprite("Gamethunmbnials/" + data["list"][2]["gmid"]);
        gametexts[0].text = data["list"][0]["name"].ToString();
        gametexts[1].text = data["list"][1]["name"].ToString();
        gametexts[2].text = data["list"][2]["name"].ToString();
        // Resetting all slots first leaves only SelectedIndex highlighted; that index is kept from
        // the previous selection or set in the inspector.
        LightOff();
        containerimgs[SelectedIndex].color = new Color32(255, 105, 80, 255);
        gametexts[SelectedIndex].color = new Color32(255, 105, 80, 255);
        marktexts[SelectedIndex].color = new Color32(255, 255, 255, 255);
        markimgs[SelectedIndex].color = new Color32(255, 105, 80, 255);
    }
    public void Select(int index)
    {
        LightOff();
        // index arrives 1-based: 1 selects slot 0, and an out-of-range 5 with three slots clamps
        // to slot 2.
        index--;
        index = Mathf.Clamp(index, 0, containerimgs.Length - 1);
        SelectedIndex = index;
        containerimgs[index].color = new Color32(255, 105, 80, 255);
        gametexts[index].color = new Color32(255, 105, 80, 255);
        marktexts[index].color = new Color32(255, 255, 255, 255);
        markimgs[index].color = new Color32(255, 105, 80, 255);
        // Selecting also starts training at once, with no separate confirm step.
        TrainClick();
    }
    void LightOff()
    {
        // The loop runs to containerimgs.Length, so the other three arrays must be at least that
        // long.
        for (int i = 0; i < containerimgs.Length; i++)
        {
            containerimgs[i].color = new Color32(216, 216, 216, 255);
            gametexts[i].color = new Color32(59, 59, 59, 255);
            marktexts[i].color = new Color32(59, 59, 59, 255);
            markimgs[i].color = new Color32(255, 255, 255, 255);
        }
    }
    public void Press()
    {
        SoundManager.GetInstance().Click();
    }
    public void TrainClick()
    {
        //进入训练主页面  或 进入训练轮盘页面
        PlayerPrefs.SetString("trainID", gameids[SelectedIndex]);
        SceneManager.GetInstance().ToBeginTrainingPage();
    }
}
