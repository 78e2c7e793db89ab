/*
 * Runs a number-ordering round on a square grid: each question places numbered squares at given
 * cells, and the player must tap them in ascending order when they are shown blue or in descending
 * order when they are shown red. Awake chooses where questions come from, InitData loads the
 * current question into shared fields, showSquares draws it, and OnReturnPosition checks each tap
 * against the head of the sorted list. Every tap, right or wrong, is broadcast as score data with
 * its response time. Once all squares of a question are cleared, refreshSquareArray advances
 * questionIndex and repeats the setup steps that Start performs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

[RequireComponent (typeof(CreateQuestions))]
public class NumberOrder : MonoBehaviour {

    public enum StateColor {
        Blue,
        Red,
        Unknown
    }

    GridManager gm;

    CreateQuestions cq;

    int responseTime;

    long startTime;

    StateColor nowColor = StateColor.Unknown;

    /// <summary>
    /// Entries of the current question, each a JSON object with a 1-based "pos" cell and an integer
    /// "val"; after InitData it is the same list instance as sortedQuestionData.
    /// </summary>
    List<JsonData> questionData = new List<JsonData>();

    /// <summary>
    /// True when questions come from a JsonData source (the match result or supplied training
    /// questions), false when they come from the locally generated list.
    /// </summary>
    bool isPK;

    JsonData resultData = new JsonData ();

    /// <summary>
    /// Remaining targets in tap order; the head is the square that must be tapped next and is
    /// removed on each correct tap.
    /// </summary>
    List<JsonData> sortedQuestionData = new List<JsonData>();

    /// <summary>
    /// asc equal to 1 means ascending order; any other value means descending.
    /// </summary>
    int row, col, asc;

    int questionIndex;

    int squareToShow;

    /// <summary>
    /// Squares still to clear in the current question; reaching zero moves on to the next question.
    /// </summary>
    int squareLeft;

    List<GridManagerNew.Question> questions = new List<GridManagerNew.Question> ();

    void Awake () {
        gm = GetComponent<GridManager> ();

        cq = GetComponent<CreateQuestions> ();

        // An empty or missing trainID selects the match result; otherwise the training questions
        // are used, and if the training controller has none, 100 questions are generated locally
        // at the stored training difficulty.
        isPK = string.IsNullOrEmpty (PlayerPrefs.GetString ("trainID"));

        if (isPK) {
            resultData = GameController.GetInstance ().result;
        } else {
            resultData = TrainController.GetInstance ().trainQuestions;
            isPK = true;
            if (resultData == null) {
                isPK = false;
                questions = cq.randomQuestionsForNumberOrder (PlayerPrefs.GetInt ("diffvfortrain"), 100);
            }
        }
    }

	void Start () {
        // InitData must run first, since row, col and asc stay at zero until it fills them.
        InitData ();

        gm.setGrid (row, col);

        setClickEvent (row * col);

        Init (row * col);

        StartCoroutine (showSquares (asc, questionData));
	}

    void InitData () {
        if (isPK) {
            questionData.Clear ();
            row = (int)resultData ["questions"] [questionIndex] ["row"];
            col = (int)resultData ["questions"] [questionIndex] ["col"];
            asc = (int)resultData ["questions"] [questionIndex] ["asc"];
            squareToShow = (int)resultData ["questions"] [questionIndex] ["count"];
            squareLeft = squareToShow;
            // Only the first count entries of data are read, so data must hold at least that many
            // items.
            for (int i = 0; i < squareToShow; i++) {
                questionData.Add (resultData ["questions"] [questionIndex] ["data"] [i]);
            }
            sortedQuestionData = sortList (asc, questionData);
        } else {                  
            questionData.Clear ();
            row = questions [questionIndex].row;
            col = questions [questionIndex].col;
            asc = questions [questionIndex].asc;
            squareToShow = questions [questionIndex].count;
            squareLeft = squareToShow;
            for (int i = 0; i < squareToShow; i++) {
                questionData.Add (questions [questionIndex].data2 [i]);
            }
            sortedQuestionData = sortList (asc, questionData);
        }
    }

    /// <summary>
    /// Waits one frame before drawing. Each 1-based "pos" becomes a 0-based index into
    /// gm.prefabsList, so pos 1 maps to prefabsList[0]. startTime is set only after all squares are
    /// drawn, so the first response time counts from the display.
    /// </summary>
    IEnumerator showSquares (int cubeAsc, List<JsonData> values) {
        yield return null;

        if (cubeAsc.Equals (1)) {
            nowColor = StateColor.Blue;
            for (int i = 0; i < values.Count; i++) {
                gm.prefabsList [(int)values [i] ["pos"] - 1].GetComponent<SquareManager> ().setSquareActive (true, true);
                gm.prefabsList [(int)values [i] ["pos"] - 1].GetComponent<SquareManager> ().setText (45, ((int)values [i] ["val"]).ToString ());
                gm.prefabsList [(int)values [i] ["pos"] - 1].GetComponent<SquareManager> ().setBackgroundColor (86, 170, 255, 255);
                gm.playSquareAnimation ((int)values [i] ["pos"] - 1, "NumberOrderCreate");
            }
        } else {
            nowColor = StateColor.Red;
            for (int i = 0; i < values.Count; i++) {
                gm.prefabsList [(int)values [i] ["pos"] - 1].GetComponent<SquareManager> ().setSquareActive (true, true);
                gm.prefabsList [(int)values [i] ["pos"] - 1].GetComponent<SquareManager> ().setText (45, ((int)values [i] ["val"]).ToString ());
                gm.prefabsList [(int)values [i] ["pos"] - 1].GetComponent<SquareManager> ().setBackgroundColor (255, 105, 80, 255);
                gm.playSquareAnimation ((int)values [i] ["pos"] - 1, "NumberOrderCreate");
            }
        }
        startTime = System.DateTime.Now.Ticks;
    }

    void OnReturnPosition (int pos) {
        JsonData scoreData = new JsonData();

        // pos is the 0-based index reported by the tapped square, and the tap is correct only if
        // it matches the head of the sorted list; for values 5, 2, 8 in ascending order, the
        // square holding 2 must be tapped first.
        if (pos.Equals ((int)sortedQuestionData [0] ["pos"] - 1)) {

            // Ticks are 100-nanosecond units, so dividing by 10000 gives milliseconds: a gap of
            // 15,000,000 ticks records 1500. Resetting startTime makes each later response time
            // count from the previous tap.
            responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
            startTime = System.DateTime.Now.Ticks;

            scoreData ["correct"] = true;
            scoreData ["resptime"] = responseTime;
            scoreData ["timestamp"] = Global.ComTime ();

            BroadcastManager.GetInstance().BroadCast ("sendScoreData", scoreData);

            squareLeft--;
            sortedQuestionData.RemoveAt (0);

            gm.prefabsList [pos].GetComponent<SquareManager> ().setSquareActive (true, true);
            gm.playSquareAnimation (pos, "SquareDisappear");
        } else {

            responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
            startTime = System.DateTime.Now.Ticks;

            scoreData ["correct"] = false;
            scoreData ["resptime"] = responseTime;
            scoreData ["timestamp"] = Global.ComTime ();

            BroadcastManager.GetInstance().BroadCast ("sendScoreData", scoreData);

            // A wrong tap leaves squareLeft and the sorted list unchanged, so the same square is
            // still expected.
            SoundManager.GetInstance ().Vibration ();
            gm.playSquareAnimation (pos, "SquareShake");
        }

        if (squareLeft.Equals (0)) {
            StartCoroutine (refreshSquareArray ());
        }
    }

    /// <summary>
    /// Hides every square of the finished grid before questionIndex moves on, then waits 0.2 s. If
    /// questions remain it repeats Start's setup for the next one; otherwise the grid stays hidden
    /// and nothing further happens.
    /// </summary>
    IEnumerator refreshSquareArray () {
        for (int i = 0; i < row * col; i++) {
            gm.prefabsList [i].GetComponent<SquareManager> ().setSquareActive (false, false);
        }

        yield return new WaitForSeconds (0.2f);

        questionIndex++;
        if (isPK) {
            if (questionIndex < resultData ["questions"].Count) {
                InitData ();
                gm.setGrid (row, col);
                setClickEvent (row * col);
                Init (row * col);
                StartCoroutine (showSquares (asc, questionData));
            }
        } else {
            if (questionIndex < questions.Count) {
                InitData ();
                gm.setGrid (row, col);
                setClickEvent (row * col);
                Init (row * col);
                StartCoroutine (showSquares (asc, questionData));
            }
        }
    }

    /// <summary>
    /// Bubble sort by "val" in place: listToSort itself is reordered and returned, not a copy. Each
    /// pass walks from the end toward i, swapping neighbours that are out of order, so the smallest
    /// (ascending) or largest (descending) remaining value settles at index i. For example, with
    /// asc 1 and values 5, 2, 8, pass 0 swaps 5 and 2 to give 2, 5, 8, and pass 1 changes nothing.
    /// Lists of zero or one item are returned untouched.
    /// </summary>
    List<JsonData> sortList (int ascToSort, List<JsonData> listToSort) {
        List<JsonData> sortList = listToSort;
        int length = sortList.Count - 1;
        if (ascToSort == 1) {
            for (int i = 0; i < length; i++) {
                for (int j = length; j > i; j--) {
                    if (((int)sortList [j - 1] ["val"]).CompareTo ((int)sortList [j] ["val"]) > 0) {
                        JsonData temp = sortList [j - 1];
                        sortList [j - 1] = sortList [j];
                        sortList [j] = temp;
                    }    
                }
            }
        } else {
            for (int i = 0; i < length; i++) {
                for (int j = length; j > i; j--) {
                    if (((int)sortList [j - 1] ["val"]).CompareTo ((int)sortList [j] ["val"]) < 0) {
                        JsonData temp = sortList [j - 1];
                        sortList [j - 1] = sortList [j];
                        sortList [j] = temp;
                    }    
                }
            }
        }

        return sortList;
    }

    void setClickEvent (int count) {
        for (int i = 0; i < count; i++) {
            // Removing before adding keeps one subscription per square, since this runs again for
            // every question on the same prefab squares.
            gm.prefabsList [i].GetComponent<SquareManager> ().onPositionClick -= this.OnReturnPosition;
            gm.prefabsList [i].GetComponent<SquareManager> ().onPositionClick += this.OnReturnPosition;
        }
    }

    /// <summary>
    /// Calls setSquareActive(false, false) on the first count squares, clearing the grid before
    /// showSquares activates the question's squares.
    /// </summary>
    void Init (int count) {
        for (int i = 0; i < count; i++) {
            gm.prefabsList [i].GetComponent<SquareManager> ().setSquareActive (false, false);
        }
    }
}
