/*
 * Runs an arrow-shooting reaction game. For each question, the arrow controller is given a colour
 * and a direction and then moves the arrow. The player taps the left or right half of the panel to
 * spin targetRec 180 degrees. When the arrow's trigger touches a collider, the hit counts as
 * correct only if that collider's name matches the one chosen from the colour. Each hit or miss
 * broadcasts a sendScoreData record with the response time. The index then advances until the
 * questions run out, at which point rotation is turned off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(EventTrigger))]
[RequireComponent(typeof(CreateQuestions))]
//射箭类
public class ShootArrow : MonoBehaviour
{
    public ArrowController arrowController;
    public RectTransform target1;
    public RectTransform target2;
    public RectTransform targetRec;
    public Image targetimg1;
    public Image targetimg2;
    /// <summary>
    /// This object's own RectTransform; it sizes targetRec and splits taps into left and right
    /// halves.
    /// </summary>
    private RectTransform rec;

    private CircleCollider2D colli1;
    private CircleCollider2D colli2;

    private Animation anim1;
    private Animation anim2;

    private EventTrigger trigger;

    private long startTime;
    private int responseTime;

    /// <summary>
    /// Ends up true whenever questions are read from resultData, which includes the train
    /// controller's questions, not only PK.
    /// </summary>
    private bool isPK = false;               //判断是否是pk场景
    private int colorIndex;                     //箭头颜色类型
    private int dirIndex;                     //箭头方向类型
    private int questionIndex;
    /// <summary>
    /// This field hides the inherited Component.tag property, so inside this class tag holds the
    /// collider name that counts as a hit, not the GameObject's tag.
    /// </summary>
    private string tag;
    /// <summary>
    /// Read per question from vel and passed to arrowController.Move.
    /// </summary>
    private float MOVETIME;

    private CreateQuestions cq;

    private JsonData resultData = new JsonData();                             //PK场景的题目数据
    private List<GridManagerNew.Question> questions = new List<GridManagerNew.Question>();  //同步训练场景的题目数据

    private bool canRotate = true;
    float ROTATETIME = 0.10f; //旋转180度的时间
    float WAITTIME = 0.45f;                               //错误第二组题目出现的延时时间

    private void Awake()
    {
        colli1 = target1.GetComponent<CircleCollider2D>();
        colli2 = target2.GetComponent<CircleCollider2D>();

        anim1 = target1.GetComponent<Animation>();
        anim2 = target2.GetComponent<Animation>();

        rec = GetComponent<RectTransform>();
        cq = GetComponent<CreateQuestions>();

        trigger = GetComponent<EventTrigger>();
        // Every click on this object goes through the EventTrigger to OnClick, which decides the
        // spin direction.
        EventTrigger.Entry entry_PointerClick = new EventTrigger.Entry();
        entry_PointerClick.eventID = EventTriggerType.PointerClick;
        entry_PointerClick.callback.AddListener(new UnityEngine.Events.UnityAction<BaseEventData>(OnClick));
        trigger.triggers.Add(entry_PointerClick);

        //添加碰撞事件
        arrowController.OnTriggerEnter += new ArrowController.TriggerEnter(OnTrigger);
        arrowController.setParrec(rec);
    }

    // Use this for initialization
    void Start()
    {
        // Init must run before InitData, because Init picks the question source and sets isPK,
        // which InitData reads.
        Init();
        InitData();
        StartCoroutine(showQuestions(true));
    }

    private void Init()
    {
        targetRec.anchoredPosition = Vector2.zero;
        // Sizes the target holder from this panel's height; for example, an 800-high panel gives
        // 200 × 208.
        targetRec.sizeDelta = new Vector2(rec.rect.height * 0.25f, rec.rect.height * 0.26f);

        // Each collider's radius is its target's height divided by 3.6; a 180-high target gives a
        // radius of 50.
        colli1.radius = target1.rect.height / 3.6f;
        colli2.radius = target2.rect.height / 3.6f;

        targetimg1.sprite = Global.LoadSprite("Images/1021/target0");
        targetimg2.sprite = Global.LoadSprite("Images/1021/target1");

        // An empty trainID selects the PK result. Otherwise the train controller's questions are
        // used with isPK forced true. Only when those are null does it fall back to 50 generated
        // questions at the stored diffvfortrain level.
        isPK = String.IsNullOrEmpty(PlayerPrefs.GetString("trainID"));
        if (isPK)
        {
            resultData = GameController.GetInstance().result;
        }
        else
        {
            resultData = TrainController.GetInstance().trainQuestions;
            isPK = true;
            if (resultData == null)
            {
                isPK = false;
                questions = cq.randomQuestionsForShootArrow(PlayerPrefs.GetInt("diffvfortrain"), 50);
            }
        }
    }

    private void InitData()
    {
        if (isPK)
        {
            // Both sources give color, dir and vel; vel goes through Global.convert with 1.0 to
            // become MOVETIME.
            colorIndex = (int)resultData["questions"][questionIndex]["color"];
            dirIndex = (int)resultData["questions"][questionIndex]["dir"];
            MOVETIME = Global.convert(resultData["questions"][questionIndex]["vel"], 1.0f);

            // Colour 0 makes the collider named target a hit, and colour 1 makes target1 a hit;
            // any other value keeps the previous tag.
            switch (colorIndex)
            {
                case 0:
                    tag = "target";
                    break;
                case 1:
                    tag = "target1";
                    break;
            }
        }
        else
        {
            colorIndex = (int)questions[questionIndex].data3["color"];
            dirIndex = (int)questions[questionIndex].data3["dir"];
            MOVETIME = Global.convert(questions[questionIndex].data3["vel"], 1.0f);

            switch (colorIndex)
            {
                case 0:
                    tag = "target";
                    break;
                case 1:
                    tag = "target1";
                    break;
            }
        }
    }

    //展示题目
    private IEnumerator showQuestions(bool isCorrect)
    {
        Utils.print(LogLevel.DEBUG, "color: {0}  dir: {1}  movetime: {2}", colorIndex, dirIndex, MOVETIME);

        arrowController.setInitInfo(colorIndex, dirIndex);
        // After a hit, the next arrow starts on the next frame. After a miss, it waits WAITTIME
        // (0.45 s) while the targets play their shake.
        if (isCorrect)
        {
            yield return null;
        }
        else
        {
            yield return new WaitForSeconds(WAITTIME);
        }
        arrowController.Move(MOVETIME, dirIndex);
        // The response clock starts when the arrow starts moving, not when the question data is
        // loaded.
        startTime = System.DateTime.Now.Ticks;
    }

    private void OnTrigger(Collider2D other)
    {
        JsonData data = new JsonData();

        if (other.name.Equals(tag))
        {
            // DateTime ticks are 100 ns, so dividing by 10000 gives milliseconds; for example,
            // 12,500,000 ticks become 1250 ms.
            responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
            startTime = System.DateTime.Now.Ticks;

            data["correct"] = true;
            data["resptime"] = responseTime;
            data["timestamp"] = Global.ComTime();
            BroadcastManager.GetInstance().BroadCast("sendScoreData", data);

            StartCoroutine(refreshQuestions(true));
        }
        else
        {
            responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
            startTime = System.DateTime.Now.Ticks;

            data["correct"] = false;
            data["resptime"] = responseTime;
            data["timestamp"] = Global.ComTime();
            BroadcastManager.GetInstance().BroadCast("sendScoreData", data);

            // Stopping any running shake first makes SquareShake restart from the beginning on
            // both targets.
            if (anim1.isPlaying || anim2.isPlaying)
            {
                anim1.Stop();
                anim2.Stop();
            }
            anim1.Play("SquareShake");
            anim2.Play("SquareShake");
            StartCoroutine(refreshQuestions(false));
        }
    }

    /// <summary>
    /// Waits one frame, then advances. Past the last question, the arrow is reset and rotation is
    /// turned off, so taps no longer do anything.
    /// </summary>
    private IEnumerator refreshQuestions(bool state)
    {
        yield return null;
        questionIndex++;
        if (isPK)
        {
            if (questionIndex < resultData["questions"].Count)
            {
                InitData();
                StartCoroutine(showQuestions(state));
            }
            else
            {
                arrowController.reset();
                canRotate = false;
            }
        }
        else
        {
            if (questionIndex < questions.Count)
            {
                InitData();
                StartCoroutine(showQuestions(state));
            }
            else
            {
                arrowController.reset();
                canRotate = false;
            }
        }
    }

    //弓箭旋转
    private void OnClick(BaseEventData data)
    {
        PointerEventData ppd = (PointerEventData)data;
        Vector2 mousePos = ppd.position;
        if (canRotate )
        {
            // Taps at x up to half of rec's width spin one way, and taps beyond that spin the
            // other way; ppd.position is compared directly with rec.rect.width.
            if (mousePos.x <= rec.rect.width / 2)
            {
                StartCoroutine(rotateAnimation(ROTATETIME, 180, 1));
            }
            else
            {
                StartCoroutine(rotateAnimation(ROTATETIME, 180, 2));
            }
        }
    }

    private delegate void CallBack();
    /// <summary>
    /// Turns targetRec by angle degrees over time seconds at constant speed; 180° in 0.10 s is
    /// 1800°/s. canRotate stays false during the spin, so taps are ignored. On the last frame the
    /// Euler angles are set to start + angle exactly, which removes any frame-step error. For 180°,
    /// both directions end in the same orientation, so adding +angle works for either rotateType.
    /// </summary>
    IEnumerator rotateAnimation(float time, int angle, int rotateType)
    {
        canRotate = false;
        bool finish = false;
        float vel = angle / time;  //现速度  度/秒
        float pasttime = 0.0f;
        Vector3 initvalue = targetRec.eulerAngles;
        while (!finish)
        {
            pasttime += Time.deltaTime;
            if (pasttime < time)
            {
                if (rotateType == 1)
                {
                    targetRec.RotateAround(targetRec.position, Vector3.forward, vel * Time.deltaTime);//Z轴的正方向是往屏幕里看
                }
                else
                {
                    targetRec.RotateAround(targetRec.position, Vector3.back, vel * Time.deltaTime);
                }
            }
            else
            {
                finish = true;
                targetRec.eulerAngles = initvalue + new Vector3(0, 0, angle);
            }
            yield return null;
        }
        canRotate = true;
    }
}
