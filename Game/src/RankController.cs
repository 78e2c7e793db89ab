/*
 * Compares six player properties before and after a game and marks each with an arrow or a bar.
 * Start loads the starting values from the "PropertyData" string in PlayerPrefs into both arrays.
 * A later "PropertyData" broadcast replaces only the result values, and a "rankResult" broadcast
 * draws all six comparisons and reads the user's rank. initData also writes resultValues, so a
 * broadcast handled before Start would be overwritten.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using LitJson;

public class RankController : MonoBehaviour
{
    Sprite arrow;           //上升或下降箭头
    Sprite bar;             //不变状态条  
    int initRank;           //初试段位值
    int resultRank;         //结果段位值
    public List<Text> property = new List<Text>();     //显示属性
    public List<Image> result = new List<Image>();   //显示比较结果

    /// <summary>
    /// Both arrays use the index order speed, focus, flexi, psolving, calc, memory, which matches
    /// result[0] to result[5].
    /// </summary>
    readonly double[] initValues = new double[6]; //6个属性的值
    readonly double[] resultValues = new double[6];//6个属性的值

    private void Awake()
    {
        arrow = Resources.Load<Sprite>("Images/arrow");           //上升或下降箭头
        bar = Resources.Load<Sprite>("Images/bar");             //不变状态条  

        BroadcastManager.GetInstance().register(this.GetType().Name, "rankResult", showRankResult);
        BroadcastManager.GetInstance().register(this.GetType().Name, "PropertyData", resultData);
    }

    void Start()
    {
        initData();
    }

    private void OnDestroy()
    {
        BroadcastManager.GetInstance().unregister(this.GetType().Name, "rankResult");
        BroadcastManager.GetInstance().unregister(this.GetType().Name, "PropertyData");
    }

    /// <summary>
    /// 显示段位结果
    /// </summary>
    void showRankResult(JsonData data)
    {
        // result must hold at least six images, one per property index.
        rankResult(0);
        rankResult(1);
        rankResult(2);
        rankResult(3);
        rankResult(4);
        rankResult(5);
        rankChange();
    }

    /// <summary>
    /// 段位变化条显示
    /// </summary>
    void rankChange()
    {
        // Only reads the post-match rank and logs it beside the starting rank; nothing is drawn
        // here.
        resultRank = LoginManager.GetInstance().user.rank;
        Utils.print(LogLevel.DEBUG, "InitRank :{0},ResultRank :{1}", initRank, resultRank);
    }

    /// <summary>
    /// 属性段位值显示
    /// </summary>
    void rankResult(int i)
    {
        // Logged-out users get the neutral grey bar whatever the values are.
        if (LoginManager.GetInstance().LoginState)
        {
            double tmp = resultValues[i] - initValues[i];
            Utils.print(LogLevel.DEBUG, "{0}: init:{1} result:{2} temp: {3}", i, initValues[i], resultValues[i], tmp);
            // Differences within 1e-8 count as unchanged and get the grey bar. A rise gets a
            // red-toned arrow, and a fall gets a blue-toned arrow turned 180 degrees. For example,
            // init 120 and result 125 give +5 and an upward arrow.
            if (Math.Abs(tmp) < 1e-8f)
            {
                result[i].sprite = bar;
                result[i].color = new Color32(0xAF, 0xBD, 0xC4, 0xff);
            }
            else if (tmp > 0)
            {
                result[i].sprite = arrow;
                result[i].color = new Color32(0xFF, 0x88, 0x80, 0xff);
            }
            else
            {
                result[i].sprite = arrow;
                result[i].color = new Color32(0x52, 0xCB, 0xD6, 0xff);
                result[i].rectTransform.eulerAngles = new Vector3(0, 0, 180f);
            }
        }
        else
        {
            result[i].sprite = bar;
            result[i].color = new Color32(0xAF, 0xBD, 0xC4, 0xff);
        }
    }

    /// <summary>
    /// 段位属性初始化
    /// </summary>
    void initData()
    {
        string propresult = PlayerPrefs.GetString("PropertyData");
        JsonData data = new JsonData();
        // With no stored string, both arrays stay at 0.
        if (!string.IsNullOrEmpty(propresult))
        {
            data = JsonMapper.ToObject(propresult);
            try
            {
                initValues[0] = Global.convert(data["prop"]["speed"], 200);
                initValues[1] = Global.convert(data["prop"]["focus"], 200);
                initValues[2] = Global.convert(data["prop"]["flexi"], 200);
                initValues[3] = Global.convert(data["prop"]["psolving"], 200);
                initValues[4] = Global.convert(data["prop"]["calc"], 200);
                initValues[5] = Global.convert(data["prop"]["memory"], 200);
                initRank = LoginManager.GetInstance().user.rank;

                // Filling resultValues with the same values makes all six show the bar until a
                // PropertyData broadcast arrives.
                resultValues[0] = Global.convert(data["prop"]["speed"], 200);
                resultValues[1] = Global.convert(data["prop"]["focus"], 200);
                resultValues[2] = Global.convert(data["prop"]["flexi"], 200);
                resultValues[3] = Global.convert(data["prop"]["psolving"], 200);
                resultValues[4] = Global.convert(data["prop"]["calc"], 200);
                resultValues[5] = Global.convert(data["prop"]["memory"], 200);
                resultRank = LoginManager.GetInstance().user.rank;
            }
            catch
            {
                // Any exception, such as a missing key, stops the filling. Entries already
                // assigned keep their new values and the rest stay as they were.
                Debug.Log("No Such Key");
            }
        }
    }

    /// <summary>
    /// 收到信数据处理
    /// </summary>
    void resultData(JsonData data)
    {
        Utils.print(LogLevel.DEBUG, "RankResultData:{0} ", data.ToJson());
        // Uses the same keys and conversion as initData but changes only resultValues; a failure
        // partway leaves the later entries unchanged.
        try
        {
            resultValues[0] = Global.convert(data["prop"]["speed"], 200);
            resultValues[1] = Global.convert(data["prop"]["focus"], 200);
            resultValues[2] = Global.convert(data["prop"]["flexi"], 200);
            resultValues[3] = Global.convert(data["prop"]["psolving"], 200);
            resultValues[4] = Global.convert(data["prop"]["calc"], 200);
            resultValues[5] = Global.convert(data["prop"]["memory"], 200);
        }
        catch
        {
            Debug.Log("No Such Key");
        }
    }
}
