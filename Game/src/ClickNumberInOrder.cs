/*
 * Runs a sequence-memory drill: squares light up one at a time on a grid, and the player must
 * click them back in the same order. Awake picks the question source. With no stored trainID it
 * uses the GameController JSON; otherwise it uses TrainController's trainQuestions, falling back
 * to random questions only when those are null. isPK ends up true whenever JSON is used. InitData
 * loads one question into question, showSquares plays it back and starts the timer, and
 * OnReturnPosition judges each click against the head of that list. refreshSquareArray then clears
 * the grid and loads the next question until none remain.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using LitJson;

[RequireComponent(typeof(CreateQuestions))]
public class ClickNumberInOrder : MonoBehaviour
{
    #region 输出训练数据

    private long startTime;

    private int responseTime;

    #endregion

    private GridManager gm;

    private CreateQuestions cq;

    /// <summary>
    /// Remaining grid positions in the order they must be clicked; index 0 is the next expected
    /// click, and entries index prefabsList directly.
    /// </summary>
    private List<int> question = new List<int>();

    private bool isPK;

    private int row;
    private int col;

    private int questionIndex;

    private int squareToShow;
    private int squareLeft;

    private float showTime;

    /// <summary>
    /// Only the first playback waits an extra 0.2 s before squares appear.
    /// </summary>
    private bool firstShow = false;

    private JsonData resultData = new JsonData();

    private List<GridManagerNew.Question> questions = new List<GridManagerNew.Question>();

    private void Awake()
    {
        gm = this.GetComponent<GridManager>();
        cq = this.GetComponent<CreateQuestions>();

        isPK = string.IsNullOrEmpty(PlayerPrefs.GetString("trainID"));
        if (isPK)
        {
            resultData = GameController.GetInstance().result;
        }
        else
        {
            resultData = TrainController.GetInstance().trainQuestions;

            // From here isPK means the questions come from JSON, which is true for training
            // questions as well.
            isPK = true;
            if (resultData == null)
            {
                isPK = false;
                // Random mode uses the difficulty stored in PlayerPrefs and generates 100
                // questions.
                questions = cq.randomQuestions(PlayerPrefs.GetInt("diffvfortrain"), 100);
            }
        }
    }

    private void Start()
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
            // Each JSON question gives the grid size, the number of squares, a showtime in
            // milliseconds and the ordered data positions.
            row = (int)resultData["questions"][questionIndex]["row"];
            col = (int)resultData["questions"][questionIndex]["col"];
            squareToShow = (int)resultData["questions"][questionIndex]["count"];
            showTime = (int)resultData["questions"][questionIndex]["showtime"] / 1000;

            // Every shown square must be clicked, so the count doubles as the number of correct
            // clicks needed.
            squareLeft = squareToShow;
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
            showTime = questions[questionIndex].showTime / 1000f;

            squareLeft = squareToShow;

            for (int i = 0; i < squareToShow; i++)
            {
                question.Add(questions[questionIndex].data[i]);
            }
        }
    }

    IEnumerator showSquares(List<int> values)
    {
        if (!firstShow)
        {
            firstShow = true;
            yield return new WaitForSeconds(0.2f);
        }

        for (int i = 0; i < values.Count; i++)
        {
            gm.prefabsList[values[i]].GetComponent<SquareManager>().setSquareActive(false, true, false);
            gm.prefabsList[values[i]].GetComponent<SquareManager>().setBackgroundColor(217, 217, 217, 255);

            // Squares appear one at a time 0.2 s apart, so a 4-square question takes 0.8 s to play
            // back.
            gm.playSquareAnimation(values[i], "SquareCreate");

            yield return new WaitForSeconds(0.2f);
        }

        // After playback all squares switch to the blue look with the third flag true, and only
        // then does timing start.
        for (int i = 0; i < values.Count; i++)
        {
            gm.prefabsList[values[i]].GetComponent<SquareManager>().setSquareActive(false, true, true);
            gm.prefabsList[values[i]].GetComponent<SquareManager>().setBackgroundColor(86, 170, 255, 255);
        }

        startTime = System.DateTime.Now.Ticks;
    }

    void OnReturnPosition(int pos)
    {

        JsonData scoreData = new JsonData();
        // With question [5, 2, 7], clicking 5 is correct and leaves [2, 7] for the next click.
        if (pos.Equals(question[0]))
        {
            #region 输出训练数据

            responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000L);

            startTime = System.DateTime.Now.Ticks;

            scoreData["correct"] = true;
            scoreData["resptime"] = responseTime;
            scoreData["timestamp"] = Global.ComTime();
            BroadcastManager.GetInstance().BroadCast("sendScoreData", scoreData);

            #endregion

            squareLeft -= 1;

            question.RemoveAt(0);
            gm.prefabsList[pos].GetComponent<SquareManager>().setSquareActive(false, true, false);
            gm.playSquareAnimation(pos, "SquareDisappear");
        }
        else
        {
            #region 输出训练数据

            responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000L);

            startTime = System.DateTime.Now.Ticks;

            scoreData["correct"] = false;
            scoreData["resptime"] = responseTime;
            scoreData["timestamp"] = Global.ComTime();
            BroadcastManager.GetInstance().BroadCast("sendScoreData", scoreData);

            #endregion

            SoundManager.GetInstance().Vibration();
            gm.playSquareAnimation(pos, "SquareShake");
            // A wrong click ends the question; only the squares not yet clicked are passed on to
            // be cleared.
            StartCoroutine(refreshSquareArray(question));
        }

        if (squareLeft.Equals(0))
        {
            // On the last correct click the list is already empty, so refreshSquareArray only
            // waits and advances.
            StartCoroutine(refreshSquareArray(question));
        }
    }

    IEnumerator refreshSquareArray(List<int> values)
    {
        for (int i = 0; i < values.Count; i++)
        {
            gm.prefabsList[values[i]].GetComponent<SquareManager>().setSquareActive(false, true, false);
        }

        // The remaining squares stay visible for 0.5 s before they are hidden.
        yield return new WaitForSeconds(0.5f);

        for (int i = 0; i < values.Count; i++)
        {
            gm.prefabsList[values[i]].GetComponent<SquareManager>().setSquareActive(false, false, false);
        }

        questionIndex++;
        if (isPK)
        {
            // When the questions run out nothing further is shown and the grid stays cleared.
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

    void setClickEvent(int count)
    {
        for (int i = 0; i < count; i++)
        {
            // Removing before adding keeps exactly one subscription per square across repeated
            // calls.
            gm.prefabsList[i].GetComponent<SquareManager>().onPositionClick -= OnReturnPosition;
            gm.prefabsList[i].GetComponent<SquareManager>().onPositionClick += OnReturnPosition;
        }
    }

    void Init(int count)
    {
        for (int i = 0; i < count; i++)
        {
            gm.prefabsList[i].GetComponent<SquareManager>().setSquareActive(false, false, false);
        }
    }
}
