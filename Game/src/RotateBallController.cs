/*
 * Runs the large six-ball ring of a pattern round: each question names a set of ball indexes,
 * which are coloured on the RotateBallControllerSmall ring, and the player must sweep across
 * exactly those balls on the large ring. Awake picks the data source once, either a JSON result
 * object or a locally generated question list. Start lays out the ring, loads the first question
 * and starts showQuestions. showQuestions configures the small ring, swings the large ring by
 * bigRotateAngle and only then enables ball input. OnPointerEnter tracks which balls are currently
 * entered and scores as soon as their count matches the question. A correct match runs
 * refreshQuestions, which loads the next question or, after the last one, resets both rings.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
[RequireComponent(typeof(CreateQuestions))]
public class RotateBallController : MonoBehaviour {

    /// <summary>
    /// Animation on keyImage; its KeyShakeColor clip is replayed on each wrong answer.
    /// </summary>
    private Animation animKey;

    //小球旋转控制器
    public RotateBallControllerSmall smallController;
    //rec parent
    public RectTransform parentRec;
    public RectTransform background;
    public Image keyImage;
    public List<RectTransform> recs;
    public List<BallController> ballControllers;

    /// <summary>
    /// DateTime ticks (100 ns units) marking the start of the current answer window; it is reset
    /// after every scored attempt, so each response time counts from the previous attempt.
    /// </summary>
    private long startTime;
    private int responseTime;//响应时间
    /// <summary>
    /// True when question settings are read from resultData JSON and false when they come from the
    /// locally generated questions list; InitData and refreshQuestions branch on it.
    /// </summary>
    private bool isPK;//是不是pk模式

    //大旋转时长
    private float BIGROTATETIME = 0.3f;
    //小球是否显隐
    private bool isFade;
    //是否开始旋转
    private bool isRotate;
    //大旋转角度
    private int bigRotateAngle;
    //小旋转方向
    private int smallRotatedir;
    //小旋转速度
    private int smallVelocity;
    //小显隐速度
    private float smallFadeTime;
    //问题序号
    private int questionIndex;

    private CreateQuestions cq;

    private List<int> question = new List<int>();//被选中的序列
    /// <summary>
    /// Can hold the same index more than once, because OnPointerEnter adds on every enter without
    /// checking for an existing entry.
    /// </summary>
    private List<int> enterState = new List<int>();//当前滑过的球

    private JsonData resultData = new JsonData();

    private List<GridManagerNew.Question> questions = new List<GridManagerNew.Question>();

    delegate void CallBack();

    private void Awake()
    {
        animKey = keyImage.GetComponent<Animation>();
        cq = this.GetComponent<CreateQuestions>();

        //获取数据
        isPK = string.IsNullOrEmpty(PlayerPrefs.GetString("trainID"));
        // With no trainID the data is GameController's result. Otherwise the train controller's
        // question set is used if present. Only when that set is null are 50 questions generated
        // locally at the stored difficulty, and that is the one case that leaves isPK false.
        if (isPK)
            resultData = GameController.GetInstance().result;
        else
        {
            resultData = TrainController.GetInstance().trainQuestions;

            isPK = true;
            if (resultData == null)
            {
                isPK = false;
                questions = cq.randomQuestionsForRotateBall(PlayerPrefs.GetInt("diffvfortrain"), 50);
            }
        }
    }

    private void Start()
    {
        Init();
        InitData();
        StartCoroutine(showQuestions());
    }

    private void InitData()
    {
        question.Clear();
        enterState.Clear();

        if (isPK)
        {
            // The JSON entry at questionIndex supplies all six settings and a data array of ball
            // indexes that forms the target set.
            isFade = (bool)resultData["questions"][questionIndex]["fade"];
            isRotate = (bool)resultData["questions"][questionIndex]["rotate"];
            bigRotateAngle = (int)resultData["questions"][questionIndex]["rotateangle"];
            smallRotatedir = (int)resultData["questions"][questionIndex]["dir"];
            smallVelocity = (int)resultData["questions"][questionIndex]["vel"];
            smallFadeTime = Global.convert(resultData["questions"][questionIndex]["fadetime"],0.8f);
            for (int j = 0; j < resultData["questions"][questionIndex]["data"].Count; j++)
            {
                question.Add((int)resultData["questions"][questionIndex]["data"][j]);
            }
        }
        else
        {
            isFade = (bool)questions[questionIndex].data3["fade"];
            isRotate = (bool)questions[questionIndex].data3["rotate"];
            bigRotateAngle = (int)questions[questionIndex].data3["rotateangle"];
            smallRotatedir = (int)questions[questionIndex].data3["dir"];
            smallVelocity = (int)questions[questionIndex].data3["vel"];
            smallFadeTime = Global.convert(questions[questionIndex].data3["fadetime"],0.8f);
            for (int j = 0; j < questions[questionIndex].data3["data"].Count; j++)
            {
                question.Add((int)questions[questionIndex].data3["data"][j]);
            }
        }
    }

    IEnumerator showQuestions()
    {
        // Yielding first moves the setup to the next frame, after every component's Start has run,
        // including the small ring's own layout.
        yield return null;

        //1.重置旋转盘；2设置颜色；3重置问题序列
        for (int i = 0; i < 6; i++)
        {
            // Clears each large ball's entered state and whitens it before the new question; the
            // loop expects at least six ball controllers.
            ballControllers[i].resetEnter();
            ballControllers[i].setColor("ffffffff");
        }

        //public set
        smallController.setQuestions(question);
        // Fade and Rotate each stop the small ring's running pulse or spin before starting a new
        // one, so coroutines do not stack across questions.
        smallController.Fade(isFade, smallFadeTime);
        smallController.Rotate(isRotate, smallRotatedir, smallVelocity);

        //swing
        StartCoroutine(rotateAnimation(BIGROTATETIME, bigRotateAngle, delegate ()
         {
             // Input is enabled only in this callback, after the swing completes, so a sweep
             // cannot register while the ring is still turning.
             for (int i = 0; i < ballControllers.Count; i++)
             {
                 ballControllers[i].setCanPointEnter(true);
             }
         }));

        // The clock starts when the swing starts, so the reported response time includes the
        // BIGROTATETIME swing.
        startTime = System.DateTime.Now.Ticks;
        Utils.print(LogLevel.DEBUG, "isFade: {0}  isRotate: {1}  Dir: {2}  Vel: {3}  FadeTime: {4}  Angle: {5}",isFade,isRotate,smallRotatedir,smallVelocity,smallFadeTime,bigRotateAngle);
    }

    /// <summary>
    /// Called by each BallController when the pointer enters (state true) or leaves (state false) a
    /// ball, and evaluated after every change. A match scores correct and starts refreshQuestions.
    /// Reaching the question's size without a match scores wrong, vibrates and replays the key
    /// shake, but leaves the question open for another try. With more entries than the question
    /// holds, neither branch fires.
    /// </summary>
    private void OnPointerEnter(int index, bool state)
    {
        JsonData qdata = new JsonData();
        if (state)
        {
            enterState.Add(index);
        }
        else
        {
            if (enterState.Contains(index))
            {
                enterState.Remove(index);
            }
        }

        if (check(question, enterState))
        {
            // Dividing ticks by 10,000 gives milliseconds: 15,000,000 elapsed ticks report 1500.
            responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
            startTime = System.DateTime.Now.Ticks;
            qdata["correct"] = true;
            qdata["resptime"] = responseTime;
            qdata["timestamp"] = Global.ComTime();
            BroadcastManager.GetInstance().BroadCast("sendScoreData", qdata);
            // The key stays teal while refreshQuestions waits and is set back to white after the
            // pause.
            setColor("74d6d6ff");
            StartCoroutine(refreshQuestions());
        }
        else if (enterState.Count.Equals(question.Count))
        {
            responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
            startTime = System.DateTime.Now.Ticks;
            qdata["correct"] = false;
            qdata["resptime"] = responseTime;
            qdata["timestamp"] = Global.ComTime();
            BroadcastManager.GetInstance().BroadCast("sendScoreData", qdata);
            SoundManager.GetInstance().Vibration();
            // Stopping first makes a second wrong answer restart the shake instead of letting the
            // clip continue from mid-shake.
            if (animKey.IsPlaying("KeyShakeColor"))
            {
                animKey.Stop("KeyShakeColor");
            }
            animKey.Play("KeyShakeColor");
        }
    }

    /// <summary>
    /// Disables input at once so further enters during the pause cannot score again, waits
    /// BIGROTATETIME, then advances questionIndex. After the last question it whitens and disables
    /// the balls, resets the small ring and clears the large ring's rotation instead of loading
    /// another question.
    /// </summary>
    IEnumerator refreshQuestions()
    {
        for (int i = 0; i < ballControllers.Count; i++)
        {
            ballControllers[i].setCanPointEnter(false);
        }
        yield return new WaitForSeconds(BIGROTATETIME);
        setColor("ffffffff");
        questionIndex++;
        if (isPK)
        {
            if (questionIndex < resultData["questions"].Count)
            {
                InitData();
                StartCoroutine(showQuestions());
            }
            else
            {
                for (int i = 0; i < 6; i++)
                {
                    ballControllers[i].setCanPointEnter(false);
                    ballControllers[i].setColor("ffffffff");

                }
                smallController.resetAll();
                parentRec.eulerAngles = Vector3.zero;
            }
        }
        else
        {
            if (questionIndex < questions.Count)
            {
                InitData();
                StartCoroutine(showQuestions());
            }
            else
            {
                for (int i = 0; i < 6; i++)
                {
                    ballControllers[i].setCanPointEnter(false);
                    ballControllers[i].setColor("ffffffff");
                }
                smallController.resetAll();
                parentRec.eulerAngles = Vector3.zero;
            }
        }

    }

    /// <summary>
    /// init all the ball position
    /// </summary>
    private void Init()
    {
        // Places the six balls on a hexagon of circumradius 2h/√3, where h is half the parent's
        // height, starting at the top and stepping clockwise by 60°. For a height of 300, h is
        // 150, the top ball sits at (0, 173.2) and the next at (150, 86.6).
        float halfdis = parentRec.rect.height / 2;
        recs[0].anchoredPosition = new Vector2(0, Mathf.Sqrt(3) * 2 * halfdis / 3);
        recs[1].anchoredPosition = new Vector2(halfdis, Mathf.Sqrt(3) * halfdis / 3);
        recs[2].anchoredPosition = new Vector2(halfdis, -Mathf.Sqrt(3) * halfdis / 3);
        recs[3].anchoredPosition = new Vector2(0, -Mathf.Sqrt(3) * 2 * halfdis / 3);
        recs[4].anchoredPosition = new Vector2(-halfdis, -Mathf.Sqrt(3) * halfdis / 3);
        recs[5].anchoredPosition = new Vector2(-halfdis, Mathf.Sqrt(3) * halfdis / 3);

        for (int i = 0; i < recs.Count; i++)
        {
            // Each ball's size comes from the background rect divided by dp2px(3) and passed back
            // through dp2px; the key below uses the same scheme with 2.
            recs[i].sizeDelta = new Vector2(Global.dp2px(background.rect.width / Global.dp2px(3)), Global.dp2px(background.rect.height / Global.dp2px(3)));
        }
        for (int i = 0; i < ballControllers.Count; i++)
        {
            ballControllers[i].setIndex(i);
            // Init runs once from Start, so each ball gets exactly one OnPointerEnter
            // subscription.
            ballControllers[i].OnFlickEnter += new BallController.GestureActionHandler(OnPointerEnter);
        }

        keyImage.rectTransform.sizeDelta= new Vector2(Global.dp2px(background.rect.width / Global.dp2px(2)), Global.dp2px(background.rect.height / Global.dp2px(2)));
    }

    /// <summary>
    /// compare two sequence
    /// </summary>
    /// <param name="basic">question order</param>
    /// <param name="target">player 2 choose</param>
    /// <returns></returns>
    private bool check(List<int> basic, List<int> target)
    {
        // Treats both lists as unordered: they match when their lengths are equal and every
        // question index is present. Question [0,2,4] matches entries [4,0,2]. A repeated entry
        // such as [0,0,2] has the right count but lacks 4, so it fails.
        if (target.Count != basic.Count)
        {
            return false;
        }
        foreach (var e in basic)
        {
            if (!target.Contains(e))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// rotate animmation
    /// </summary>
    /// <param name="time">rotate time</param>
    /// <param name="angle">rotate angle</param>
    /// <returns></returns>
    IEnumerator rotateAnimation(float time, int angle, CallBack callback)
    {
        bool finish = false;
        // Constant speed in degrees per second: 90 degrees over 0.3 s turns at 300 per second.
        float vel = angle / time;
        float pasttime = 0;
        Vector3 initvalue = parentRec.eulerAngles;
        // A zero angle skips the animation, so the callback runs in the same frame and input is
        // enabled at once.
        if (angle != 0)
        {
            while (!finish)
            {
                pasttime += Time.deltaTime;
                if (pasttime < time)
                {
                    parentRec.RotateAround(parentRec.position, Vector3.forward, vel * Time.deltaTime);
                }
                else
                {
                    finish = true;
                    // Once the duration has elapsed, the angle is snapped to the start value plus
                    // angle, so the total turn is exact whatever the frame times were.
                    parentRec.eulerAngles = initvalue + new Vector3(0, 0, angle);
                }
                yield return null;
            }
        }

        callback();
    }

    /// <summary>
    /// set keyImage COlor
    /// </summary>
    /// <param name="hexColor"></param>
    public void setColor(string hexColor)
    {
        // Expects an RRGGBBAA hex string of at least eight characters; "74d6d6ff" gives
        // Color32(116, 214, 214, 255).
        string RR = hexColor.Substring(0, 2);
        string GG = hexColor.Substring(2, 2);
        string BB = hexColor.Substring(4, 2);
        string AA = hexColor.Substring(6, 2);
        byte a = System.Convert.ToByte(RR, 16);
        byte b = System.Convert.ToByte(GG, 16);
        byte c = System.Convert.ToByte(BB, 16);
        byte d = System.Convert.ToByte(AA, 16);
        keyImage.color = new Color32(a, b, c, d);
    }
}
