/*
 * Runs a sequence of timed gesture questions, each naming one input type whose prompt comes from
 * getQuestionType. Codes from the SensorController on the same object are judged in
 * triggerHappened, while Update fills a countdown bar and scores a timeout. Questions come from a
 * shared JSON result or from a locally generated list, chosen once in Awake. Every answer or
 * timeout broadcasts sendScoreData and starts refreshQuestion, which pauses on a GOOD or BOOM
 * screen and then loads the next question through InitData and showQuestions, stopping when the
 * list runs out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;
using UnityEngine.UI;

/// <summary>
/// 题型，摇一摇
/// </summary>
public class ShakeMe : MonoBehaviour {

    private SensorController sc;
    public Text questionText;

    public Image progressBar;
    public Image dot1;
    public Image dot2;

    public Sprite greenDot;
    public Sprite redDot;
    public Sprite brownDot;

    public ParticleSystem ps;

    /// <summary>
    /// The progress bar is tinted from c1 at the start of the countdown toward c2 as per approaches
    /// 1.
    /// </summary>
    public Color32 c1;
    public Color32 c2;

    private bool canTrigger;//是否可以前进到下一题
    private bool isDontMove;
    /// <summary>
    /// Seconds allowed per question; replaced by each question's countdowntime in InitData.
    /// </summary>
    private float countDownTime = 1f;
    private bool canRefreshInUpdate = false; //是否可以刷新题目，避免多次调用

    private double t1;  //计时标记1
    private double t2;  //计时
    /// <summary>
    /// Fraction of the countdown elapsed, used for the bar's fill and colour; reset to 0 in
    /// refreshQuestion.
    /// </summary>
    private float per;
    /// <summary>
    /// Question source when isPK is true: a JSON object whose "questions" array holds entries with
    /// "type" and "countdowntime".
    /// </summary>
    private LitJson.JsonData resultData = new LitJson.JsonData();
    /// <summary>
    /// Question source when isPK is false, filled with 100 generated questions in Awake.
    /// </summary>
    private List<GridManagerNew.Question> questions = new List<GridManagerNew.Question>();
    /// <summary>
    /// Taps counted so far in the current multi-tap question; reset by refreshQuestion.
    /// </summary>
    private int tapCount = 0;
    private double tapTime1;
    private double tapTime2;
    /// <summary>
    /// Largest gap in seconds allowed between consecutive taps in the double and triple tap
    /// questions.
    /// </summary>
    private float CLICKTIME = 0.3f;
    /// <summary>
    /// Seconds a result stays on screen before the next question.
    /// </summary>
    private float WAITTIME = 0.5f;
    /// <summary>
    /// Milliseconds from the moment the question was shown to the answer or timeout.
    /// </summary>
    private int responseTime;
    private long startTime;

    /// <summary>
    /// True when questions are read from resultData, false when they are read from the local
    /// questions list; Awake decides which.
    /// </summary>
    private bool isPK = false;
    private int questionType;
    /// <summary>
    /// Index into whichever source isPK selects; advanced at the start of each result pause.
    /// </summary>
    private int questionIndex = 0;

    CreateQuestions cq;

    void Awake()
    {
        // Requires a SensorController and a CreateQuestions on the same GameObject; the
        // subscription routes every SensorController code to triggerHappened.
        sc = this.GetComponent<SensorController>();
        sc.OnEvent += new SensorController.nowEvent(triggerHappened);
        questionText.fontSize = (int)Global.dp2px(15f);
        cq = this.GetComponent<CreateQuestions>();

        // An empty or absent trainID selects the game controller's result data; otherwise the
        // training path below is taken.
        isPK = string.IsNullOrEmpty(PlayerPrefs.GetString("trainID"));

        if (isPK)
        {
            resultData = GameController.GetInstance().result;
        }
        else
        {
            resultData = TrainController.GetInstance().trainQuestions;
            // isPK is forced true so training JSON is read exactly like game data. Only when
            // TrainController has no questions does it fall back to 100 questions generated
            // locally with the stored difficulty.
            isPK = true;
            if(resultData == null)
            {
                isPK = false;
                questions = cq.randomQuestionsForBomb(PlayerPrefs.GetInt("diffvfortrain"),100);
            }
        }    

    }

    // Use this for initialization
    void Start ()
    {
        // InitData must run first because showQuestions reads the questionType it sets.
        InitData();
        showQuestions();           
    }

    // Update is called once per frame
    void Update ()
    {
        if (canTrigger)
        {
            // per grows by frame time divided by the countdown. With countDownTime 2 and 0.02 s
            // frames it rises 0.01 per frame and reaches 1 after about 2 s.
            per += 1.0f / countDownTime * Time.deltaTime;
            progressBar.fillAmount = per;
            progressBar.color = Color32.Lerp(c1, c2, per);

            // The timeout itself is measured in real time since t1, independently of per.
            t2 = Time.realtimeSinceStartup;

            //超时
            if (t2 - t1 > countDownTime && canRefreshInUpdate)
            {
                // Cleared first so the timeout branch cannot score the same question twice;
                // showQuestions re-arms it.
                canRefreshInUpdate = false;

                JsonData json = new JsonData();

                // Letting the clock run out counts as correct only for type 6, where showQuestions
                // sets isDontMove; for every other type it counts as wrong.
                if (isDontMove)
                {
                    // DateTime ticks are 100 ns, so dividing by 10000 gives milliseconds:
                    // 15,000,000 ticks after startTime report 1500.
                    responseTime = (int)((DateTime.Now.Ticks - startTime) / 10000);
                    json["correct"] = true;
                    json["resptime"] = responseTime;
                    json["timestamp"] = Global.ComTime();
                    BroadcastManager.GetInstance().BroadCast("sendScoreData", json);
                    StartCoroutine(refreshQuestion(true, WAITTIME));
                }
                else
                {
                    responseTime = (int)((DateTime.Now.Ticks - startTime) / 10000);
                    json["correct"] = false;
                    json["resptime"] = responseTime;
                    json["timestamp"] = Global.ComTime();
                    BroadcastManager.GetInstance().BroadCast("sendScoreData", json);

                    SoundManager.GetInstance().Vibration();
                    // The particle burst lasts WAITTIME seconds while the next question waits
                    // twice that long.
                    ps.startLifetime = WAITTIME;
                    ps.Play();
                    StartCoroutine(refreshQuestion(false, WAITTIME*2));//超时不通过单独延长1s
                }
            }
        }
    }

    /// <summary>
    /// Loads the type and countdown of the question at questionIndex from the source isPK selects,
    /// passing 1f to Global.convert as the countdown fallback. It also clears isDontMove, which
    /// showQuestions sets again.
    /// </summary>
    private void InitData()
    {
        if (isPK)
        {
            questionType = (int)resultData["questions"][questionIndex]["type"];
            countDownTime = Global.convert(resultData["questions"][questionIndex]["countdowntime"], 1f);
        }
        else
        {
            questionType = (int)questions[questionIndex].data3["type"];
            countDownTime = Global.convert(questions[questionIndex].data3["countdowntime"], 1f);
        }
       
        Utils.print(LogLevel.DEBUG, "TYPE: {0}   TIME:{1}", questionType, countDownTime);
        isDontMove = false;
    }

    /// <summary>
    /// Shows the prompt for questionType and resets both dots to brown. It then starts two clocks:
    /// t1 for the real-time timeout in Update and startTime for the reported response time. Setting
    /// canTrigger and canRefreshInUpdate reopens input and the timeout for the new question.
    /// </summary>
    private void showQuestions()
    {
        questionText.text = getQuestionType(questionType);
        dot1.sprite = brownDot;
        dot2.sprite = brownDot;

        //开始计时
        t1 = Time.realtimeSinceStartup;
        canTrigger = true;
        canRefreshInUpdate = true;
        isDontMove = questionType == 6 ? true : false;
        startTime = DateTime.Now.Ticks;
    }

    /// <summary>
    /// Judges one SensorController code against the current question and ignores codes that arrive
    /// while canTrigger is false, such as during a result pause or after the last question. Each
    /// judged answer broadcasts sendScoreData with correct, resptime and timestamp, then calls
    /// refreshQuestion. Its synchronous start clears canTrigger, so later codes for the same
    /// question are dropped.
    /// </summary>
    private void triggerHappened(int type)
    {
        JsonData json = new JsonData();
        Utils.print(LogLevel.DEBUG, "QuestionType: {0}  Type: {1}  Cantrigger: {2}", questionType, type, canTrigger);
        if (canTrigger)
        {
            switch (questionType)
            {
                // Code 1 is correct and code 5 is ignored, leaving the question open; any other
                // code is wrong.
                case (int)TrueColorAssets.QuestionType.单击:
                    if (type == 1)
                    {
                        responseTime = (int)((DateTime.Now.Ticks - startTime) / 10000);
                        json["correct"] = true;
                        json["resptime"] = responseTime;
                        json["timestamp"] = Global.ComTime();
                        BroadcastManager.GetInstance().BroadCast("sendScoreData", json);
                        StartCoroutine(refreshQuestion(true, WAITTIME));
                    }
                    else if (type != 5)
                    {
                        responseTime = (int)((DateTime.Now.Ticks - startTime) / 10000);
                        json["correct"] = false;
                        json["resptime"] = responseTime;
                        json["timestamp"] = Global.ComTime();
                        BroadcastManager.GetInstance().BroadCast("sendScoreData", json);

                        SoundManager.GetInstance().Vibration();
                        StartCoroutine(refreshQuestion(false, WAITTIME));
                    }
                    break;
                // The first code-1 event only records its time; the second decides the answer.
                // Taps at 10.00 and 10.25 s are 0.25 apart, under CLICKTIME 0.3, so they are
                // correct; taps at 10.00 and 10.40 s are wrong.
                case (int)TrueColorAssets.QuestionType.双击:
                    if (type == 1)
                    {
                        tapCount++;
                        if (tapCount == 1)
                        {
                            tapTime1 = Time.realtimeSinceStartup;
                        }

                        if (tapCount == 2)
                        {
                            tapTime2 = Time.realtimeSinceStartup;
                            if (tapTime2 - tapTime1 < CLICKTIME)
                            {
                                responseTime = (int)((DateTime.Now.Ticks - startTime) / 10000);
                                json["correct"] = true;
                                json["resptime"] = responseTime;
                                json["timestamp"] = Global.ComTime();
                                BroadcastManager.GetInstance().BroadCast("sendScoreData", json);
                                StartCoroutine(refreshQuestion(true, WAITTIME));
                            }
                            else
                            {
                                responseTime = (int)((DateTime.Now.Ticks - startTime) / 10000);
                                json["correct"] = false;
                                json["resptime"] = responseTime;
                                json["timestamp"] = Global.ComTime();
                                BroadcastManager.GetInstance().BroadCast("sendScoreData", json);

                                SoundManager.GetInstance().Vibration();
                                StartCoroutine(refreshQuestion(false, WAITTIME));
                            }

                        }
                    }
                    else if (type != 5)
                    {
                        responseTime = (int)((DateTime.Now.Ticks - startTime) / 10000);
                        json["correct"] = false;
                        json["resptime"] = responseTime;
                        json["timestamp"] = Global.ComTime();
                        BroadcastManager.GetInstance().BroadCast("sendScoreData", json);

                        SoundManager.GetInstance().Vibration();
                        StartCoroutine(refreshQuestion(false, WAITTIME));
                    }
                    break;
                // Only the SHAKE code is correct; every other code, including 5, is wrong.
                case (int)TrueColorAssets.QuestionType.摇晃:
                    if (type == (int)SK_InputEvents.SHAKE)
                    {
                        responseTime = (int)((DateTime.Now.Ticks - startTime) / 10000);
                        json["correct"] = true;
                        json["resptime"] = responseTime;
                        json["timestamp"] = Global.ComTime();
                        BroadcastManager.GetInstance().BroadCast("sendScoreData", json);
                        StartCoroutine(refreshQuestion(true, WAITTIME));
                    }
                    else
                    {
                        responseTime = (int)((DateTime.Now.Ticks - startTime) / 10000);
                        json["correct"] = false;
                        json["resptime"] = responseTime;
                        json["timestamp"] = Global.ComTime();
                        BroadcastManager.GetInstance().BroadCast("sendScoreData", json);

                        SoundManager.GetInstance().Vibration();
                        StartCoroutine(refreshQuestion(false, WAITTIME));
                    }
                    break;
                // The SWIPE code is correct and code 5 is ignored; anything else is wrong.
                case (int)TrueColorAssets.QuestionType.滑动:
                    if (type == (int)SK_InputEvents.SWIPE)
                    {
                        responseTime = (int)((DateTime.Now.Ticks - startTime) / 10000);
                        json["correct"] = true;
                        json["resptime"] = responseTime;
                        json["timestamp"] = Global.ComTime();
                        BroadcastManager.GetInstance().BroadCast("sendScoreData", json);
                        StartCoroutine(refreshQuestion(true, WAITTIME));
                    }
                    else if (type != 5)
                    {
                        responseTime = (int)((DateTime.Now.Ticks - startTime) / 10000);
                        json["correct"] = false;
                        json["resptime"] = responseTime;
                        json["timestamp"] = Global.ComTime();
                        BroadcastManager.GetInstance().BroadCast("sendScoreData", json);

                        SoundManager.GetInstance().Vibration();
                        StartCoroutine(refreshQuestion(false, WAITTIME));
                    }
                    break;
                // Only the TWOFINGER code is correct; any other code is wrong.
                case (int)TrueColorAssets.QuestionType.捏合:
                    if (type == (int)SK_InputEvents.TWOFINGER)
                    {
                        responseTime = (int)((DateTime.Now.Ticks - startTime) / 10000);
                        json["correct"] = true;
                        json["resptime"] = responseTime;
                        json["timestamp"] = Global.ComTime();
                        BroadcastManager.GetInstance().BroadCast("sendScoreData", json);
                        StartCoroutine(refreshQuestion(true, WAITTIME));
                    }
                    else
                    {
                        responseTime = (int)((DateTime.Now.Ticks - startTime) / 10000);
                        json["correct"] = false;
                        json["resptime"] = responseTime;
                        json["timestamp"] = Global.ComTime();
                        BroadcastManager.GetInstance().BroadCast("sendScoreData", json);

                        SoundManager.GetInstance().Vibration();
                        StartCoroutine(refreshQuestion(false, WAITTIME));
                    }
                    break;
                // Any event at all is wrong here, so a correct answer can only come from the
                // timeout in Update.
                case (int)TrueColorAssets.QuestionType.不动:  //两指操作，或者任何操作都不用等待另一个规则，直接执行
                    responseTime = (int)((DateTime.Now.Ticks - startTime) / 10000);
                    json["correct"] = false;
                    json["resptime"] = responseTime;
                    json["timestamp"] = Global.ComTime();
                    BroadcastManager.GetInstance().BroadCast("sendScoreData", json);

                    SoundManager.GetInstance().Vibration();
                    StartCoroutine(refreshQuestion(false, WAITTIME));
                    break;
                // Each gap between taps is checked separately, because after a quick second tap
                // tapTime1 moves to that tap. Taps at 0, 0.2 and 0.45 s give gaps of 0.2 and 0.25,
                // both under 0.3, so they are correct. A slow second tap fails at once, and the
                // tapCount reset in refreshQuestion keeps the third-tap check from running.
                case (int)TrueColorAssets.QuestionType.三连击:
                    if (type == 1)
                    {
                        tapCount++;
                        if (tapCount == 1)
                        {
                            tapTime1 = Time.realtimeSinceStartup;
                        }

                        if (tapCount == 2)
                        {
                            tapTime2 = Time.realtimeSinceStartup;
                            if (tapTime2 - tapTime1 < CLICKTIME)
                            {
                                //继续判断第三次
                                tapTime1 = tapTime2; //赋值开始下一次的判断
                            }
                            else
                            {
                                responseTime = (int)((DateTime.Now.Ticks - startTime) / 10000);
                                json["correct"] = false;
                                json["resptime"] = responseTime;
                                json["timestamp"] = Global.ComTime();
                                BroadcastManager.GetInstance().BroadCast("sendScoreData", json);

                                SoundManager.GetInstance().Vibration();
                                StartCoroutine(refreshQuestion(false, WAITTIME));
                            }
                        }

                        if (tapCount == 3)
                        {
                            tapTime2 = Time.realtimeSinceStartup;
                            if (tapTime2 - tapTime1 < CLICKTIME)
                            {
                                responseTime = (int)((DateTime.Now.Ticks - startTime) / 10000);
                                json["correct"] = true;
                                json["resptime"] = responseTime;
                                json["timestamp"] = Global.ComTime();
                                BroadcastManager.GetInstance().BroadCast("sendScoreData", json);
                                StartCoroutine(refreshQuestion(true, WAITTIME));
                            }
                            else
                            {
                                responseTime = (int)((DateTime.Now.Ticks - startTime) / 10000);
                                json["correct"] = false;
                                json["resptime"] = responseTime;
                                json["timestamp"] = Global.ComTime();
                                BroadcastManager.GetInstance().BroadCast("sendScoreData", json);

                                SoundManager.GetInstance().Vibration();
                                StartCoroutine(refreshQuestion(false, WAITTIME));
                            }

                        }
                    }
                    else if (type != 5)
                    {
                        responseTime = (int)((DateTime.Now.Ticks - startTime) / 10000);
                        json["correct"] = false;
                        json["resptime"] = responseTime;
                        json["timestamp"] = Global.ComTime();
                        BroadcastManager.GetInstance().BroadCast("sendScoreData", json);

                        SoundManager.GetInstance().Vibration();
                        StartCoroutine(refreshQuestion(false, WAITTIME));
                    }
                    break;
            }

        }
    }

    /// <summary>
    /// Ends the current question. The code before the yield runs as soon as StartCoroutine is
    /// called, so input and the timeout stop in the same frame as the answer. questionIndex is
    /// advanced before the pause, so after t seconds the Count check tells whether another question
    /// exists. If it does, that question is loaded and shown; otherwise the text is cleared, the
    /// dots go back to brown and canTrigger stays false, ending the round.
    /// </summary>
    IEnumerator refreshQuestion(bool result, float t)
    {
        tapCount = 0;
        canTrigger = false;

        questionIndex++;
        per = 0;
        progressBar.fillAmount = 0;

        if (result)
        {
            questionText.text = "GOOD!";
            dot1.sprite = greenDot;
            dot2.sprite = greenDot;
        }
        else
        {
            questionText.text = "BOOM!";
            dot1.sprite = redDot;
            dot2.sprite = redDot;
        }
        yield return new WaitForSeconds(t);

        if (isPK)
        {
            if (questionIndex < resultData["questions"].Count)
            {
                InitData();
                showQuestions();
            }
            else
            {            
                //题目发送完毕
                questionText.text = string.Empty;
                dot1.sprite = brownDot;
                dot2.sprite = brownDot;
            }
        }
        else
        {
            if (questionIndex < questions.Count)
            {
                InitData();
                showQuestions();
            }
            else
            {
                //题目发送完毕
                questionText.text = string.Empty;
                dot1.sprite = brownDot;
                dot2.sprite = brownDot;
            }
        }
    }

    /// <summary>
    /// Maps type codes 1 to 7 to the prompt text shown to the player; any other code gives an empty
    /// string.
    /// </summary>
    private string getQuestionType(int type)
    {
        string str = string.Empty;

        switch(type)
        {
            case 1:
                str = "单击";
                break;
            case 2:
                str = "双击";
                break;
            case 3:
                str = "摇晃";
                break;
            case 4:
                str = "滑动";
                break;
            case 5:
                str = "捏合";
                break;
            case 6:
                str = "别动:-)";
                break;
            case 7:
                str = "三连击";
                break;
        }
        return str;
    }

}
