/*
 * Draws a seven-column bar chart of player attributes. Each column shows a target value on top, a
 * bar filled by the ratio of the stored attribute value to that target, the current value, and a
 * fixed label underneath. A level-data broadcast goes straight to UpdateGradeData. A property-data
 * broadcast first looks up the current level's entry in the stored level table and then forwards
 * it there. UpdateGradeData pulls seven targets out of the JSON and calls DrawTable, which builds
 * the UI once through CreatTable, reads current values from PlayerPrefs and starts one bar
 * animation per column. The column arrays, the label list and the color list all share one index
 * order, from experience to memory.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GradeTable : MonoBehaviour
{
    /// <summary>
    /// The chart's own RectTransform. Every anchor fraction below is a distance divided by its
    /// width or height, so the rect must already have its laid-out size when CreatTable runs.
    /// </summary>
    private RectTransform tran;

    /// <summary>
    /// Column count. It must match the seven labels, the first seven colors and the seven-entry
    /// arrays built in DrawTable and UpdateGradeData, which all use the same index order.
    /// </summary>
    private int itemcount = 7;             //表元素个数
    /// <summary>
    /// Column width before conversion; CreatTable replaces it once with Global.dp2px of itself.
    /// </summary>
    private float itemsize = 25;         //单元元素大小
    /// <summary>
    /// Gap between columns, computed in CreatTable so that seven columns and six gaps fill the full
    /// width.
    /// </summary>
    private float spacesize = 0;          //间距
    public GameObject itemprefab;
    public Text textprefab;

    /// <summary>
    /// Per-column elements, one entry per index: background track, animated bar, dot on the
    /// baseline, target text, current value text and label text.
    /// </summary>
    private RectTransform[] itembgs;
    private RectTransform[] itembars;
    private RectTransform[] itempoints;
    private Text[] gradevalues;
    private Text[] values;
    private Text[] propertynames;

    /// <summary>
    /// One color per column, then a final light grey used for every track and its caps, so it holds
    /// eight entries once built.
    /// </summary>
    private List<Color32> colorlist = new List<Color32>();
    private List<string> propertylist = new List<string>();
    /// <summary>
    /// Set once the UI exists, so CreatTable does not append to the lists again or duplicate the
    /// elements.
    /// </summary>
    private bool hadinited = false;

    // Use this for initialization
    void Awake()
    {
        // Registered under this object's name; OnDestroy unregisters with the same name and
        // message keys.
        BroadcastManager.GetInstance().register(name, "GradeLevelUpdate", UpdateGradeData);
        BroadcastManager.GetInstance().register(name, "PropertyData", ReFreshPage);
    }

    void OnDestroy()
    {
        BroadcastManager.GetInstance().unregister(name, "GradeLevelUpdate");
        BroadcastManager.GetInstance().unregister(name, "PropertyData");
    }

    //初始化各个表
    void CreatTable()
    {
        if (hadinited)
        {
            return;
        }
        propertylist.Add("经验值");
        propertylist.Add("速度");
        propertylist.Add("注意力");
        propertylist.Add("精准度");
        propertylist.Add("解决问题");
        propertylist.Add("计算");
        propertylist.Add("记忆力");

        colorlist.Add(new Color32(252, 101, 101, 255));
        // Column 0 keeps the fixed color added just above; the other columns take theirs from
        // Global.GetPropertyColor by label.
        for (int i = 1; i < propertylist.Count; i++)
        {
            colorlist.Add(Global.GetPropertyColor(propertylist[i]));
        }
        colorlist.Add(new Color32(237, 237, 237, 255));

        // Converted here rather than at the field, and guarded by hadinited, so the conversion
        // happens only once.
        itemsize = Global.dp2px(itemsize);
        tran = GetComponent<RectTransform>();
        // Seven columns and six gaps span the width: with a 400-wide rect and itemsize 50,
        // spacesize = (400 - 350) / 6 ≈ 8.33. A rect narrower than 7 × itemsize gives a negative
        // gap, and the columns overlap.
        spacesize = (tran.rect.width - itemcount * itemsize) / (itemcount - 1);
        itembgs = new RectTransform[itemcount];
        itembars = new RectTransform[itemcount];
        itempoints = new RectTransform[itemcount];
        gradevalues = new Text[itemcount];
        values = new Text[itemcount];
        propertynames = new Text[itemcount];

        // Thin grey baseline: both anchors sit 56 dp up from the bottom, inset 12 dp on each side,
        // and offsetMax gives it a height of 1.
        RectTransform hand_bg = Instantiate(itemprefab).GetComponent<RectTransform>();
        hand_bg.SetParent(tran);
        float x_offset = Global.dp2px(12) / tran.rect.width;
        float y_offset = Global.dp2px(56) / tran.rect.height;
        hand_bg.anchorMin = new Vector2(x_offset, y_offset);
        hand_bg.anchorMax = new Vector2(1 - x_offset, y_offset);
        hand_bg.offsetMin = Vector2.zero;
        hand_bg.offsetMax = new Vector2(0, 1);
        hand_bg.anchoredPosition = Vector2.zero;
        hand_bg.GetComponent<Image>().color = new Color32(218, 218, 218, 255);

        // Invisible container, with its Image disabled, spanning the full width between 76 dp from
        // the bottom and 78 dp from the top. Tracks and bars are parented to it, so their vertical
        // anchors are fractions of this band.
        RectTransform mycontent = Instantiate(itemprefab).GetComponent<RectTransform>();
        mycontent.SetParent(tran);
        mycontent.GetComponent<Image>().enabled = false;
        mycontent.anchorMin = new Vector2(0, Global.dp2px(76) / tran.rect.height);
        mycontent.anchorMax = new Vector2(1, 1 - Global.dp2px(78) / tran.rect.height);
        mycontent.offsetMin = Vector2.zero;
        mycontent.offsetMax = Vector2.zero;
        mycontent.anchoredPosition = Vector2.zero;
        for (int i = 0; i < itemcount; i++)
        {
            // Horizontal center of column i as a width fraction. With the numbers above, column 0
            // sits at 25 / 400 = 0.0625 and column 6 at (25 + 6 × 58.33) / 400 ≈ 0.9375.
            float move_size_percent = ((itemsize / 2 + itemsize * i + spacesize * i) / tran.rect.width);
            gradevalues[i] = Instantiate(textprefab);
            gradevalues[i].transform.SetParent(tran);
            float other_offset = 1 - Global.dp2px(36) / tran.rect.height;
            gradevalues[i].GetComponent<RectTransform>().anchorMin = new Vector2(move_size_percent, other_offset);
            gradevalues[i].GetComponent<RectTransform>().anchorMax = new Vector2(move_size_percent, other_offset);
            // Each text box is one column pitch wide (itemsize + spacesize), so neighbouring texts
            // meet without overlapping.
            gradevalues[i].GetComponent<RectTransform>().sizeDelta = new Vector2(spacesize + itemsize, Global.dp2px(20));
            gradevalues[i].GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            gradevalues[i].fontSize = (int)Global.dp2px(13);
            gradevalues[i].color = new Color32(154, 154, 154, 255);

            propertynames[i] = Instantiate(textprefab);
            propertynames[i].transform.SetParent(tran);
            float other_offset2 = Global.dp2px(20) / tran.rect.height;
            propertynames[i].GetComponent<RectTransform>().anchorMax = new Vector2(move_size_percent, other_offset2);
            propertynames[i].GetComponent<RectTransform>().anchorMin = new Vector2(move_size_percent, other_offset2);
            propertynames[i].GetComponent<RectTransform>().sizeDelta = new Vector2(spacesize + itemsize, Global.dp2px(20));
            propertynames[i].GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            propertynames[i].fontSize = (int)Global.dp2px(10);
            propertynames[i].color = new Color32(89, 89, 89, 255);
            // Labels are set only here; DrawTable changes just the target and value texts.
            propertynames[i].text = propertylist[i];

            values[i] = Instantiate(textprefab);
            values[i].transform.SetParent(tran);
            float other_offset3 = Global.dp2px(37) / tran.rect.height;
            values[i].GetComponent<RectTransform>().anchorMax = new Vector2(move_size_percent, other_offset3);
            values[i].GetComponent<RectTransform>().anchorMin = new Vector2(move_size_percent, other_offset3);
            values[i].GetComponent<RectTransform>().sizeDelta = new Vector2(spacesize + itemsize, Global.dp2px(20));
            values[i].GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            values[i].fontSize = (int)Global.dp2px(16);
            values[i].color = new Color32(89, 89, 89, 255);

            //创建小圆点
            itempoints[i] = Instantiate(itemprefab).GetComponent<RectTransform>();
            itempoints[i].transform.SetParent(tran);
            // Dots share the baseline's height of 56 dp from the bottom, so each one sits on that
            // line under its column.
            float other_offset1 = Global.dp2px(56) / tran.rect.height;
            var pos = new Vector2(move_size_percent, other_offset1);
            itempoints[i].anchorMax = pos;
            itempoints[i].anchorMin = pos;
            itempoints[i].sizeDelta = new Vector2(Global.dp2px(8), Global.dp2px(8));
            itempoints[i].anchoredPosition = Vector2.zero;
            itempoints[i].GetComponent<Image>().color = colorlist[i];
            itempoints[i].GetComponent<Image>().sprite = Global.LoadSprite("Textures/bgpoint");

            itembgs[i] = Instantiate(itemprefab).GetComponent<RectTransform>();
            itembgs[i].SetParent(mycontent);
            // Left and right edges of column i as width fractions. They remain valid inside
            // mycontent because it spans the chart's full width, and the bar reuses them so it
            // covers its track exactly.
            float x1 = (itemsize * i + spacesize * i) / tran.rect.width;
            float x2 = (itemsize + itemsize * i + spacesize * i) / tran.rect.width;
            var v1 = new Vector2(x1, 0);
            var v2 = new Vector2(x2, 1);
            itembgs[i].anchorMin = v1;
            itembgs[i].anchorMax = v2;
            itembgs[i].sizeDelta = Vector2.zero;
            itembgs[i].anchoredPosition = Vector2.zero;
            itembgs[i].GetComponent<Image>().color = colorlist[colorlist.Count - 1];

            // Cap images extend 12 dp below and above each track, outside its rect, using separate
            // down and up sprites.
            RectTransform down = Instantiate(itemprefab).GetComponent<RectTransform>();
            down.SetParent(itembgs[i]);
            down.anchorMin = new Vector2(0, 0);
            down.anchorMax = new Vector2(1, 0);
            down.offsetMin = new Vector2(0, -Global.dp2px(12));
            down.offsetMax = Vector2.zero;
            down.GetComponent<Image>().color = colorlist[colorlist.Count - 1];
            down.GetComponent<Image>().sprite = Global.LoadSprite("Textures/bghatdown");

            RectTransform up = Instantiate(itemprefab).GetComponent<RectTransform>();
            up.SetParent(itembgs[i]);
            up.anchorMin = new Vector2(0, 1);
            up.anchorMax = new Vector2(1, 1);
            up.offsetMin = Vector2.zero;
            up.offsetMax = new Vector2(0, Global.dp2px(12));
            up.GetComponent<Image>().color = colorlist[colorlist.Count - 1];
            up.GetComponent<Image>().sprite = Global.LoadSprite("Textures/bghatup");

            //创建数据条
            itembars[i] = Instantiate(itemprefab).GetComponent<RectTransform>();
            itembars[i].SetParent(mycontent);
            itembars[i].anchorMin = v1;
            itembars[i].anchorMax = v2;
            itembars[i].sizeDelta = Vector2.zero;
            // anchorMin.y stays 0, so changing anchorMax.y moves only the bar's top edge; that
            // height fraction is what DrawTable animates.
            itembars[i].pivot = new Vector2(0.5f, 0);
            itembars[i].anchoredPosition = Vector2.zero;

            // The bar and its caps use the column color at alpha 128 over the grey track.
            Color32 color = new Color32(colorlist[i].r, colorlist[i].g, colorlist[i].b, 128);
            itembars[i].GetComponent<Image>().color = color;
            RectTransform down1 = Instantiate(itemprefab).GetComponent<RectTransform>();
            down1.SetParent(itembars[i]);
            down1.anchorMin = new Vector2(0, 0);
            down1.anchorMax = new Vector2(1, 0);
            down1.pivot = new Vector2(0.5f, 1);
            down1.anchoredPosition = Vector2.zero;
            down1.offsetMin = new Vector2(0, -Global.dp2px(12));
            down1.offsetMax = Vector2.zero;
            down1.GetComponent<Image>().color = color;
            down1.GetComponent<Image>().sprite = Global.LoadSprite("Textures/bghatdown");

            RectTransform up1 = Instantiate(itemprefab).GetComponent<RectTransform>();
            up1.SetParent(itembars[i]);
            up1.anchorMin = new Vector2(0, 1);
            up1.anchorMax = new Vector2(1, 1);
            up1.pivot = new Vector2(0.5f, 0);
            up1.anchoredPosition = Vector2.zero;
            up1.offsetMin = Vector2.zero;
            up1.offsetMax = new Vector2(0, Global.dp2px(12));
            up1.GetComponent<Image>().color = color;
            up1.GetComponent<Image>().sprite = Global.LoadSprite("Textures/bghatup");

            // Starting staircase before any data arrives: column i reaches (i + 1) / 7 of the
            // band, so 1/7 for column 0 and full height for column 6.
            itembars[i].anchorMax = new Vector2(itembars[i].anchorMax.x, (i + 1) * 1f / itemcount);
            hadinited = true;
        }
    }

    /// <summary>
    /// The array of targets is indexed like the columns and needs at least itemcount entries. The
    /// UI is built even while inactive, but it is only updated while active and enabled, since a
    /// coroutine cannot start on an inactive object.
    /// </summary>
    void DrawTable(float[] gradevaluesin)
    {
        if (!hadinited)
        {
            CreatTable();
        }
        if(!isActiveAndEnabled)
        {
            return;
        }
        // Logged-in players read values from PropertyData, others from DefaultPropertyData. Either
        // string must parse as JSON with a prop object holding all seven keys.
        string realproperty = string.Empty;
        if (LoginManager.GetInstance().LoginState)
        {
            realproperty = PlayerPrefs.GetString("PropertyData");  //获取所有属性值
        }
        else
        {
            realproperty = PlayerPrefs.GetString("DefaultPropertyData");  //获取所有属性值
        }
        JsonData p = LitJson.JsonMapper.ToObject(realproperty);
        float[] realvalue = new float[itemcount];
        // Current values in column order. These keys sit under prop, while UpdateGradeData reads
        // experience at the top level and the rest under bar.
        realvalue[0] = Global.convert(p["prop"]["exp"], 200);
        realvalue[1] = Global.convert(p["prop"]["speed"], 200);
        realvalue[2] = Global.convert(p["prop"]["focus"], 200);
        realvalue[3] = Global.convert(p["prop"]["flexi"], 200);
        realvalue[4] = Global.convert(p["prop"]["psolving"], 200);
        realvalue[5] = Global.convert(p["prop"]["calc"], 200);
        realvalue[6] = Global.convert(p["prop"]["memory"], 200);
        for (int i = 0; i < itemcount; i++)
        {
            // A zero target is never divided by; its bar goes straight to full height. Otherwise
            // the bar animates to value / target capped at 1, for example 150 / 200 = 0.75 and 300
            // / 200 = 1.
            if (!gradevaluesin[i].Equals(0))
            {
                StartCoroutine(DoAnimation(itembars[i], Mathf.Min(realvalue[i] / gradevaluesin[i], 1)));
            }
            else
            {
                itembars[i].anchorMax = new Vector2(itembars[i].anchorMax.x, 1);
            }

            // Large numbers are shortened to one decimal: 2,500,000 shows 2.5m, 1,500 shows 1.5k
            // and 999 shows 999.
            if (gradevaluesin[i] >= 1000000)
            {
                gradevalues[i].text = string.Format("{0}m", (gradevaluesin[i] / 1000000f).ToString("F1"));
            }
            else if (gradevaluesin[i] >= 1000)
            {
                gradevalues[i].text = string.Format("{0}k", (gradevaluesin[i] / 1000f).ToString("F1"));
            }
            else
            {
                gradevalues[i].text = string.Format("{0}", gradevaluesin[i].ToString("F0"));
            }

            if (realvalue[i] >= 1000000)
            {
                values[i].text = string.Format("{0}m", (realvalue[i] / 1000000f).ToString("F1"));
            }
            else if (realvalue[i] >= 1000)
            {
                values[i].text = string.Format("{0}k", (realvalue[i] / 1000f).ToString("F1"));
            }
            else
            {
                // Below 1000 the current value is floored, so 12.7 shows 12, whereas a target of
                // 12.7 is rounded by F0 to 13.
                values[i].text = Mathf.Floor(realvalue[i]).ToString("F0");
            }
        }
    }

    /// <summary>
    /// Experience is read from the top level of the entry and the other six values from its bar
    /// object, in the same order as the labels.
    /// </summary>
    void UpdateGradeData(JsonData data)
    {
        float[] levels = new float[7];
        levels[0] = Global.convert(data["exp"], 200);  //获取所有属性级别
        levels[1] = Global.convert(data["bar"]["speed"], 200);
        levels[2] = Global.convert(data["bar"]["focus"], 200);
        levels[3] = Global.convert(data["bar"]["flexi"], 200);
        levels[4] = Global.convert(data["bar"]["psolving"], 200);
        levels[5] = Global.convert(data["bar"]["calc"], 200);
        levels[6] = Global.convert(data["bar"]["memory"], 200);

        DrawTable(levels);
    }

    void ReFreshPage(JsonData data)
    {
        // Acts only when a level table is stored. The broadcast's level field indexes that table's
        // levels array, and the chosen entry becomes the new set of targets. Without LevelData the
        // chart stays unchanged.
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString("LevelData")))
        {
            int currentlevel = (int)data["level"];
            JsonData withmoreinfo = LitJson.JsonMapper.ToObject(PlayerPrefs.GetString("LevelData"));
            UpdateGradeData(withmoreinfo["levels"][currentlevel]);
        }
    }

    /// <summary>
    /// Raises the bar's top from 0 toward val at one height unit per second, so a full bar takes
    /// about a second. Each step waits a frame first, and the last step is clamped. When val ≤ 0
    /// the loop never runs and the final line sets the bar straight to val.
    /// </summary>
    private IEnumerator DoAnimation(RectTransform tr, float val)
    {
        float orival = 0;
        while (orival < val)
        {
            yield return 0;
            orival += Time.deltaTime * 1;
            if (orival > val)
            {
                orival = val;
            }
            tr.anchorMax = new Vector2(tr.anchorMax.x, orival);
        }
        tr.anchorMax = new Vector2(tr.anchorMax.x, val);
    }
}
