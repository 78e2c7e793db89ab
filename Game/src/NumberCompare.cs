/*
 * Runs a number-comparison drill in which the player tells, by tapping or flicking, whether each
 * new number equals, exceeds or falls below the one before it. Awake picks where the numbers come
 * from: a JSON "questions" array from GameController or TrainController, or a list of 100
 * generated questions. Two cube instances share the display: prefab holds the number being judged
 * at the centre, while prefab1 carries the next number in from the left. A correct gesture sends
 * prefab away, initCube loads the next number, prefab1 slides to the centre, and isMiddle then
 * snaps prefab back there with the new number. Each answer, right or wrong, is broadcast as
 * "sendScoreData" with its response time in milliseconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class NumberCompare : MonoBehaviour  {
    /// <summary>
    /// Duration in seconds of every slide and fade.
    /// </summary>
    private const float ANIMATIONTIME = 0.25F;

    private CreateQuestions cq;

    /// <summary>
    /// Number currently being judged.
    /// </summary>
    private int randomNumber=0;
    /// <summary>
    /// Reference number, which is the last one answered correctly.
    /// </summary>
    private int previousNumber = 0;

    /// <summary>
    /// Next position in whichever source isPK selects.
    /// </summary>
    private int questionIndex = 0;

    /// <summary>
    /// Clock ticks at the moment the current number became answerable.
    /// </summary>
    private long startTime;
    private int responseTime;

    private bool isInMiddle = false;

    /// <summary>
    /// When isPK is true, this must hold a "questions" array of integers.
    /// </summary>
    private LitJson.JsonData resultData = new LitJson.JsonData();

    delegate void callBack();

    void Awake ()
	{
        cq = GetComponent<CreateQuestions>();
        // With no stored trainID, the numbers come from GameController's result.
        isPK = string.IsNullOrEmpty(PlayerPrefs.GetString("trainID"));
        if (isPK)
        {
            resultData = GameController.GetInstance().result;
        }
        else
        {
            resultData = TrainController.GetInstance().trainQuestions;
            // With a trainID, TrainController's questions are used when present. Only when they
            // are null does the game fall back to cq's generated list at the "diffvfortrain"
            // level.
            isPK = true;
            if (resultData == null)
            {
                isPK = false;
                questions = cq.randomQuestionsForNumberCompare(PlayerPrefs.GetInt("diffvfortrain"), 100);
            }
        }
        // All answers arrive through these three InputGesture events.
        GetComponent<InputGesture>().OnFlickUp += new InputGesture.GestureActionHandler(OnFlickUp);
        GetComponent<InputGesture>().OnFlickDown += new InputGesture.GestureActionHandler(OnFlickDown);
        GetComponent<InputGesture>().OnFlickClick += new InputGesture.GestureActionHandler(OnFlickClick);
        recttransform = GetComponent<RectTransform>();
    }

    void OnDestroy()
    {
        // Removing a freshly built delegate still works, because delegate equality compares target
        // and method.
        GetComponent<InputGesture>().OnFlickUp -= new InputGesture.GestureActionHandler(OnFlickUp);
        GetComponent<InputGesture>().OnFlickDown -= new InputGesture.GestureActionHandler(OnFlickDown);
        GetComponent<InputGesture>().OnFlickClick -= new InputGesture.GestureActionHandler(OnFlickClick);
    }

    void Start () {
        StartCoroutine(firstCubeShow());
    }

    public GameObject cube;
    RectTransform recttransform;
    /// <summary>
    /// Centre cube that shows the number under judgement and flies off on a correct answer.
    /// </summary>
    GameObject prefab;
    SquareManager squareManager;
    RectTransform prefabrec;
    Animation anim;
    Image prefabimg;

    /// <summary>
    /// Incoming cube that carries the next number to the centre.
    /// </summary>
    GameObject prefab1;
    SquareManager squareManager1;
    RectTransform prefabrec1;
    Animation anim1;
    Image prefabimg1;

    /// <summary>
    /// True when numbers are read from resultData["questions"], false when read from the questions
    /// list.
    /// </summary>
    bool isPK;
    bool hasFirst = false;

    List<GridManagerNew.Question> questions = new List<GridManagerNew.Question>();

    IEnumerator firstCubeShow()
    {
        // Both counters start at 0, so the opening cube shows 0 and the first question is judged
        // against 0.
        randomNumber = 0;
        previousNumber = randomNumber;
        
        // SetParent with false keeps the instantiated position as local, so each cube starts one
        // panel width to the left.
        prefab = Instantiate(cube, new Vector3(-recttransform.rect.width, 0, 0), Quaternion.identity) as GameObject;
        prefab.transform.SetParent(transform, false);
        anim = prefab.GetComponent<Animation>();
        prefabimg = prefab.GetComponent<Image>();
        prefabrec = prefab.GetComponent<RectTransform>();
        prefabrec.sizeDelta = new Vector2(Global.dp2px(100), Global.dp2px(100));
        squareManager = prefab.GetComponent<SquareManager>();
        squareManager.setText(60, randomNumber.ToString());
        squareManager.setBackgroundColor(86, 170, 255, 255);

        prefab1 = Instantiate(cube, new Vector3(-recttransform.rect.width, 0, 0), Quaternion.identity) as GameObject;
        prefab1.transform.SetParent(transform, false);
        anim1 = prefab1.GetComponent<Animation>();
        prefabimg1 = prefab1.GetComponent<Image>();
        prefabrec1 = prefab1.GetComponent<RectTransform>();
        prefabrec1.sizeDelta = new Vector2(Global.dp2px(100), Global.dp2px(100));
        squareManager1 = prefab1.GetComponent<SquareManager>();
        squareManager1.setText(60, randomNumber.ToString());
        squareManager1.setBackgroundColor(86, 170, 255, 255);

        prefabrec.localPositionTo(ANIMATIONTIME, new Vector3(0, 0, 0), false);
        // initCube runs one second later, after prefab's short move has had time to finish.
        yield return new WaitForSeconds(1);
        initCube();
    }

    void initCube()
    {
        if(isPK)
        {
            // Once the array runs out, randomNumber keeps its last value and isMiddle shows it
            // again.
            if (questionIndex < resultData["questions"].Count)
            {
                randomNumber = (int)resultData["questions"][questionIndex];
                questionIndex++;
                squareManager1.setText(60, randomNumber.ToString());
                squareManager1.setBackgroundColor(86, 170, 255, 255);
            }
        }
        else
        {
            if (questionIndex < questions.Count)
            {
                randomNumber = questions[questionIndex].number;
                questionIndex++;
                squareManager1.setText(60, randomNumber.ToString());
                squareManager1.setBackgroundColor(86, 170, 255, 255);
            }
        }
        
        // Only the first call starts the motion here; later calls come from moveAnimation after an
        // answer handler has already started both moves.
        if (!hasFirst)
        {
            hasFirst = true;
            // x = (W + w) / 2 puts prefab just past the right edge; for example, W = 1080 and w =
            // 300 give 690.
            prefabrec.localPositionTo(ANIMATIONTIME, new Vector3((recttransform.rect.width + prefabrec.rect.width) / 2, 0, 0), false);
            StartCoroutine(moveAnimation(prefabrec1, ANIMATIONTIME, Vector2.zero, isMiddle, false));
        }
    }

    void isMiddle()
    {
        // Gestures are accepted again only from here, and the response clock starts once the new
        // number sits at the centre.
        isInMiddle = true;
        startTime = System.DateTime.Now.Ticks;
        // Roles swap: prefab returns instantly to the centre at full alpha with the number prefab1
        // brought in.
        prefabrec.localPosition = Vector2.zero;
        prefabimg.CrossFadeAlpha(1, 0, false);
        squareManager.setText(60, randomNumber.ToString());
        squareManager.setBackgroundColor(86, 170, 255, 255);

        // prefab1 goes back to x = -(W/2 + w/2), just past the left edge, blank and ready for the
        // next number.
        prefabrec1.localPosition = new Vector3(-recttransform.rect.width / 2 - prefabrec1.rect.width / 2, 0, 0);
        prefabimg1.CrossFadeAlpha(1, 0, false);
        squareManager1.setText(60, string.Empty);
        squareManager1.setBackgroundColor(86, 170, 255, 255);
    }

    /// <summary>
    /// 点击事件
    /// </summary>
    void OnFlickClick()
    {
        if (isInMiddle)
        {
            LitJson.JsonData result = new LitJson.JsonData();

            // A tap means "same as before", and previousNumber still holds the prior number at
            // this point.
            if (randomNumber == previousNumber)
            {
                // Ticks are 100 ns, so dividing by 10000 gives milliseconds; for example,
                // 12,500,000 ticks becomes 1250.
                responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
                startTime = System.DateTime.Now.Ticks;

                result["correct"] = true;
                result["resptime"] = responseTime;
                result["timestamp"] = Global.ComTime();

                BroadcastManager.GetInstance().BroadCast("sendScoreData", result);
                // Clearing the flag blocks further gestures until isMiddle runs at the end of the
                // slide.
                isInMiddle = false;
                //谁问题回答正确 开始下一个问题
                previousNumber = randomNumber;
                prefabimg.CrossFadeAlpha(0.2f, ANIMATIONTIME, false);
                
                // Passing callbackpos true runs initCube before prefab moves, so the next number
                // is loaded while both cubes travel. Screen.height / 3 is integer division and
                // serves as a rightward x offset.
                StartCoroutine(moveAnimation(prefabrec, ANIMATIONTIME, new Vector2(Screen.height / 3, 0), initCube,true));
                StartCoroutine(moveAnimation(prefabrec1, ANIMATIONTIME, Vector2.zero, isMiddle,false));
            }
            else
            {
                // A wrong answer leaves isInMiddle true, so the player retries on the same number.
                // Resetting startTime times the retry from the mistake.
                responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
                startTime = System.DateTime.Now.Ticks;
                result["correct"] = false;
                result["resptime"] = responseTime;
                result["timestamp"] = Global.ComTime();

                BroadcastManager.GetInstance().BroadCast("sendScoreData", result);
                SoundManager.GetInstance().Vibration();
                // Only the centre cube shakes.
                anim.Play("SquareShake");
            }
        }
    }

    /// <summary>
    /// 向上滑
    /// </summary>
    void OnFlickUp()
    {
        if (isInMiddle)
        {
            LitJson.JsonData result = new LitJson.JsonData();

            // Flick up is correct when the new number is larger.
            if (randomNumber > previousNumber)
            {
                responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
                startTime = System.DateTime.Now.Ticks;

                result["correct"] = true;
                result["resptime"] = responseTime;
                result["timestamp"] = Global.ComTime();

                BroadcastManager.GetInstance().BroadCast("sendScoreData", result);
                isInMiddle = false;
                //谁问题回答正确 开始下一个问题
                previousNumber = randomNumber;
                prefabimg.CrossFadeAlpha(0.2f, ANIMATIONTIME, false);
                // prefab leaves upward by 0.4 of the panel height.
                StartCoroutine(moveAnimation(prefabrec, ANIMATIONTIME, new Vector2(0, recttransform.rect.height / 2.5f), initCube,true));
                StartCoroutine(moveAnimation(prefabrec1, ANIMATIONTIME, Vector2.zero, isMiddle,false));
            }
            else
            {
                responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
                startTime = System.DateTime.Now.Ticks;
                result["correct"] = false;
                result["resptime"] = responseTime;
                result["timestamp"] = Global.ComTime();

                BroadcastManager.GetInstance().BroadCast("sendScoreData", result);
                SoundManager.GetInstance().Vibration();
                anim.Play("SquareShake");
            }
        }
    }

    /// <summary>
    /// 向下滑
    /// </summary>
    void OnFlickDown()
    {
        if (isInMiddle)
        {
            LitJson.JsonData result = new LitJson.JsonData();

            // Flick down is correct when the new number is smaller.
            if (randomNumber < previousNumber)
            {
                responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
                startTime = System.DateTime.Now.Ticks;

                result["correct"] = true;
                result["resptime"] = responseTime;
                result["timestamp"] = Global.ComTime();

                BroadcastManager.GetInstance().BroadCast("sendScoreData", result);
                isInMiddle = false;
                //谁问题回答正确 开始下一个问题
                previousNumber = randomNumber;
                prefabimg.CrossFadeAlpha(0.2f, ANIMATIONTIME, false);

                // prefab leaves downward by 0.4 of the panel height.
                StartCoroutine(moveAnimation(prefabrec, ANIMATIONTIME, new Vector2(0, -recttransform.rect.height / 2.5f), initCube,true));
                StartCoroutine(moveAnimation(prefabrec1, ANIMATIONTIME, Vector2.zero, isMiddle,false));

            }
            else
            {
                responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
                startTime = System.DateTime.Now.Ticks;
                result["correct"] = false;
                result["resptime"] = responseTime;
                result["timestamp"] = Global.ComTime();

                BroadcastManager.GetInstance().BroadCast("sendScoreData", result);
                SoundManager.GetInstance().Vibration();
                anim.Play("SquareShake");
            }
        }
    }

    /// <summary>
    /// Slides rec's anchoredPosition to target over time seconds. call runs before the move when
    /// callbackpos is true and after it otherwise.
    /// </summary>
    IEnumerator moveAnimation(RectTransform rec,float time,Vector2 target,callBack call,bool callbackpos)
    {
            
        if(callbackpos)
        {
            if(call != null)
                call.Invoke();
        }
        
        bool finish = false;
        // Speed is fixed once from the starting gap; for example, moving from x 0 to 400 in 0.25 s
        // gives 1600 per second, about 26.7 per frame at 60 fps.
        float xs = (target.x - rec.anchoredPosition.x) / time;
        float ys = (target.y - rec.anchoredPosition.y) / time;
        float pasttime = 0f;
        Vector2 newpos = rec.anchoredPosition;
        while (!finish)
        {
            // Yielding first means the first step happens on the next frame.
            yield return null;
            pasttime += Time.deltaTime;
            if (pasttime < time)
            {
                newpos = new Vector2(rec.anchoredPosition.x + xs * Time.deltaTime, rec.anchoredPosition.y + ys * Time.deltaTime);
                
            }
            else
            {
                // When the elapsed time reaches time, the final frame snaps to target, so
                // frame-rate drift never leaves rec short of or past its end point.
                newpos = target;
                finish = true;
            }
            rec.anchoredPosition = newpos;
        }

        // The after-move callback is how isMiddle fires only once prefab1 has arrived.
        if(!callbackpos)
        {
            if(call != null)
                call.Invoke();
        }
    }
}
