/*
 * Lays out Item instances built from a JSON list as a three-column grid inside a scroll view. Init
 * converts the dp margins and row height to pixels with Global.dp2px and enables vertical
 * scrolling only when the rows overflow the viewport. Each item is anchored top-left and placed by
 * its column and row index.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;

public class Table : MonoBehaviour
{
    public Item itemprefab;
    public ScrollRect sr;
    public RectTransform tran;
    public RectTransform containertran;
    public float itemheight;
    public Vector4 margin;
    int NUM_COLUMN = 3;
    public void Init(List<JsonData> list)
    {
        if (list.Count < 1)
        {
            return;
        }

        float y = Global.dp2px(margin.y) + Global.dp2px(margin.w);
        float x = Global.dp2px(margin.x) + Global.dp2px(margin.z);
        // Example: 7 entries give ceil(7 / 3) = 3 rows, so the height is three item heights plus
        // the top and bottom margins.
        float height = Mathf.CeilToInt(list.Count * 1f / NUM_COLUMN) * Global.dp2px(itemheight) + y;
        containertran.anchorMax = Vector2.one;
        containertran.anchorMin = Vector2.zero;
        if (height > tran.rect.height)
        {
            sr.vertical = true;
            containertran.offsetMax = Vector2.zero;
            // Stretching the container and then lowering its bottom edge by the overflow makes it
            // exactly as tall as the content.
            containertran.offsetMin =new Vector2(0, tran.rect.height - height);
        }
        else
        {
            sr.vertical = false;
        }

        float w = (tran.rect.width - x) / NUM_COLUMN;
        for (int i = 0; i < list.Count; i++)
        {
            Item item = Instantiate(itemprefab);
            RectTransform itemtran = item.GetComponent<RectTransform>();
            itemtran.SetParent(containertran);
            itemtran.localScale = Vector3.one;
            itemtran.pivot = new Vector2(0, 1);
            itemtran.anchorMax = new Vector2(0, 1);
            itemtran.anchorMin = new Vector2(0, 1);
            itemtran.offsetMax = new Vector2(w, 0);
            itemtran.offsetMin = new Vector2(0, -Global.dp2px(itemheight));
            itemtran.anchoredPosition = new Vector2((i % NUM_COLUMN) * w + Global.dp2px(margin.x), -Global.dp2px(margin.y) - (i / NUM_COLUMN) * Global.dp2px(itemheight));
            item.SetShow(list[i]);
        }
    }


    void Update()
    {

    }
}
