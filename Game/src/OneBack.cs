/*
 * Runs a one-back picture task: each picture is compared with the one before it, and the player
 * must press the button whose index equals the computed answer. img is the picture in view and
 * img1 the incoming one. Each step slides img out to the right and img1 in from the left, then
 * isMiddle puts the new sprite on img at the centre, parks img1 off screen again and opens
 * answering. A correct answer moves on to the next picture; a wrong one swings the picture and
 * reopens answering after a pause.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;

public class OneBack : MonoBehaviour
{
    public Image img;
    public Image img1;
    public RectTransform imgRec;
    public RectTransform imgRec1;
    public List<Button> buttons;

    private RectTransform rect;
    private Animation anim;
    private int answerIndex;
    private string imageIndex;
    private string lastIndex;
    /// <summary>
    /// Makes InitData start the slide itself only for the first comparison; later slides are
    /// started by refreshQuestions.
    /// </summary>
    private bool hasFirst;
    /// <summary>
    /// Answer window: set when a picture reaches the centre and cleared on each answer, so further
    /// clicks are ignored until the swing ends or the next picture arrives.
    /// </summary>
    private bool isInMiddle;
    private long startTime;
    private int responseTime;
    private float FIRSTWAITTIME = 1.0f;
    private float CROSSFADETIME = 0.5f;
    private float MOVETIME = 0.1f;
    private float SWINGTIME = 0.5f;
    /// <summary>
    /// True whenever questions are read from resultData, including the training branch with
    /// received questions.
    /// </summary>
    private bool isPK = false;
    private int questionIndex;
    private JsonData resultData = new JsonData();

    private CreateQuestions cq;
    private List<GridManagerNew.Question> questions = new List<GridManagerNew.Question>();
    void Awake()
    {
        cq = GetComponent<CreateQuestions>();
        rect = GetComponent<RectTransform>();
        anim = img.GetComponent<Animation>();

        isPK = string.IsNullOrEmpty(PlayerPrefs.GetString("trainID"));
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
                questions = cq.randomQuestionsForOneBack(PlayerPrefs.GetInt("diffvfortrain"), 100);
            }
        }
        
    }

    void Start()
    {
        Init();
        StartCoroutine(firstShow());
    }

    void Init()
    {
        imgRec.sizeDelta = new Vector2(Screen.width * 0.5f, Screen.width * 0.5f);
        imgRec1.sizeDelta = new Vector2(Screen.width * 0.5f, Screen.width * 0.5f);
        imgRec.localPosition = Vector3.zero;
        // Parks img1 just beyond the left edge, half the parent's width plus half its own width
        // left of centre.
        imgRec1.localPosition = new Vector3(-(rect.rect.width + imgRec1.rect.width) / 2, 0, 0);
        for (int i = 0; i < buttons.Count; i++)
        {
            // Button i reports i when clicked; these indices are compared with the answers 0, 1
            // and 2 computed in InitData.
            buttons[i].GetComponent<Kuang>().onPositionClick += OnReturnPosition;
            buttons[i].GetComponent<Kuang>().setIndex(i);
            buttons[i].GetComponentInChildren<Text>().fontSize = (int)Global.dp2px(20);
        }
    }

    IEnumerator firstShow()
    {
       
        if (isPK)
        {
            // In JSON mode each question is a picture code stored directly in the questions list.
            imageIndex = resultData["questions"][questionIndex].ToString();
        }
        else
        {
            imageIndex = questions[questionIndex].index;
        }
        // The first picture only sets the reference; no answer is asked for it.
        lastIndex = imageIndex;
        questionIndex++;
        // Alpha drops to 0 at once and then fades in over CROSSFADETIME.
        img.CrossFadeAlpha(0, 0.0f, false);
        img.sprite = Global.LoadSprite("Images/1026/oneback" + imageIndex);
        img.CrossFadeAlpha(1, CROSSFADETIME, false);
        yield return new WaitForSeconds(FIRSTWAITTIME);
        InitData();

    }
    void InitData()
    {
       
        if (isPK)
        {
            imageIndex = resultData["questions"][questionIndex].ToString();
        }
        else
        {
            imageIndex = questions[questionIndex].index;
        }
        questionIndex++;
        // Answer rule on picture codes of at least two characters: identical gives 0, the same
        // first or second character gives 1, otherwise 2. For example, after "12", "12" gives 0,
        // "13" gives 1 and "34" gives 2.
        if (imageIndex.Equals(lastIndex))
        {
            answerIndex = 0;
        }
        else if (imageIndex[0].Equals(lastIndex[0]) || imageIndex[1].Equals(lastIndex[1]))
        {
            answerIndex = 1;
        }
        else
        {
            answerIndex = 2;
        }
        lastIndex = imageIndex;
        img1.sprite = Global.LoadSprite("Images/1026/oneback" + imageIndex);
        // Later calls come from refreshQuestions at the start of its own slide, so no slide is
        // started here after the first.
        if (!hasFirst)
        {
            hasFirst = true;
            imgRec.localPositionTo(MOVETIME, new Vector3((rect.rect.width + imgRec.rect.width) / 2, 0, 0), false);
            StartCoroutine(moveAnimation(imgRec1, MOVETIME, Vector2.zero, isMiddle, false));
        }
    }


    /// <summary>
    /// Runs when img1 reaches the centre. The visible img takes the new sprite and returns to the
    /// centre, so the two images swap roles without a visible jump, and timing for the answer
    /// starts.
    /// </summary>
    void isMiddle()
    {
        isInMiddle = true;
        imgRec.localPosition = Vector2.zero;
        img.sprite = Global.LoadSprite("Images/1026/oneback" + imageIndex);
        imgRec1.localPosition = new Vector3(-(rect.rect.width + imgRec1.rect.width) / 2, 0, 0);
        img1.sprite = null;
        startTime = DateTime.Now.Ticks;
    }

    void OnReturnPosition(int pos)
    {
        if (isInMiddle)
        {
            isInMiddle = false;
            JsonData d = new JsonData();
            if (pos.Equals(answerIndex))
            {
                responseTime = (int)((DateTime.Now.Ticks - startTime) / 10000);
                d["correct"] = true;
                d["resptime"] = responseTime;
                d["timestamp"] = Global.ComTime();
                BroadcastManager.GetInstance().BroadCast("sendScoreData", d);
                refreshQuestions();
            }
            else
            {
                responseTime = (int)((DateTime.Now.Ticks - startTime) / 10000);
                // Restarting the clock on a wrong answer means the next response time is measured
                // from this mistake.
                startTime = DateTime.Now.Ticks;
                d["correct"] = false;
                d["resptime"] = responseTime;
                d["timestamp"] = Global.ComTime();
                BroadcastManager.GetInstance().BroadCast("sendScoreData", d);
                SoundManager.GetInstance().Vibration();
                StartCoroutine(playAnimation());
            }
        }
    }

    IEnumerator playAnimation()
    {
        anim.Play("Swing1");
        yield return new WaitForSeconds(SWINGTIME);
        // Reopens answering on the same picture once the swing has played.
        isInMiddle = true;
    }

    void refreshQuestions()
    {
        if (isPK)
        {
            // When questions run out, both images are hidden and answering stays closed.
            if (questionIndex < resultData["questions"].Count)
            {
                StartCoroutine(moveAnimation(imgRec, MOVETIME, new Vector2((rect.rect.width + imgRec.rect.width) / 2, 0), InitData, true));
                StartCoroutine(moveAnimation(imgRec1, MOVETIME, Vector2.zero, isMiddle, false));
            }
            else
            {
                img.enabled = false;
                img1.enabled = false;
                isInMiddle = false;
            }
        }
        else
        {
            if (questionIndex < questions.Count)
            {
                StartCoroutine(moveAnimation(imgRec, MOVETIME, new Vector2((rect.rect.width + imgRec.rect.width) / 2, 0), InitData, true));
                StartCoroutine(moveAnimation(imgRec1, MOVETIME, Vector2.zero, isMiddle, false));
            }
            else
            {
                img.enabled = false;
                img1.enabled = false;
                isInMiddle = false;
            }
        }
    }

    private delegate void callBack();

    /// <summary>
    /// Moves rec to target over about time seconds at a constant per-axis speed taken from the
    /// starting distance, then snaps to target. call runs before the move when callbackpos is true,
    /// otherwise after it. For example, 500 units in 0.1 s moves at 5000 units per second.
    /// </summary>
    private IEnumerator moveAnimation(RectTransform rec, float time, Vector2 target, callBack call,bool callbackpos)
    {
        if (callbackpos && call != null)
        {
            call();
        }
        bool finish = false;
        float xs = (target.x - rec.anchoredPosition.x) / time;
        float ys = (target.y - rec.anchoredPosition.y) / time;
        float pasttime = 0.0f;
        while (!finish)
        {
            // Waits one frame before the first step, so each step uses the deltaTime of the frame
            // just ended.
            yield return null;
            pasttime += Time.deltaTime;
            Vector2 newpos;

            if (pasttime < time)
            {
                newpos = new Vector2(rec.anchoredPosition.x + xs * Time.deltaTime, rec.anchoredPosition.y + ys * Time.deltaTime);
            }
            else
            {
                newpos = target;
                finish = true;
            }
            rec.anchoredPosition = newpos;
        }
        if (!callbackpos && call != null)
        {
            call();
        }

    }
}
