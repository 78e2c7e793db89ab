/*
 * Lays out six property rows inside a margin and draws each one from a "PropertyData" broadcast
 * against the largest value. Start spreads the rows evenly when the container is taller than
 * 160dp. Otherwise it stacks fixed 39dp rows in a vertical scroll view.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class TrainPropertyBoard : MonoBehaviour {
    public RectTransform[] trans;
    public DrawSingleProperty[] propertys;
    public RectTransform tran;
    public RectTransform title;
    public RectTransform container;
    public RectTransform board;
    public ScrollRect sr;
    void Awake()
    {
        BroadcastManager.GetInstance().register(name, "PropertyData", Show);
    }
    void OnDestroy()
    {
        BroadcastManager.GetInstance().unregister(name, "PropertyData");
    }

	void Start () {
        float sizeratio = Global.dp2px(38);
        // Insets the container by 38dp on each side and by 19dp at top and bottom. With dp2px(38)
        // = 76 and tran 400 wide, the x anchors are 0.19 and 0.81.
        container.anchorMax = new Vector2(1 - sizeratio / tran.rect.width, 1 - sizeratio / tran.rect.height/2);
        container.anchorMin = new Vector2(sizeratio / tran.rect.width,  sizeratio / tran.rect.height / 2);
        container.sizeDelta = Vector2.zero;
        board.anchorMax = Vector2.one;
        board.anchorMin = Vector2.zero;
        if (container.rect.height > Global.dp2px(160))
        {
            sr.vertical = false;
            board.sizeDelta =  Vector2.zero;

            for (int i = 0; i < trans.Length; i++)
            {
                // Row 0 gets the lowest band; with six rows it spans 0 to 1/6 of the board.
                trans[i].anchorMax = new Vector2(1, (i + 1) * 1f / trans.Length);
                trans[i].anchorMin = new Vector2(0, i * 1f / trans.Length );
                propertys[i].SetPos();
            }
        }
        else
        {
            sr.vertical = true;
            // Grows the board so the scroll content totals 234dp, exactly six 39dp rows.
            board.sizeDelta = new Vector2(0, Global.dp2px(234) - container.rect.height);

            for (int i = 0; i < trans.Length; i++)
            {
                trans[i].anchorMax = Vector2.one;
                trans[i].anchorMin = new Vector2(0, 1);
                trans[i].offsetMin = new Vector2(0,-Global.dp2px(39));
                // Rows hang from the top edge, with row i starting i × 39dp down.
                trans[i].anchoredPosition = new Vector2(0, -i * Global.dp2px(39));
                propertys[i].SetPos();
            }
        }
        // The labels follow the same order as the values filled in Show.
        propertys[0].propertystr = "解决问题";
        propertys[1].propertystr = "计算"; 
        propertys[2].propertystr = "精准度";
        propertys[3].propertystr = "注意力";
        propertys[4].propertystr = "速度"; 
        propertys[5].propertystr = "记忆力";
	}

    void Show(JsonData data)
    {
        if (string.IsNullOrEmpty(data.ToJson()))
        {
            return;
        }
        int[] ps = new int[6];
        ps[0] = Global.convert(data["prop"]["psolving"],200);
        ps[1] = Global.convert(data["prop"]["calc"], 200);
        ps[2] = Global.convert(data["prop"]["flexi"],200);
        ps[3] = Global.convert(data["prop"]["focus"],200);
        ps[4] = Global.convert(data["prop"]["speed"],200);
        ps[5] = Global.convert(data["prop"]["memory"], 200);
        // max starts at 0, so it never falls below zero, and every row is drawn against this one
        // shared maximum.
        int max = 0;
        for (int i = 0; i < ps.Length; i++)
        {
            max = Mathf.Max(max,ps[i]);
        }
        for (int i = 0; i < ps.Length; i++)
        {
            propertys[i].Draw(ps[i], max);
        }

    }

}
