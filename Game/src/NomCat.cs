/*
 * Drops food items above a cat and a dog and reports, for each item, whether it was handled
 * correctly and how long it took. Awake picks the question source: the game result when no train
 * ID is stored, otherwise the training questions, or 100 locally generated questions when those
 * are null. InitData reads one round's food types, speed and wait, and showQuestions spawns both
 * foods, waits, advances the position and calls InitData again until the questions run out.
 * OnTrigger pairs each outcome with the oldest spawn time on its side.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class NomCat : MonoBehaviour
{

    public GameObject FoodObject;
    public RectTransform catRec;
    public RectTransform dogRec;
    private RectTransform parentRec;
    private BoxCollider2D catCollider;
    private BoxCollider2D dogCollider;
    private Vector2 foodPos1;
    private Vector2 foodPos2;
    /// <summary>
    /// Spawn times queued per side. OnTrigger removes from the front, so outcomes are matched to
    /// spawns in spawn order.
    /// </summary>
    private List<long> catStartTime = new List<long>();
    private List<long> dogStartTime = new List<long>();
    private JsonData resultData = new JsonData();
    private int responseTime;
    /// <summary>
    /// True whenever questions are read from resultData, including the training branch with
    /// received questions; false only for locally generated ones.
    /// </summary>
    private bool isPK = false;
    private int type1;
    private int type2;
    private float vel;
    private float waitTime;
    private int questionCount;
    private int questionIndex;

    private CreateQuestions cq;
    private List<GridManagerNew.Question> questions = new List<GridManagerNew.Question>();
    /// <summary>
    /// indexCount is the number of rounds in the current JSON question group and thisCount the
    /// round within it; both stay 0 with local questions.
    /// </summary>
    private int indexCount;
    private int thisCount;

    void Awake()
    {
        parentRec = GetComponent<RectTransform>();
        catCollider = catRec.GetComponent<BoxCollider2D>();
        dogCollider = dogRec.GetComponent<BoxCollider2D>();
        cq = GetComponent<CreateQuestions>();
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
                questions = cq.randomQuestionsForNomCat(PlayerPrefs.GetInt("diffvfortrain"), 100);
            }
        }
    }
    void Start()
    {
        Init();
        InitData();
    }

    void Init()
    {
        catRec.anchorMin = new Vector2(0.1f, 0);
        catRec.anchorMax = new Vector2(0.45f, 0.3f);
        dogRec.anchorMin = new Vector2(0.55f, 0);
        dogRec.anchorMax = new Vector2(0.9f, 0.3f);

        catCollider.size = catRec.rect.size;
        dogCollider.size = dogRec.rect.size;

        // Each food starts at the cat's or dog's horizontal position, at half the parent's height.
        foodPos1 = new Vector2(catRec.localPosition.x, parentRec.rect.height / 2.0f);
        foodPos2 = new Vector2(dogRec.localPosition.x, parentRec.rect.height / 2.0f);
    }

    void InitData()
    {
        if (isPK)
        {
            // JSON shape: questions is a list of groups, and each group is a list of rounds
            // carrying type1, type2, vel and waittime.
            questionCount = resultData ["questions"].Count;
            indexCount = resultData["questions"][questionIndex].Count;

            type1 = (int)resultData ["questions"] [questionIndex] [thisCount] ["type1"];
            type2 = (int)resultData ["questions"] [questionIndex] [thisCount] ["type2"];
            vel = Global.convert(resultData["questions"][questionIndex][thisCount]["vel"],1.0f);
            waitTime = Global.convert(resultData["questions"][questionIndex][thisCount]["waittime"],1.0f);
        }
        else
        {
            // Each local question is a single round, read from data3.
            questionCount = questions.Count;
            type1 = (int)questions[questionIndex].data3["type1"];
            type2 = (int)questions[questionIndex].data3["type2"];
            vel = Global.convert(questions[questionIndex].data3["vel"],1.0f);
            waitTime = Global.convert(questions[questionIndex].data3["waittime"], 1.0f);
        }
        Utils.print(LogLevel.DEBUG, "type1: {0} type2: {1} vel: {2} waittime: {3}", type1, type2, vel, waitTime);
        StartCoroutine(showQuestions());

    }

    IEnumerator showQuestions()
    {
        GameObject go = Instantiate(FoodObject, foodPos1, Quaternion.identity) as GameObject;
        go.transform.SetParent(parentRec, false);
        go.GetComponent<BoneFishController>().OnTriggerEnter += OnTrigger;
        // Type 0 is fish; any other value is bone.
        go.GetComponent<BoneFishController>().FoodType = type1 == 0 ? "fish" : "bone";
        go.GetComponent<BoneFishController>().Move(vel);
        catStartTime.Add(DateTime.Now.Ticks);

        GameObject go1 = Instantiate(FoodObject, foodPos2, Quaternion.identity) as GameObject;
        go1.transform.SetParent(parentRec, false);
        go1.GetComponent<BoneFishController>().OnTriggerEnter += OnTrigger;
        go1.GetComponent<BoneFishController>().FoodType = type2 == 0 ? "fish" : "bone";
        go1.GetComponent<BoneFishController>().Move(vel);
        dogStartTime.Add(DateTime.Now.Ticks);
        yield return new WaitForSeconds(waitTime);
       
        // Steps through the rounds of a group, and after its last round moves to the next group,
        // pausing an extra 0.8 × waitTime in JSON mode. For example, a group of 3 rounds plays
        // thisCount 0, 1, 2, then questionIndex advances. With local questions indexCount is 0, so
        // every round advances questionIndex.
        if (thisCount < indexCount - 1)
        {
            thisCount++;
        }
        else
        {
            thisCount = 0;
            questionIndex++;
            if (isPK)
            {
                yield return new WaitForSeconds(waitTime * 0.8f);
            }
        }
        // Each round restarts the cycle through InitData, which starts a new showQuestions
        // coroutine; play stops once questionIndex reaches questionCount.
        if (questionIndex < questionCount)
        {
            InitData();
        }
 
    }

    /// <summary>
    /// Called by a food's controller with the outcome and the side it concerned; any type other
    /// than "cat" counts as the dog.
    /// </summary>
    void OnTrigger(bool result, string type)
    {
        JsonData d = new JsonData();
        if (result)
        {
            if (type == "cat")
            {
                // Ticks are 100 ns, so dividing by 10,000 gives milliseconds: 1.5 s elapsed is
                // 15,000,000 ticks, giving 1500.
                responseTime = (int)((DateTime.Now.Ticks - catStartTime[0]) / 10000);
                catStartTime.RemoveAt(0);
            }
            else
            {
                responseTime = (int)((DateTime.Now.Ticks - dogStartTime[0]) / 10000);
                dogStartTime.RemoveAt(0);
            }
            d["correct"] = true;
            d["resptime"] = responseTime;
            d["timestamp"] = Global.ComTime();
            BroadcastManager.GetInstance().BroadCast("sendScoreData", d);
        }
        else
        {

            if (type == "cat")
            {
                responseTime = (int)((DateTime.Now.Ticks - catStartTime[0]) / 10000);
                catStartTime.RemoveAt(0);
            }
            else
            {
                responseTime = (int)((DateTime.Now.Ticks - dogStartTime[0]) / 10000);
                dogStartTime.RemoveAt(0);
            }
            // A wrong outcome reports the same fields with correct set to false and also vibrates
            // the device.
            d["correct"] = false;
            d["resptime"] = responseTime;
            d["timestamp"] = Global.ComTime();
            BroadcastManager.GetInstance().BroadCast("sendScoreData", d);
            SoundManager.GetInstance().Vibration();
        }
    }

}
