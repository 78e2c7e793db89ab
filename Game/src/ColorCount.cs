/*
 * Runs a colour-count round: each grid cell gets a colour index from the question data, and a
 * click counts as correct when the clicked cell's value equals the question's max. Awake chooses
 * once between JSON question data and a locally generated list. Start and refreshSquareArray share
 * one sequence for each question: InitData, grid setup, click wiring, reset, then showSquares. A
 * correct click moves on to the next question, while a wrong click is recorded and the same grid
 * stays in play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CreateQuestions))]
public class ColorCount : MonoBehaviour {
    private List<int> question = new List<int>();
    private GridManager gm;
    private CreateQuestions cq;
    private long startTime;
    private int responseTime;
    private JsonData resultData = new JsonData();
    private bool isPK;

    private int row;
    private int col;
    private int max;

    private List<GridManagerNew.Question> questions = new List<GridManagerNew.Question>();
    private int questionIndex;

    void Awake()
    {
        gm = GetComponent<GridManager>();
        cq = GetComponent<CreateQuestions>();

        // Same source choice as the other rounds: JSON is read whenever isPK is true, and the 100
        // generated questions are used only when the training questions are null.
        isPK = string.IsNullOrEmpty(PlayerPrefs.GetString("trainID"));
        if (isPK) {
            resultData = GameController.GetInstance().result;
        } else {
            resultData = TrainController.GetInstance().trainQuestions;
            isPK = true;

            if (resultData == null) {
                isPK = false;
                questions = cq.randomQuestionsForColorCount(PlayerPrefs.GetInt("diffvfortrain"),100);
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
            row = (int)resultData["questions"][questionIndex]["row"];
            col = (int)resultData["questions"][questionIndex]["col"];
            max = (int)resultData["questions"][questionIndex]["max"];
            // Here data holds one colour index per cell rather than positions, so at least row*col
            // entries are required and question[pos] is the value of the clicked cell.
            for (int i = 0; i < row*col; i++)
            {
                question.Add((int)resultData["questions"][questionIndex]["data"][i]);
            }
        }
        else
        {
            question.Clear();
            row = questions[questionIndex].row;
            col = questions[questionIndex].col;
            max = questions[questionIndex].max;

            for (int i = 0; i < row*col; i++)
            {
                question.Add(questions[questionIndex].data[i]);
            }
        }
    }

    /// <summary>
    /// Colours and enables every cell in one pass, then waits one frame before starting the timer.
    /// </summary>
    IEnumerator showSquares(List<int> values)
    {
        for (int i = 0; i < row*col; i++) {
            int colorIndex = values[i];
            setColor(i, colorIndex);
            gm.prefabsList[i].GetComponent<SquareManager>().setSquareActive(false, true, true);
        }
        yield return null;

        startTime = System.DateTime.Now.Ticks;
    }

    void OnReturnPosition(int pos)
    {
        JsonData data = new JsonData();
        // Any cell holding the max value is accepted; with max 3 and data [1, 3, 2, 3], both
        // positions 1 and 3 are correct.
        if (question[pos].Equals(max)) {
            // Tick differences divided by 10000 give milliseconds, counted from the previous click
            // or from when the grid was shown.
            responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
            startTime = System.DateTime.Now.Ticks;
            data["correct"] = true;
            data["resptime"] = responseTime;
            data["timestamp"] = Global.ComTime();
            BroadcastManager.GetInstance().BroadCast("sendScoreData",data);
            StartCoroutine(refreshSquareArray());
        } else {
            responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
            startTime = System.DateTime.Now.Ticks;
            data["correct"] = false;
            data["resptime"] = responseTime;
            data["timestamp"] = Global.ComTime();
            BroadcastManager.GetInstance().BroadCast("sendScoreData",data);
            SoundManager.GetInstance().Vibration();
            // A wrong click does not advance, so the player keeps clicking on the same grid and
            // each attempt sends its own score message.
            gm.playSquareAnimation(pos, "SquareShake");
        }
    }

    /// <summary>
    /// Resets every cell and waits 0.1 s before loading the next question; once the last question
    /// is done, nothing more is started.
    /// </summary>
    IEnumerator refreshSquareArray()
    {
        for (int i = 0; i < row*col; i++) {
            gm.prefabsList[i].GetComponent<SquareManager>().setSquareActive(false, false, false);
        }

        yield return new WaitForSeconds(0.1f);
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
    /// Indices 1 to 8 map to fixed RGBA backgrounds. Any other index matches no case, so the cell
    /// keeps its previous background.
    /// </summary>
    private void setColor(int pos, int colorIndex)
    {
        switch (colorIndex)
        {
            case 1:
                gm.prefabsList[pos].GetComponent<SquareManager>().setBackgroundColor(86, 170, 255, 255);
                break;
            case 2:
                gm.prefabsList[pos].GetComponent<SquareManager>().setBackgroundColor(255, 105, 80, 255);
                break;
            case 3:
                gm.prefabsList[pos].GetComponent<SquareManager>().setBackgroundColor(153, 102, 255, 255);
                break;
            case 4:
                gm.prefabsList[pos].GetComponent<SquareManager>().setBackgroundColor(3, 184, 153, 255);
                break;
            case 5:
                gm.prefabsList[pos].GetComponent<SquareManager>().setBackgroundColor(225, 219, 113, 255);
                break;
            case 6:
                gm.prefabsList[pos].GetComponent<SquareManager>().setBackgroundColor(134, 102, 102, 255);
                break;
            case 7:
                gm.prefabsList[pos].GetComponent<SquareManager>().setBackgroundColor(255, 102, 153, 255);
                break;
            case 8:
                gm.prefabsList[pos].GetComponent<SquareManager>().setBackgroundColor(248, 200, 45, 255);
                break;
        }
    }

    /// <summary>
    /// Detaching before attaching leaves each square with a single OnReturnPosition subscription
    /// across the repeated grid rebuilds.
    /// </summary>
    private void setClickEvent(int count)
    {
        for (int i = 0; i < count; i++)
        {
            gm.prefabsList[i].GetComponent<SquareManager>().onPositionClick -= OnReturnPosition;
            gm.prefabsList[i].GetComponent<SquareManager>().onPositionClick += OnReturnPosition;
        }
    }

    /// <summary>
    /// Sets each cell's last state argument to false, and showSquares later switches it to true
    /// once the cell is coloured.
    /// </summary>
    private void Init(int count)
    {
        for (int i = 0; i < count; i++)
        {
            gm.prefabsList[i].GetComponent<SquareManager>().setSquareActive(false, true, false);
        }
    }
}
