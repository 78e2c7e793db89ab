/*
 * Fills one game-table row from a JSON game record and starts training for that game on click.
 * SetShow must run before Click, because it stores the gmid that Click saves.
 */
using UnityEngine;
using LitJson;
using UnityEngine.UI;
using System.Collections.Generic;

public class ItemForGameTable : Item {
    public Image myimage;
    public Text gamename;
    public Image prefab;
    private Image[] points;
    public RectTransform tran;
    public RectTransform parenttran;
    private string gmid;
    public override void SetShow(JsonData data)
    {
        gmid = data["gmid"].ToString();
        myimage.sprite = Global.LoadSprite("Gamethunmbnials/" + gmid);
        gamename.text = data["name"].ToString();
        List<string> gameefficacies = Global.GetGameTypeList((int)data["type"]);
        int size = gameefficacies.Count;
        // Sizes the dot strip to its content as a fraction of the parent width. If 3 dots give
        // 3*dp2px(8.5)+dp2px(6) = 63 px in a 315 px parent, scale is 0.2 and the anchors span 0.4
        // to 0.6.
        float scale = (size * Global.dp2px(8.5f) + Global.dp2px(6)) / parenttran.rect.width;
        tran.anchorMax = new Vector2(0.5f + scale / 2, 1);
        tran.anchorMin = new Vector2(0.5f - scale / 2, 0);
        points = new Image[size];
        for (int i = 0; i < size; i++)
        {
            points[i] = Instantiate<Image>(prefab);
            points[i].transform.SetParent(tran);
            // Dot i takes the i-th equal slice of the strip; for example, i = 1 of 3 spans 0.333
            // to 0.667. Zeroed offsets then make it fill that slice exactly.
            points[i].rectTransform.anchorMin = new Vector2(i * 1.0f / size, 0);
            points[i].rectTransform.anchorMax = new Vector2((i + 1) * 1.0f / size, 1);
            points[i].preserveAspect = true;
            points[i].rectTransform.offsetMax = Vector2.zero;
            points[i].rectTransform.offsetMin = Vector2.zero;
            // SetParent keeps the world transform by default, so local scale is reset to one after
            // reparenting.
            points[i].rectTransform.transform.localScale = Vector3.one;
            points[i].sprite = Global.LoadSprite("Textures/iconloop");
            points[i].color = Global.GetPropertyColor(gameefficacies[i]);
        }
    }
    public void Click()
    {
        PlayerPrefs.SetString("trainID", gmid);
        SceneManager.GetInstance().ToBeginTrainingPage();
    }
}
