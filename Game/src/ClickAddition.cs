/*
 * Runs a grid puzzle in which numbered squares appear with a target and the player clicks the
 * squares whose answer flag is true. Awake builds the question list. Start sizes the grid, hooks
 * square clicks and shows the first question. Each click is checked by sss. Finishing the required
 * squares, or one wrong click, broadcasts a score and moves on through refreshQuestion, which
 * loads the next question and shows it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 点击加法
/// </summary>
[RequireComponent(typeof(CreateQuestions))]
public class ClickAddition : MonoBehaviour
{
    private GridManager gm;
    private CreateQuestions cq;

    private int row;
    private int col;
    private int questionIndex;
    private int squareToShow;
    /// <summary>
    /// Correct clicks still needed for the current question, taken from data3's count.
    /// </summary>
    private int squareLeft;

    private int target;
    private long startTime;

    private List<JsonData> questionData = new List<JsonData>();

    private List<GridManagerNew.Question> questions = new List<GridManagerNew.Question>();

    public Text targetText;

    public RectTransform targetContanier;

    private void Awake()
    {
        gm = this.GetComponentInChildren<GridManager>();
        cq = this.GetComponent<CreateQuestions>();
        targetText.fontSize = (int)Global.dp2px(60);

        // Questions are generated once, with difficulty 0 and 50 questions; questionIndex
        // wraps back to the first question after the last one.
        questions = cq.randomQuestionsForClickAddition(0, 50);
    }

    private void Start()
    {
        InitData();
        gm.setGrid(row, col);
        setClickEvent(row * col);
        Init(row * col);
        StartCoroutine(showQuestions(questionData));
    }

    void InitData()
    {
        row = questions[questionIndex].row;
        col = questions[questionIndex].col;
        squareToShow = questions[questionIndex].count;

        // data3 supplies the number of squares to pick, the target shown to the player, and a data
        // array of entries with pos, num and answer.
        squareLeft = (int)questions[questionIndex].data3["count"];
        target = (int)questions[questionIndex].data3["target"];
        questionData.Clear();
        for (int i = 0; i < squareToShow; i++)
        {
            questionData.Add(questions[questionIndex].data3["data"][i]);
        }
    }

    void Init(int count)
    {
        for (int i = 0; i < count; i++)
        {
            gm.prefabsList[i].GetComponent<SquareManager>().setSquareActive(false, false, false);
        }
    }

    IEnumerator showQuestions(List<JsonData> values)
    {
        // Waits one frame before filling the squares, so this runs after Start's setGrid and Init.
        yield return 0;

        targetText.text = target.ToString();

        for (int i = 0; i < values.Count; i++)
        {
            // pos is 1-based, so pos 1 addresses prefabsList[0].
            gm.prefabsList[(int)values[i]["pos"] - 1].GetComponent<SquareManager>().setSquareActive(true, true, true);
            gm.prefabsList[(int)values[i]["pos"] - 1].GetComponent<SquareManager>().setText(45, ((int)values[i]["num"]).ToString());
            gm.prefabsList[(int)values[i]["pos"] - 1].GetComponent<SquareManager>().setBackgroundColor(255, 255, 255, 255);
            gm.prefabsList[(int)values[i]["pos"] - 1].GetComponent<SquareManager>().setTextColor(82, 204, 215, 255);
            gm.playSquareAnimation((int)values[i]["pos"] - 1, "NumberOrderCreate");
        }
        startTime = System.DateTime.Now.Ticks;
    }

    void OnReturnPosition(int pos)
    {
        if (sss(pos))
        {
            gm.prefabsList[pos].GetComponent<SquareManager>().setSquareActive(true, true, false);
            gm.playSquareAnimation(pos, "SquareInverseColor");
            // A correct square is inverted, and its third active flag is set false, as for every
            // square when a question is cleared.
            squareLeft -= 1;
        }
        else
        {
            gm.playSquareAnimation(pos, "SquareShake");
            sendScoreData(false);
            // One wrong click ends the question: it is scored false and replaced after 0.2 s.
            StartCoroutine(refreshQuestion(questionData, 0.2f));
        }
        // With count 2, two correct clicks bring squareLeft to 0, which scores true and refreshes
        // with no delay.
        if (squareLeft.Equals(0))
        {
            sendScoreData(true);
            StartCoroutine(refreshQuestion(questionData, 0));
        }
    }

    IEnumerator refreshQuestion(List<JsonData> values, float waitTime)
    {
        for (int i = 0; i < values.Count; i++)
        {
            gm.prefabsList[(int)values[i]["pos"] - 1].GetComponent<SquareManager>().setSquareActive(true, true, false);
        }

        yield return new WaitForSeconds(waitTime);

        targetText.text = string.Empty;

        targetContanier.gameObject.SetActive(false);

        // Wraps around, so with 50 questions the one after index 49 is index 0.
        questionIndex = (questionIndex + 1) % questions.Count;
        InitData();

        yield return new WaitForSeconds(0.1f);

        targetContanier.gameObject.SetActive(true);

        Init(row * col);

        StartCoroutine(showQuestions(questionData));
    }

    void sendScoreData(bool correct)
    {
        JsonData result = new JsonData();
        result["correct"] = correct;
        // Milliseconds since the question finished appearing in showQuestions.
        result["resptime"] = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
        result["timestamp"] = Global.ComTime();
        BroadcastManager.GetInstance().BroadCast("sendScoreData", result);
    }

    void setClickEvent(int count)
    {
        for (int i = 0; i < count; i++)
        {
            // Removing before adding keeps exactly one subscription per square even when this runs
            // again.
            gm.prefabsList[i].GetComponent<SquareManager>().onPositionClick -= OnReturnPosition;
            gm.prefabsList[i].GetComponent<SquareManager>().onPositionClick += OnReturnPosition;
        }
    }

    bool sss(int pos)
    {
        bool data = false;
        for (int i = 0; i < squareToShow; i++)
        {
            // Grid positions are 0-based and entries are 1-based, hence pos + 1; a position with
            // no entry returns false and counts as wrong.
            if (questionData[i]["pos"].Equals(pos + 1))
            {
                data = (bool)questionData[i]["answer"];
                break;
            }
        }
        return data;
    }
}
