/*
 * Runs a two-square colour game on a GridManager. Each square shows a colour-name text, the second
 * square's text is tinted by colorcode, and the player taps one of two buttons whose index is
 * checked against the question's answer. 50 questions are generated once in Awake. Each tap
 * broadcasts a sendScoreData record and moves to the next question, right or wrong. Every third
 * wrong tap shows the tip, and a correct tap hides it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(CreateQuestions))]
//颜色辨别类
public class TrueColor : MonoBehaviour
{
    /// <summary>
    /// Found among the children in Awake; its prefabsList supplies the two squares after
    /// setGridV(2).
    /// </summary>
    private GridManager gm;
    private CreateQuestions cq;

    private int color1;                                //文本1颜色
    private int color2;                                //文本2颜色
    private int colorcode;                             //文本2待改变颜色
    private int answer;                               //答案
    private int questionIndex;                        //当前题目进度
    private int clickWrong;                             //错误次数 达到3次显示提示

    private long startTime;
    private int responseTime;
    private bool isPK = false;                         //判断是否是pk场景

    public GameObject tip;

    private JsonData resultData = new JsonData();                             //PK场景的题目数据
    private List<GridManagerNew.Question> questions = new List<GridManagerNew.Question>();  //同步训练场景的题目数据
    private List<SquareManager> sqm = new List<SquareManager>();
    public List<Button> buttons = new List<Button>();


    void Awake()
    {
        gm = GetComponentInChildren<GridManager>();
        cq = GetComponent<CreateQuestions>();
        questions = cq.randomQuestionsForTrueColor(50);

        for (int i = 0; i < 2; i++)
        {
            buttons[i].GetComponent<Kuang>().onPositionClick += new Kuang.PositionClickEventHandler(OnReturnPosition);
            buttons[i].GetComponent<Kuang>().setIndex(i);
            // Font sizes are given in dp, converted to pixels with Global.dp2px, and truncated to
            // int.
            buttons[i].GetComponentInChildren<Text>().fontSize = ((int)Global.dp2px(16f));
        }

        tip.GetComponent<Text>().fontSize = ((int)Global.dp2px(15f));
    }
    // Use this for initialization
    void Start()
    {
        // setGridV(2) comes before Init, which takes the first two entries of gm.prefabsList into
        // sqm. The loop below needs sqm to be filled first.
        gm.setGridV(2);
        Init();
        for (int i = 0; i < 2; i++)
        {
            sqm[i].setSquareActive(true, true, false);
            // Both texts start black; setColor later retints only square 1.
            sqm[i].setTextColor(0, 0, 0, 255);
            sqm[i].setBackgroundImage("Images/bianli1");
            sqm[i].setSquareImageType(Image.Type.Simple, true);
        }
        InitData();
        StartCoroutine(showQuestions());
    }

    private void Init()
    {
        for (int i = 0; i < 2; i++)
        {
            sqm.Add(gm.prefabsList[i].GetComponent<SquareManager>());
        }
    }

    private void InitData()
    {
        color1 = (int)questions[questionIndex].data3["color1"];
        color2 = (int)questions[questionIndex].data3["color2"];
        colorcode = (int)questions[questionIndex].data3["colorcode"];
        answer = (int)questions[questionIndex].data3["answer"];
    }

    //展示题目
    private IEnumerator showQuestions()
    {
        yield return null;
        // Square 0 keeps the black set in Start; only square 1 gets the colorcode tint each
        // question.
        sqm[0].setText((int)Global.dp2px(30f), setColorText(color1));
        sqm[1].setText((int)Global.dp2px(30f), setColorText(color2));
        setColor(1,colorcode);
        sqm[0].setSquareActive(true, true, false);
        sqm[1].setSquareActive(true, true, false);
        // The response clock starts once the texts are set, one frame after this coroutine starts.
        startTime = System.DateTime.Now.Ticks;
    }

    private void OnReturnPosition(int pos)
    {
        JsonData result = new JsonData();
        // Milliseconds from ticks (10,000 per ms). The clock is restarted by the next
        // showQuestions, not here.
        responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
        result["correct"] = pos == answer;
        result["resptime"] = responseTime;
        result["timestamp"] = Global.ComTime();
        BroadcastManager.GetInstance().BroadCast("sendScoreData", result);
        if (pos == answer)
        {
            tip.SetActive(false);
            StartCoroutine(refreshQuestions());
        }
        else
        {
            clickWrong++;
            StartCoroutine(refreshQuestions());
        }
        // Checked after both branches, so the third wrong tap shows the tip and resets the count.
        // A correct tap does not reset it: wrong, right, wrong, wrong shows the tip on the last
        // tap.
        if (clickWrong == 3)
        {
            clickWrong = 0;
            tip.SetActive(true);
        }
    }

    /// <summary>
    /// Hides both squares, waits 0.1 s, then loads and shows the next question.
    /// </summary>
    private IEnumerator refreshQuestions()
    {
        sqm[0].setSquareActive(false, true, false);
        sqm[1].setSquareActive(false, true, false);
        yield return new WaitForSeconds(0.1f);
        questionIndex++;
        InitData();
        StartCoroutine(showQuestions());
    }

    /// <summary>
    /// Codes 1–4 each give one of four colour-name strings; any other code gives an empty string.
    /// </summary>
    private string setColorText(int ctext)
    {
        string text = string.Empty;
        switch (ctext)
        {
            case 1:
                text = "蓝色";
                break;
            case 2:
                text = "橙色";
                break;
            case 3:
                text = "紫色";
                break;
            case 4:
                text = "绿色";
                break;
        }
        return text;
    }

    /// <summary>
    /// Codes 1–8 each set a fixed RGBA tint on the square at pos; other codes leave its colour
    /// unchanged. setColorText names only codes 1–4.
    /// </summary>
    private void setColor(int pos, int colorIndex)
    {
        switch (colorIndex)
        {
            case 1:
                sqm[pos].GetComponent<SquareManager>().setTextColor(86, 170, 255, 255);
                break;
            case 2:
                sqm[pos].GetComponent<SquareManager>().setTextColor(255, 105, 80, 255);
                break;
            case 3:
                sqm[pos].GetComponent<SquareManager>().setTextColor(153, 102, 255, 255);
                break;
            case 4:
                sqm[pos].GetComponent<SquareManager>().setTextColor(3, 184, 153, 255);
                break;
            case 5:
                sqm[pos].GetComponent<SquareManager>().setTextColor(225, 219, 113, 255);
                break;
            case 6:
                sqm[pos].GetComponent<SquareManager>().setTextColor(134, 102, 102, 255);
                break;
            case 7:
                sqm[pos].GetComponent<SquareManager>().setTextColor(255, 102, 153, 255);
                break;
            case 8:
                sqm[pos].GetComponent<SquareManager>().setTextColor(248, 200, 45, 255);
                break;
        }
    }
}
