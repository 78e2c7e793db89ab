/*
 * Runs a memory round on a grid: the positions in the current question light up one at a time,
 * then all are recoloured together, and the player must click them back in reverse order. Awake
 * chooses once whether question data comes from a JSON object or from a locally generated list.
 * Start and refreshSquareArray run the same sequence for each question: InitData, grid setup,
 * click wiring, reset, then showSquares. Every click is timed and broadcast as score data, and
 * either a wrong click or clearing every square moves on to the next question.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CreateQuestions))]
public class ClickNumberInverseOrder : MonoBehaviour {
    private List<int> question = new List<int>();
    private GridManager gm;
    private CreateQuestions cq;
    private long startTime;
    private int responseTime;
    private JsonData resultData = new JsonData();
    private bool isPK;

    private int row;
    private int col;

    private List<GridManagerNew.Question> questions = new List<GridManagerNew.Question>();
    private int questionIndex;
    private int squareToShow;
    private int squareLeft;
    private float showTime;

    private bool firstShow;

    void Awake()
    {
        gm = GetComponent<GridManager>();
        cq = GetComponent<CreateQuestions>();

        // An empty trainID reads the game controller's result. Otherwise the training questions
        // are used, and only if those are null does it fall back to 100 generated questions with
        // isPK false, so isPK is true whenever JSON is read.
        isPK = string.IsNullOrEmpty(PlayerPrefs.GetString("trainID"));
        if (isPK) {
            resultData = GameController.GetInstance().result;
        } else {
            resultData = TrainController.GetInstance().trainQuestions;
            isPK = true;

            if (resultData == null) {
                isPK = false;
                questions = cq.randomQuestions(PlayerPrefs.GetInt("diffvfortrain"),100);
            }
        }
    }

    void Start()
    {
        InitData();
        gm.setGrid(row, col);
        setClickEvent(row * col);
        Init(row * col);
        StartCoroutine(showSquares(question));
    }

    void InitData()
    {
        if (isPK)
        {
            question.Clear();
            // The data array must hold at least count entries, each an index into gm.prefabsList.
            row = (int)resultData["questions"][questionIndex]["row"];
            col = (int)resultData["questions"][questionIndex]["col"];
            squareToShow = (int)resultData["questions"][questionIndex]["count"];
            showTime = (int)resultData["questions"][questionIndex]["showtime"] / 1000;//显示时间
            squareLeft = squareToShow;//消除的数量
            for (int i = 0; i < squareToShow; i++)
            {
                question.Add((int)resultData["questions"][questionIndex]["data"][i]);
            }
        }
        else
        {
            question.Clear();
            row = questions[questionIndex].row;
            col = questions[questionIndex].col;
            squareToShow = questions[questionIndex].count;
            showTime = questions[questionIndex].showTime / 1000f;//显示时间
            squareLeft = squareToShow;//消除的数量
            for (int i = 0; i < squareToShow; i++)
            {
                question.Add(questions[questionIndex].data[i]);
            }
        }
    }

    /// <summary>
    /// The 0.2 s pause before the first square happens only on the first question; after that,
    /// squares appear one per 0.2 s in data order.
    /// </summary>
    IEnumerator showSquares(List<int> values)
    {
        if (!firstShow) {
            firstShow = true;
            yield return new WaitForSeconds(0.2f);
        }
        for (int i = 0; i < values.Count; i++) {
            gm.prefabsList[values[i]].GetComponent<SquareManager>().setSquareActive(false,true,false);
            gm.prefabsList[values[i]].GetComponent<SquareManager>().setBackgroundColor(217,217,217,255);
            gm.playSquareAnimation(values[i], "SquareCreate");
            yield return new WaitForSeconds(0.2f);
        }
        for (int i = 0; i < values.Count; i++) {
            gm.prefabsList[values[i]].GetComponent<SquareManager>().setBackgroundColor(255,105,80,255);
            gm.prefabsList[values[i]].GetComponent<SquareManager>().setSquareActive(false,true,true);
        }
        // Reversing puts the last-shown position at question[0], which OnReturnPosition checks
        // against; data [3, 7, 1] becomes [1, 7, 3], so position 1 must be clicked first.
        question.Reverse();

        // Timing starts only after the whole sequence has been shown.
        startTime = System.DateTime.Now.Ticks;
    }

    /// <summary>
    /// Ticks are 100 ns units, so dividing by 10000 gives milliseconds: a gap of 15,000,000 ticks
    /// reports 1500. Resetting startTime on every click makes each later time count from the
    /// previous click.
    /// </summary>
    void OnReturnPosition(int pos)
    {
        JsonData data = new JsonData();
        if (pos.Equals(question[0])) {
            responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
            startTime = System.DateTime.Now.Ticks;
            data["correct"] = true;
            data["resptime"] = responseTime;
            data["timestamp"] = Global.ComTime();
            BroadcastManager.GetInstance().BroadCast("sendScoreData",data);
            squareLeft--;
            // Removing the head makes the next expected position the one shown just before it.
            question.RemoveAt(0);
            gm.prefabsList[pos].GetComponent<SquareManager>().setSquareActive(false,true,false);
            gm.playSquareAnimation(pos, "SquareDisappear");
        } else {
            responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
            startTime = System.DateTime.Now.Ticks;
            data["correct"] = false;
            data["resptime"] = responseTime;
            data["timestamp"] = Global.ComTime();
            BroadcastManager.GetInstance().BroadCast("sendScoreData",data);
            SoundManager.GetInstance().Vibration();
            gm.playSquareAnimation(pos, "SquareShake");
            // There is no retry; the remaining positions are hidden and the next question loads.
            StartCoroutine(refreshSquareArray(question));
        }
        // After the last correct click the list is empty, so refreshSquareArray only waits and
        // advances.
        if (squareLeft.Equals(0))
        {
            StartCoroutine(refreshSquareArray(question));
        }
    }

    /// <summary>
    /// Waits 0.5 s between the two resets. Once questionIndex passes the last question, nothing
    /// further is started.
    /// </summary>
    IEnumerator refreshSquareArray(List<int> values)
    {
        for (int i = 0; i < values.Count; i++) {
            gm.prefabsList[values[i]].GetComponent<SquareManager>().setSquareActive(false, true, false);
        }
        yield return new WaitForSeconds(0.5f);

        for (int i = 0; i < values.Count; i++) {
            gm.prefabsList[values[i]].GetComponent<SquareManager>().setSquareActive(false, false, false);
        }

        questionIndex++;
        if (isPK)
        {
            if (questionIndex < resultData["questions"].Count)
            {
                InitData();
                gm.setGrid(row, col);
                setClickEvent(row * col);
                Init(row * col);
                StartCoroutine(showSquares(question));
            }
        }
        else
        {
            if (questionIndex < questions.Count)
            {
                InitData();
                gm.setGrid(row, col);
                setClickEvent(row * col);
                Init(row * col);
                StartCoroutine(showSquares(question));
            }
           
        }
    }

    /// <summary>
    /// The grid is rebuilt for every question, so removing before adding keeps exactly one
    /// OnReturnPosition subscription per square; removing a handler that is not attached does
    /// nothing.
    /// </summary>
    private void setClickEvent(int count)
    {
        for (int i = 0; i < count; i++)
        {
            gm.prefabsList[i].GetComponent<SquareManager>().onPositionClick -= OnReturnPosition;
            gm.prefabsList[i].GetComponent<SquareManager>().onPositionClick += OnReturnPosition;
        }
    }

    private void Init(int count)
    {
        for (int i = 0; i < count; i++)
        {
            gm.prefabsList[i].GetComponent<SquareManager>().setSquareActive(false, false, false);
        }
    }
}
