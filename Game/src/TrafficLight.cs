/*
 * Runs a traffic-light reaction game. 200 questions are generated at the stored diffvfortrain
 * level, and each one gives the index of the light to show. setImage fades that light up and then
 * enables stepping, and the player presses one of three pedal buttons. Every press plays that
 * pedal's CarStep animation. Once stepping is enabled, each press is scored and broadcast as
 * sendScoreData, but only a press matching the lit index moves on to the next question.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

//红绿灯
public class TrafficLight : MonoBehaviour {
    /// <summary>
    /// The same 0.2 is used for the fade duration, for the wait between fades, and as the dimmed
    /// alpha of unlit lights.
    /// </summary>
    private const float CROSSALPHATIME = 0.2f;      //红绿灯之间的切换时间
    private CreateQuestions cq;
    private long startTime;
    private int responseTime;
    private bool isPK = false;               //判断是否是pk场景
    private int nowLight;                       //当前题目的信号
    private int questionIndex = 0;
    /// <summary>
    /// Stays false until the first light has finished fading; presses before that only play the
    /// pedal animation.
    /// </summary>
    private bool canStep;
    public List<Sprite> images;
    public List<Image> lights = new List<Image>();
    public List<Animation> pedals = new List<Animation>();
    public List<Button> buttons = new List<Button>();

    private JsonData resultData = new JsonData();                             //PK场景的题目数据
    private List<GridManagerNew.Question> questions = new List<GridManagerNew.Question>();  //同步训练场景的题目数据
    
    void Awake()
    {
        cq = GetComponent<CreateQuestions>();
        isPK = String.IsNullOrEmpty(PlayerPrefs.GetString("trainID"));
        questions = cq.randomQuestionsForTrafficLight(PlayerPrefs.GetInt("diffvfortrain"), 200);
        isPK = false;
        if (isPK)
        {
            resultData = GameController.GetInstance().result;
        }

        // Buttons 0–2 report their own index through Kuang's onPositionClick, so pos in
        // OnReturnPosition equals the button index. This needs at least three buttons.
        for (int i = 0; i < 3; i++)
        {
            buttons[i].GetComponent<Kuang>().onPositionClick += new Kuang.PositionClickEventHandler(OnReturnPosition);
            buttons[i].GetComponent<Kuang>().setIndex(i);
        }
    }
    // Use this for initialization
    void Start() {
        InitData();
        StartCoroutine(showQuestions());
    }

    private void InitData()
    {
        // The question's number field is the light index, which OnReturnPosition compares with the
        // pedal position.
        nowLight = questions[questionIndex].number;
    }

    //展示题目
    private IEnumerator showQuestions()
    {
        yield return null;
        StartCoroutine(setImage(nowLight));
    }

    //踩脚踏的响应函数
    private void OnReturnPosition(int pos)
    {
        // Stopping a running CarStep lets rapid presses restart the animation each time.
        bool isPlaying = pedals[pos].IsPlaying("CarStep");
        if (isPlaying)
        {
            pedals[pos].Stop();
        }
        pedals[pos].Play("CarStep");
        if(canStep == true)
        {
            JsonData data = new JsonData();
            // Both outcomes record the time since the light came on and restart the clock, but
            // only a correct press loads the next light; a wrong press leaves the same light on.
            if (pos == nowLight)
            {
                responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
                startTime = System.DateTime.Now.Ticks;

                data["correct"] = true;
                data["resptime"] = responseTime;
                data["timestamp"] = Global.ComTime();
                StartCoroutine(refreshQuestions());
            }
            else
            {
                responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
                startTime = System.DateTime.Now.Ticks;

                data["correct"] = false;
                data["resptime"] = responseTime;
                data["timestamp"] = Global.ComTime();
            }
            BroadcastManager.GetInstance().BroadCast("sendScoreData", data);
        }
    }

    /// <summary>
    /// Waits a frame before advancing; once the index passes the last question, nothing more is
    /// shown.
    /// </summary>
    private IEnumerator refreshQuestions()
    {
        yield return null;
        questionIndex++;
        if (isPK)
        {

        }
        else
        {
            if (questionIndex < questions.Count)
            {
                InitData();
                StartCoroutine(showQuestions());
            }
        }
    }

    /// <summary>
    /// Index 0 lights lights[1], 1 lights lights[0], and 2 lights lights[2]. All three first fade
    /// to 0.2 alpha, and 0.2 s later the chosen one fades back to 1. Any other index skips the
    /// fades but still enables stepping.
    /// </summary>
    private IEnumerator setImage(int index)
    {
        switch (index)
        {
            case 0:
                lights[1].CrossFadeAlpha(CROSSALPHATIME, CROSSALPHATIME, false);
                lights[0].CrossFadeAlpha(CROSSALPHATIME, CROSSALPHATIME, false);
                lights[2].CrossFadeAlpha(CROSSALPHATIME, CROSSALPHATIME, false);
                yield return new WaitForSeconds(CROSSALPHATIME);
                lights[1].CrossFadeAlpha(1f, CROSSALPHATIME, false);
                lights[0].CrossFadeAlpha(CROSSALPHATIME, CROSSALPHATIME, false);
                lights[2].CrossFadeAlpha(CROSSALPHATIME, CROSSALPHATIME, false);
                break;
            case 1:
                lights[0].CrossFadeAlpha(CROSSALPHATIME, CROSSALPHATIME, false);
                lights[1].CrossFadeAlpha(CROSSALPHATIME, CROSSALPHATIME, false);
                lights[2].CrossFadeAlpha(CROSSALPHATIME, CROSSALPHATIME, false);
                yield return new WaitForSeconds(CROSSALPHATIME);
                lights[0].CrossFadeAlpha(1f, CROSSALPHATIME, false);
                lights[1].CrossFadeAlpha(CROSSALPHATIME, CROSSALPHATIME, false);
                lights[2].CrossFadeAlpha(CROSSALPHATIME, CROSSALPHATIME, false);
                break;
            case 2:
                lights[2].CrossFadeAlpha(CROSSALPHATIME, CROSSALPHATIME, false);
                lights[0].CrossFadeAlpha(CROSSALPHATIME, CROSSALPHATIME, false);
                lights[1].CrossFadeAlpha(CROSSALPHATIME, CROSSALPHATIME, false);
                yield return new WaitForSeconds(CROSSALPHATIME);
                lights[2].CrossFadeAlpha(1f, CROSSALPHATIME, false);
                lights[0].CrossFadeAlpha(CROSSALPHATIME, CROSSALPHATIME, false);
                lights[1].CrossFadeAlpha(CROSSALPHATIME, CROSSALPHATIME, false);
                break;
        }
        canStep = true;
        // The clock starts only after the fade wait, so the 0.2 s transition is not counted in
        // response time.
        startTime = System.DateTime.Now.Ticks;
    }
}
