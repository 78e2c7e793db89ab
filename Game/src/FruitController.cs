/*
 * Runs a left/right matching task with a stack of images that recedes in depth. The player taps
 * the left or right half depending on which side panel holds the front image's picture. Questions
 * come either from shared JSON results or from a locally generated set. InitShow builds the first
 * seven images and the side panels. Each correct tap calls InitData to queue the next image and
 * grow the panels, then move to animate the stack forward. Every tap broadcasts correctness and
 * response time, and canClick blocks taps until the current animation or wrong-answer swing ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using LitJson;

public class FruitController : MonoBehaviour
{
    /// <summary>
    /// Completion callback for moveAnimation; it runs before or after the movement depending on
    /// isCallBackFirst.
    /// </summary>
    private delegate void callBack();
    private List<Sprite> sprites = new List<Sprite>();
    private List<RectTransform> imgRecs = new List<RectTransform>();
    /// <summary>
    /// Number of images kept in the stack at once. It is also the offset that turns questionIndex
    /// back into the question now at the front (questionIndex - imgCount + 1).
    /// </summary>
    private int imgCount = 7;

    public GameObject fruitPrefab;
    public RectTransform rec;
    public List<Image> leftImages;
    public List<Image> rightImages;
    public List<RectTransform> leftRecs;
    public List<RectTransform> rightRecs;
    public List<Animation> leftAnims;
    public List<Animation> rightAnims;
    private EventTrigger trigger;
    //是否可以点击
    private bool canClick = true;

    /// <summary>
    /// Seconds for the stack to advance one step; the departing front image takes twice this.
    /// </summary>
    private float MOVEANIMATIONTIME = 0.05f;
    private float SWINGTIME = 0.2f;

    //当前影响判定的图片是否在左侧
    private bool isLeft;
    /// <summary>
    /// Sprite indexes of the queued images, front first; element 0 is the one the next tap is
    /// judged against.
    /// </summary>
    private List<int> initIndexes = new List<int>();
    /// <summary>
    /// Sprite indexes shown in the side slots, in slot order; entries are only ever appended, never
    /// removed.
    /// </summary>
    private List<int> leftIndexes = new List<int>();
    private List<int> rightIndexes = new List<int>();

    //上次左右两侧图片的数量
    private int lastLeftCount;
    private int lastRightCount;

    /// <summary>
    /// Per-step offsets between stacked images in y and z, scaled to screen width so the stack
    /// looks the same at any resolution.
    /// </summary>
    private float posDeltaY;
    private float posDeltaZ;

    //解题注入
    private JsonData resultData = new JsonData();
    private long startTime;
    private int responseTime;

    /// <summary>
    /// True when questions are read from a JsonData holding a "questions" array; false when they
    /// come from the locally generated questions.data2.
    /// </summary>
    private bool isPK;
    private int questionIndex;
    private CreateQuestions cq;
    private GridManagerNew.Question questions;

    void Awake()
    {
        posDeltaY = Screen.width * 0.3f;
        posDeltaZ = Screen.width * 0.4f;
        cq = GetComponent<CreateQuestions>();
        trigger = GetComponent<EventTrigger>();
        EventTrigger.Entry enter = new EventTrigger.Entry();
        enter.eventID = EventTriggerType.PointerDown;
        enter.callback.AddListener(OnClick);
        trigger.triggers.Add(enter);

        // An empty or missing trainID selects the GameController result. Otherwise the training
        // set is tried first, and if it is null, 300 questions are generated at the stored
        // difficulty.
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
                questions = cq.randomQuestionsForFruit(PlayerPrefs.GetInt("diffvfortrain"), 300);
            }
        }
    }


	void Start ()
    {
        Init();
        InitShow();
    }

    private void Init()
    {
        //初始化图片
        for (int i = 0; i < 6; i++)
        {
            // Six sprites, um0 to um5. Every "img", "left" and "right" value in the question data
            // is used as an index into this list, so those values must lie in 0 to 5.
            sprites.Add( Global.LoadSprite("Images/1028/um" + i));
        }

        //初始化左右两侧图片位置
        for (int i = 0; i < leftRecs.Count; i++)
        {
            leftRecs[i].sizeDelta = new Vector2(Screen.width, Screen.width) * 0.15f;
            // Side slots sit 40% of screen width left or right of centre, starting 35% of screen
            // height up and stepping down a quarter of screen width per slot. On a 1080x1920
            // screen, left slot 1 lands at (-432, 402).
            leftRecs[i].anchoredPosition = new Vector2(-(Screen.width * 0.4f), Screen.height * 0.35f - Screen.width * 0.25f * i);
        }
        for (int i = 0; i < rightRecs.Count; i++)
        {
            rightRecs[i].sizeDelta = new Vector2(Screen.width, Screen.width) * 0.15f;
            rightRecs[i].anchoredPosition = new Vector2(Screen.width * 0.4f, Screen.height * 0.35f - Screen.width * 0.25f * i);
        }
    }

    private void InitShow()
    {
        // Both branches fill the side panels, build the image stack, then set isLeft and start the
        // timer. A left tap is correct when the front image's sprite index appears among the left
        // panel's indexes.
        if (isPK)
        {
            //初始化左右两侧显示图片
            int leftCount = resultData["questions"][questionIndex]["question"]["left"].Count;
            int rightCount = resultData["questions"][questionIndex]["question"]["right"].Count;
            // Side panels are filled from the first question only; InitData extends them later.
            // The counts are stored so those extensions add only new slots.
            lastLeftCount = leftCount;
            lastRightCount = rightCount;
            for (int i = 0; i < leftCount; i++)
            {
                leftIndexes.Add((int)resultData["questions"][questionIndex]["question"]["left"][i]);
                leftRecs[i].gameObject.SetActive(true);
                leftImages[i].sprite = sprites[leftIndexes[i]];
            }
            for (int i = 0; i < rightCount; i++)
            {
                rightIndexes.Add((int)resultData["questions"][questionIndex]["question"]["right"][i]);
                rightRecs[i].gameObject.SetActive(true);
                rightImages[i].sprite = sprites[rightIndexes[i]];
            }
            //初始化最先显示的图片
            for (int i = 0; i < imgCount; i++)
            {
                // Each of the first seven questions supplies one image, so questionIndex ends at
                // 7, pointing at the next image to enqueue.
                initIndexes.Add((int)resultData["questions"][questionIndex]["img"]);
                GameObject g = Instantiate(fruitPrefab) as GameObject;
                g.transform.SetParent(rec, false);
                // Each new image becomes the first sibling so it draws behind those created before
                // it, keeping imgRecs[0] on top.
                g.transform.SetAsFirstSibling();
                Fruit f = g.GetComponent<Fruit>();
                // Image i sits i steps back; with a 1080-wide screen, image 3 is at y 972, z 1296.
                f.Position = new Vector3(0, posDeltaY * i, posDeltaZ * i);
                f.Sprite = sprites[initIndexes[i]];
                imgRecs.Add(g.GetComponent<Transform>() as RectTransform);
                questionIndex++;
            }
        }
        else
        {
            //初始化左右两侧显示图片
            int leftCount = questions.data2[questionIndex]["question"]["left"].Count;
            // Same setup as the branch above, reading questions.data2 instead of the JSON
            // questions array.
            int rightCount = questions.data2[questionIndex]["question"]["right"].Count;
            lastLeftCount = leftCount;
            lastRightCount = rightCount;
            for (int i = 0; i < leftCount; i++)
            {
                leftIndexes.Add((int)questions.data2[questionIndex]["question"]["left"][i]);
                leftRecs[i].gameObject.SetActive(true);
                leftImages[i].sprite = sprites[leftIndexes[i]];
            }
            for (int i = 0; i < rightCount; i++)
            {
                rightIndexes.Add((int)questions.data2[questionIndex]["question"]["right"][i]);
                rightRecs[i].gameObject.SetActive(true);
                rightImages[i].sprite = sprites[rightIndexes[i]];
            }
            //初始化最先显示的图片
            for (int i = 0; i < imgCount; i++)
            {
                initIndexes.Add((int)questions.data2[questionIndex]["img"]);
                GameObject g = Instantiate(fruitPrefab) as GameObject;
                g.transform.SetParent(rec, false);
                g.transform.SetAsFirstSibling();
                Fruit f = g.GetComponent<Fruit>();
                f.Position = new Vector3(0, posDeltaY * i, posDeltaZ * i);
                f.Sprite = sprites[initIndexes[i]];
                imgRecs.Add(g.GetComponent<Transform>() as RectTransform);
                questionIndex++;
            }
        }

        //判定当前哪一边伞两侧显示
        isLeft = leftIndexes.Contains(initIndexes[0]);
        //获取开始时间
        startTime = DateTime.Now.Ticks;
    }

    //只添加前端新图片
    private void InitData()
    {
        // Runs on each correct answer before move. It appends one image at the back of the stack
        // and updates the side panels for the question about to reach the front. questionIndex is
        // incremented once at the end in every case.
        if (isPK)
        {
            if (questionIndex < resultData["questions"].Count)
            {
                int index = (int)resultData["questions"][questionIndex]["img"];
                initIndexes.Add(index);
                //添加前端元素
                GameObject g = Instantiate(fruitPrefab) as GameObject;
                g.transform.SetParent(rec, false);
                g.transform.SetAsFirstSibling();
                Fruit f = g.GetComponent<Fruit>();
                // Placed imgCount steps back; move then shifts every queued image one step
                // forward, leaving this one at imgCount - 1.
                f.Position = new Vector3(0, posDeltaY * imgCount, posDeltaZ * imgCount);
                f.Sprite = sprites[index];
                imgRecs.Add(g.GetComponent<Transform>() as RectTransform);
            }

            //添加左右两侧图片数据 
            if (questionIndex - imgCount + 1 < resultData["questions"].Count)
            {
                // questionIndex - imgCount + 1 is the question whose image becomes front after
                // this answer. With questionIndex 7 it is question 1, the second image created in
                // InitShow.
                int leftCount = resultData["questions"][questionIndex - imgCount + 1]["question"]["left"].Count;
                int rightCount = resultData["questions"][questionIndex - imgCount + 1]["question"]["right"].Count;
                // Panels only grow. Slots from lastLeftCount up to the new count are filled and
                // play PopOut, while a smaller or equal count adds nothing, though the stored
                // count still follows it.
                if (leftCount > lastLeftCount)
                {
                    for (int i = lastLeftCount; i < leftCount; i++)
                    {
                        leftIndexes.Add((int)resultData["questions"][questionIndex - imgCount + 1]["question"]["left"][i]);
                        leftRecs[i].gameObject.SetActive(true);
                        leftImages[i].sprite = sprites[leftIndexes[i]];
                        //播放添加动画
                        leftAnims[i].Play("PopOut");
                    }
                }
                if (rightCount > lastRightCount)
                {
                    for (int i = lastRightCount; i < rightCount; i++)
                    {
                        rightIndexes.Add((int)resultData["questions"][questionIndex - imgCount + 1]["question"]["right"][i]);
                        rightRecs[i].gameObject.SetActive(true);
                        rightImages[i].sprite = sprites[rightIndexes[i]];
                        //播放添加动画
                        rightAnims[i].Play("PopOut");
                    }
                }
                lastLeftCount = leftCount;
                lastRightCount = rightCount;

                //移除之前添加的数据
                initIndexes.RemoveAt(0);

                //判定图片是否在左侧
                isLeft = leftIndexes.Contains(initIndexes[0]);
            }
            else
            {
                // Once the front-question offset passes the data, every side image shown so far is
                // hidden. With N questions this first happens when questionIndex reaches N + 6.
                for (int i = 0; i < lastLeftCount; i++)
                {
                    leftImages[i].enabled = false;
                }
                for (int i = 0; i < lastRightCount; i++)
                {
                    rightImages[i].enabled = false;
                }
            }
        }
        else
        {
            if (questionIndex < questions.data2.Count)
            {
                int index = (int)questions.data2[questionIndex]["img"];
                initIndexes.Add(index);
                //添加前端元素
                GameObject g = Instantiate(fruitPrefab) as GameObject;
                g.transform.SetParent(rec, false);
                g.transform.SetAsFirstSibling();
                Fruit f = g.GetComponent<Fruit>();
                f.Position = new Vector3(0, posDeltaY * imgCount, posDeltaZ * imgCount);
                f.Sprite = sprites[index];
                imgRecs.Add(g.GetComponent<Transform>() as RectTransform);
            }

            //添加左右两侧图片数据 
            if (questionIndex - imgCount + 1 < questions.data2.Count)
            {
                // Same step for questions.data2, using the same front-question offset.
                int leftCount = questions.data2[questionIndex - imgCount + 1]["question"]["left"].Count;
                int rightCount = questions.data2[questionIndex - imgCount + 1]["question"]["right"].Count;
                if (leftCount > lastLeftCount)
                {
                    for (int i = lastLeftCount; i < leftCount; i++)
                    {
                        leftIndexes.Add((int)questions.data2[questionIndex - imgCount + 1]["question"]["left"][i]);
                        leftRecs[i].gameObject.SetActive(true);
                        leftImages[i].sprite = sprites[leftIndexes[i]];
                        //播放添加动画
                        leftAnims[i].Play("PopOut");
                    }
                }
                if (rightCount > lastRightCount)
                {
                    for (int i = lastRightCount; i < rightCount; i++)
                    {
                        rightIndexes.Add((int)questions.data2[questionIndex - imgCount + 1]["question"]["right"][i]);
                        rightRecs[i].gameObject.SetActive(true);
                        rightImages[i].sprite = sprites[rightIndexes[i]];
                        //播放添加动画
                        rightAnims[i].Play("PopOut");
                    }
                }
                lastLeftCount = leftCount;
                lastRightCount = rightCount;

                //移除之前添加的数据
                initIndexes.RemoveAt(0);

                //判定图片是否在左侧
                isLeft = leftIndexes.Contains(initIndexes[0]);
            }
            else
            {
                for (int i = 0; i < lastLeftCount; i++)
                {
                    leftImages[i].enabled = false;
                }
                for (int i = 0; i < lastRightCount; i++)
                {
                    rightImages[i].enabled = false;
                }
            }
        }
        // Advances even when no image was added, so the front-question offset moves by one per
        // correct answer.
        questionIndex++;
    }

    /// <summary>
    /// Takes the front image out of imgRecs and animates it away toward the side given by dir while
    /// the rest of the stack advances.
    /// </summary>
    private void move(string dir)
    {
        RectTransform nowRec = imgRecs[0];
        imgRecs.RemoveAt(0);
        switch (dir)
        {
            case "left":
                // The front image travels over twice the step time to a third of the container
                // width aside and a third of its height down, shrinking as it goes. It is
                // destroyed on arrival.
                StartCoroutine(moveAnimation(nowRec, MOVEANIMATIONTIME * 2, new Vector3(-rec.rect.width / 3, -rec.rect.height / 3, 0), () => {
                    Destroy(nowRec.gameObject);
                    nowRec = null;
                }, false, true));
                break;
            case "right":
                StartCoroutine(moveAnimation(nowRec, MOVEANIMATIONTIME * 2, new Vector3(rec.rect.width / 3, -rec.rect.height / 3, 0), () => {
                    Destroy(nowRec.gameObject);
                    nowRec = null;
                }, false, true));
                break;
        }

        // Each remaining image moves one step closer, and each completion sets canClick back, so
        // taps resume when these moves end. If no image remains in imgRecs, nothing here resets
        // canClick.
        for (int i = 0; i < imgRecs.Count; i++)
        {
            StartCoroutine(moveAnimation(imgRecs[i], MOVEANIMATIONTIME, new Vector3(0, imgRecs[i].localPosition.y - posDeltaY, imgRecs[i].localPosition.z - posDeltaZ), () => 
            {
                canClick = true;
            }, false, false));
        }
        //开始下一题计时
        startTime = DateTime.Now.Ticks;
    }

    /// <summary>
    /// PointerDown handler for the whole area. A tap counts as left when its screen x is at most
    /// half the container width, and it is correct when that side matches isLeft. Correct taps
    /// advance the stack; wrong ones keep the same image.
    /// </summary>
    private void OnClick(BaseEventData data)
    {
        PointerEventData pdata = data as PointerEventData;
        Vector2 pos = pdata.position;
        // canClick is cleared at once, so further taps are ignored until a callback from move or
        // wrongSwing restores it.
        if (canClick)
        {
            canClick = false;
            //判定是否点击正确
            JsonData sendData = new JsonData();
            if (pos.x <= rec.rect.width / 2)
            {
                if (isLeft)
                {
                    //正确 清除第一张图片 添加新图片 图片整体向左下移动 大小变小
                    responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
                    // responseTime is in milliseconds: DateTime ticks are 100 ns, so 15,000,000
                    // ticks divided by 10000 gives 1500 ms.
                    sendData["correct"] = true;
                    sendData["resptime"] = responseTime;
                    sendData["timestamp"] = Global.ComTime();
                    BroadcastManager.GetInstance().BroadCast("sendScoreData", sendData);

                    // InitData must run before move. It enqueues the new back image and retargets
                    // isLeft, and move then shifts that new image along with the rest.
                    InitData();
                    move("left");
                }
                else
                {
                    //错误 重新开始判定
                    responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
                    // After a wrong answer the timer restarts, so the next response time for the
                    // same image counts from this tap.
                    startTime = DateTime.Now.Ticks;
                    sendData["correct"] = false;
                    sendData["resptime"] = responseTime;
                    sendData["timestamp"] = Global.ComTime();
                    BroadcastManager.GetInstance().BroadCast("sendScoreData", sendData);

                    //错误震动
                    SoundManager.GetInstance().Vibration();
                    StartCoroutine(wrongSwing());
                }
            }
            else
            {
                if (!isLeft)
                {
                    //正确 
                    responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
                    sendData["correct"] = true;
                    sendData["resptime"] = responseTime;
                    sendData["timestamp"] = Global.ComTime();
                    BroadcastManager.GetInstance().BroadCast("sendScoreData", sendData);

                    InitData();
                    move("right");
                }
                else
                {
                    //错误 
                    responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
                    startTime = DateTime.Now.Ticks;
                    sendData["correct"] = false;
                    sendData["resptime"] = responseTime;
                    sendData["timestamp"] = Global.ComTime();
                    BroadcastManager.GetInstance().BroadCast("sendScoreData", sendData);

                    //错误震动
                    SoundManager.GetInstance().Vibration();
                    StartCoroutine(wrongSwing());
                }
            }
        }
    }

    //错误震动
    IEnumerator wrongSwing()
    {
        // Plays the swing clip on the current front image. Taps are re-enabled after SWINGTIME
        // (0.2 s) whether or not the clip has finished.
        imgRecs[0].GetComponent<Animation>().Play("1028Swing");
        yield return new WaitForSeconds(SWINGTIME);
        canClick = true;
    }

    /// <summary>
    /// Moves rectTransform linearly to target over time seconds, one step per frame, optionally
    /// changing its size. It calls call before or after the move depending on isCallBackFirst.
    /// </summary>
    IEnumerator moveAnimation(RectTransform rectTransform, float time, Vector3 target, callBack call, bool isCallBackFirst, bool isChangeSize)
    {
        if (isCallBackFirst && call != null)
        {
            call();
        }

        bool finish = false;
        // Velocities per second are fixed from the start position. Moving x from 0 to -300 in 0.1
        // s gives -3000 per second, so a 0.016 s frame moves it 48 units.
        float xs = (target.x - rectTransform.localPosition.x) / time;
        float ys = (target.y - rectTransform.localPosition.y) / time;
        float zs = (target.z - rectTransform.localPosition.z) / time;

        Vector2 targetSize = new Vector2(Screen.width * 0.2f, Screen.width * 0.2f);
        // The size rate aims at 20% of screen width over the duration, but the final frame sets
        // the size to zero instead.
        float sizex = (rectTransform.sizeDelta.x - targetSize.x) / time;
        float sizey = (rectTransform.sizeDelta.y - targetSize.y) / time;

        float pasttime = 0;
        Vector3 newpos = Vector3.zero;
        Vector2 newsize = Vector2.zero;
        while(!finish)
        {
            // Waits a frame before each step, so the first movement happens on the frame after the
            // coroutine starts.
            yield return null;
            pasttime += Time.deltaTime;
            if(pasttime < time)
            {
                newpos = new Vector3(rectTransform.localPosition.x + xs * Time.deltaTime, rectTransform.localPosition.y + ys * Time.deltaTime, rectTransform.localPosition.z + zs * Time.deltaTime);
                if(isChangeSize)
                {
                    newsize = new Vector2(rectTransform.sizeDelta.x - sizex * Time.deltaTime, rectTransform.sizeDelta.y - sizey * Time.deltaTime);
                }
            }
            else
            {
                // The last step snaps exactly to target, absorbing any overshoot or drift from
                // frame timing.
                newpos = target;
                if (isChangeSize)
                {
                    newsize = Vector2.zero;
                }
                finish = true;
            }

            rectTransform.localPosition = newpos;
            if(isChangeSize)
            {
                rectTransform.sizeDelta = newsize;
            }
        }

        if(!isCallBackFirst && call != null)
        {
            call();
        }
    }

}
