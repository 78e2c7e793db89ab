/*
 * Runs a food-recall game with three food buttons on a 3 × 5 grid. Start builds the buttons and a
 * question list, then firstShow puts the opening food on all three, and the first click starts the
 * rounds. Each round, InitData takes the next triple from questions, createPos picks three
 * distinct cells, and showQuestion fades the foods in and starts the timer. Within one generated
 * list, the correct food is the only one also in the previous triple. Each answer broadcasts a
 * score record, and a wrong one also vibrates and shakes the clicked food.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class FoodLover : MonoBehaviour
{

    public GameObject foodPrefab;

    RectTransform rec;

    List<int> poses = new List<int>();
    //根据Indexes来显示foodPrefab对象
    List<int> indexes = new List<int>();

    List<GameObject> gos = new List<GameObject>();
    List<FoodsController> fcs = new List<FoodsController>();
    List<RectTransform> recs = new List<RectTransform>();
    List<Image> imgs = new List<Image>();
    List<Animation> anims = new List<Animation>();

    /// <summary>
    /// Maps each shown food to the Animation of the button showing it, so a wrong click shakes that
    /// button; the foods in a triple differ, so the keys never clash.
    /// </summary>
    Dictionary<int, Animation> PosIndex = new Dictionary<int, Animation>();

    int answerIndex;

    float FadeTime = 0.3f;

    float ShakeTime = 0.3f;

    float posDelta;

    bool canClick;
    bool isFirstShow = true;

    List<int> questions = new List<int>();
    /// <summary>
    /// Index of the next triple to read; entry 0 is the opening food.
    /// </summary>
    int questionIndex = 1;

    long startTime;
    int responseTime;

    int pos1;
    int pos2;
    int pos3;
    void Awake()
    {
        rec = GetComponent<RectTransform>();
        // Grid spacing is 0.3 of the screen width, so on a 640-wide screen the cells are 192
        // apart.
        posDelta = Screen.width * 0.3f;
    }
    // Use this for initialization
    void Start()
    {
        Init();
        firstShow();
    }

    void Init()
    {
        createQuestions(10);
        for (int i = 0; i < 3; i++)
        {
            GameObject go = Instantiate(foodPrefab);
            go.transform.SetParent(rec, false);
            gos.Add(go);
            fcs.Add(go.GetComponent<FoodsController>());
            recs.Add(go.GetComponent<RectTransform>());
            imgs.Add(go.GetComponent<Image>());
            anims.Add(go.GetComponent<Animation>());
            fcs[i].onPositionClick += new FoodsController.PositionClickEventHandler(OnReturnPosition);
        }
    }

    void firstShow()
    {
        indexes.Add(questions[0]);
        answerIndex = indexes[0];

        for (int i = 0; i < 3; i++)
        {
            fcs[i].Index = indexes[0];
            fcs[i].Img = getSprite(indexes[0]);
            // All three buttons overlap in cell 4 with the same food, so any click starts the
            // game.
            recs[i].anchoredPosition = setPosition(4);
        }
        canClick = true;
    }

    void InitData()
    {

        indexes.Clear();
        poses.Clear();
        PosIndex.Clear();
        //生成问题的Index值

        //生成Answer
        for (int i = 0; i < 3; i++)
        {
            // Reads the next triple; questionIndex starts at 1 to skip the opening food and goes
            // up by 3; after 100 rounds a new list is made and reading starts again at 1.
            if (i == 0 && questionIndex + 3 > questions.Count)
            {
                questions.Clear();
                createQuestions(10);
                questionIndex = 1;
            }
            indexes.Add(questions[questionIndex + i]);
            PosIndex.Add(questions[questionIndex + i], anims[i]);
        }
        // The answer is always the first food of the triple and lands on button 0; createPos
        // randomises where that button sits.
        answerIndex = questions[questionIndex];
        questionIndex += 3;
        createPos();
        print("Food: " + indexes[0] + " Food: " + indexes[1] + " Food: " + indexes[2] + " Answer: " + answerIndex);
    }

    IEnumerator showQuestion()
    {
        for (int i = 0; i < 3; i++)
        {
            // Alpha drops to zero at once and then fades in over FadeTime.
            imgs[i].CrossFadeAlpha(0, 0, false);
            fcs[i].Index = indexes[i];
            fcs[i].Img = getSprite(indexes[i]);
            recs[i].anchoredPosition = setPosition(poses[i]);
            imgs[i].CrossFadeAlpha(1, FadeTime, false);
        }
        yield return new WaitForSeconds(FadeTime);
        // Timing and clicking start only after the fade ends.
        startTime = System.DateTime.Now.Ticks;
        canClick = true;
    }



    void OnReturnPosition(int index)
    {
        JsonData scoreData = new JsonData();
        if (canClick)
        {
            // The first accepted click only ends the opening screen and sends no score.
            if (isFirstShow)
            {
                isFirstShow = false;
                StartCoroutine(refreshQuestion(true));
            }
            else if (answerIndex == index)
            {
                // Ticks are 100 ns, so dividing by 10,000 gives milliseconds since the foods
                // finished fading in.
                responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
                scoreData["correct"] = true;
                scoreData["resptime"] = responseTime;
                scoreData["timestamp"] = Global.ComTime();
                BroadcastManager.GetInstance().BroadCast("sendScoreData", scoreData);
                StartCoroutine(refreshQuestion(true));
            }
            else
            {
                responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
                scoreData["correct"] = false;
                scoreData["resptime"] = responseTime;
                scoreData["timestamp"] = Global.ComTime();
                BroadcastManager.GetInstance().BroadCast("sendScoreData", scoreData);
                //Vibrate
                SoundManager.GetInstance().Vibration();
                PosIndex[index].Play("SquareShake");
                StartCoroutine(refreshQuestion(false));
            }
        }
    }

    IEnumerator refreshQuestion(bool isRight)
    {
        // Clicks stay blocked while the round changes; after a wrong answer the next round waits
        // ShakeTime while the shake plays.
        canClick = false;
        if (!isRight)
        {
            yield return new WaitForSeconds(ShakeTime);
        }
        InitData();
        StartCoroutine(showQuestion());
    }

    Sprite getSprite(int index)
    {
        // Loads a prefab from Resources and uses its SpriteRenderer's sprite; createQuestions(10)
        // supplies indexes 0 to 9.
        return Resources.Load<GameObject>("PreLoad/Images/1035/food" + index).GetComponent<SpriteRenderer>().sprite;

    }

    /// <summary>
    /// Appends one opening food and then 100 triples of answer and two distractors, 301 entries in
    /// all. After each triple, one distractor picked at random becomes the next answer, and the
    /// next distractors must differ from it and from both other foods of the previous triple. For
    /// example, (3, 7, 1) with 7 picked may be followed by (7, 5, 0) but never by a triple
    /// containing 3 or 1. totalCount must exceed four or the retry loops cannot end.
    /// </summary>
    void createQuestions(int totalCount)
    {
        //随机选取一个正确的答案
        int answerIndex = UnityEngine.Random.Range(0, totalCount);
        //随机选取两个错误的答案
        //随机干扰答案
        questions.Add(answerIndex);
        int errorIndex1;
        int errorIndex2;

        int question1 = answerIndex;
        int question2 = answerIndex;
        for (int i = 0; i < 100; i++)
        {
            do
            {
                errorIndex1 = UnityEngine.Random.Range(0, totalCount);
            } while (errorIndex1 == answerIndex || errorIndex1 == question1 || errorIndex1 == question2);

            do
            {
                errorIndex2 = UnityEngine.Random.Range(0, totalCount);
            } while (errorIndex2 == errorIndex1 || errorIndex2 == answerIndex || errorIndex2 == question1 || errorIndex2 == question2);

            questions.Add(answerIndex);
            questions.Add(errorIndex1);
            questions.Add(errorIndex2);
            question1 = answerIndex;
            answerIndex = UnityEngine.Random.Range(0, 100) % 2 == 0 ? errorIndex1 : errorIndex2;
            question2 = answerIndex == errorIndex1 ? errorIndex2 : errorIndex1;
        }
    }
    void createPos()
    {
        // Three distinct cells from 1 to 15, since Range excludes its upper bound for ints.
        pos1 = UnityEngine.Random.Range(1, 16);
        do
        {
            pos2 = UnityEngine.Random.Range(1, 16);
        } while (pos2 == pos1);
        do
        {
            pos3 = UnityEngine.Random.Range(1, 16);
        } while (pos3 == pos1 || pos3 == pos2);
        poses.Add(pos1);
        poses.Add(pos2);
        poses.Add(pos3);
    }

    Vector3 setPosition(int index)
    {
        var x = Vector3.zero;
        // Cells run left to right and top to bottom in three columns and five rows, with d =
        // posDelta: cell 1 is (-d, 2d), cell 8 is the centre (0, 0) and cell 15 is (d, -2d). Any
        // other value gives the origin.
        switch (index)
        {
            case 1:
                x = new Vector3(-(posDelta * 1), posDelta * 2);
                break;
            case 2:
                x = new Vector3(-(posDelta * 0), posDelta * 2);
                break;
            case 3:
                x = new Vector3(posDelta * 1, posDelta * 2);
                break;
            case 4:
                x = new Vector3(-(posDelta * 1), posDelta * 1);
                break;
            case 5:
                x = new Vector3(-(posDelta * 0), posDelta * 1);
                break;
            case 6:
                x = new Vector3(posDelta * 1, posDelta * 1);
                break;
            case 7:
                x = new Vector3(-(posDelta * 1), posDelta * 0);
                break;
            case 8:
                x = new Vector3(-(posDelta * 0), posDelta * 0);
                break;
            case 9:
                x = new Vector3(posDelta * 1, posDelta * 0);
                break;
            case 10:
                x = new Vector3(-(posDelta * 1), -(posDelta * 1));
                break;
            case 11:
                x = new Vector3(-(posDelta * 0), -(posDelta * 1));
                break;
            case 12:
                x = new Vector3(posDelta * 1, -(posDelta * 1));
                break;
            case 13:
                x = new Vector3(-(posDelta * 1), -(posDelta * 2));
                break;
            case 14:
                x = new Vector3(-(posDelta * 0), -(posDelta * 2));
                break;
            case 15:
                x = new Vector3(posDelta * 1, -(posDelta * 2));
                break;
        }
        return x;
    }
}
