/*
 * Runs a rotating memory-grid round. Squares on a row-by-col grid are highlighted and then hidden,
 * and the Matrix transform is turned through a list of axis/angle steps; the player must then
 * click where the highlighted squares ended up. InitData loads one question from either the JSON
 * result or a locally generated list. showSquares animates each turn and also rewrites question
 * through returnX, returnY or returnZ, so the answer set follows the grid's motion.
 * OnReturnPosition scores each click, and a wrong click or finding every square starts
 * refreshSquareArray. That method rebuilds the grid for the next question, calling setGrid,
 * setClickEvent, Init and showSquares in the same order as Start.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System.Collections;

/// <summary>
/// Memory Matrix
/// </summary>
[RequireComponent(typeof(CreateQuestions))]
public class RotateMemoryMatrix : MonoBehaviour
{
    /// <summary>
    /// The GridManager on the same object provides the square prefabs; it is fetched with
    /// GetComponent and, unlike CreateQuestions, is not enforced by RequireComponent.
    /// </summary>
    private GridManager gm;
    private CreateQuestions cq;

    private long startTime;
    private int responseTime;//响应时间
    private bool isPK;//是不是pk模式

    public RectTransform Matrix;

    private int row;//格子行数
    private int col;//格子列数

    private int questionIndex;//题目顺序序号
    private int squareToShow; //显示的格子数
    /// <summary>
    /// Counts down on each correct click; reaching zero ends the question.
    /// </summary>
    private int squareLeft;//剩余格子数

    private int times;//转动次数

    private float showTime;//展示时间

    /// <summary>
    /// Duration in seconds of one x, y or ±180 z turn; ±90 z turns take half as long. Only JSON
    /// questions with a per-turn axis array overwrite it; otherwise it keeps its current value.
    /// </summary>
    private float ROTATESPEED = 0.5f; //转动时间

    private List<string> axes = new List<string>();//转动轴
    /// <summary>
    /// rotateParameter[i] is the angle in degrees applied about axes[i].
    /// </summary>
    private List<int> rotateParameter = new List<int>();//转动参数
    /// <summary>
    /// Indexes of the highlighted squares. After each turn showSquares replaces them with the
    /// squares' new positions, and OnReturnPosition checks clicks against the final list.
    /// </summary>
    private List<int> question = new List<int>();

    private JsonData resultData = new JsonData();
    private static Dictionary<string, int> qa;
    private static Dictionary<string, int> qb;

    private List<GridManagerNew.Question> questions = new List<GridManagerNew.Question>();

    private void Awake()
    {
        gm = this.GetComponent<GridManager>();
        cq = this.GetComponent<CreateQuestions>();

        //获取数据
        isPK = string.IsNullOrEmpty(PlayerPrefs.GetString("trainID"));
        // Picks the source the same way as the ball game: isPK ends false only when a trainID is
        // set and the train controller has no question data.
        if (isPK)
            resultData = GameController.GetInstance().result;
        else
        {
            resultData = TrainController.GetInstance().trainQuestions;

            isPK = true;
            if (resultData == null)
            {
                isPK = false;
                // In local mode the trainID value picks the generator for the 100 questions:
                // "1004" uses randomQuestionsForRotate, and any other value uses
                // randomQuestionsForRotate3D.
                if (PlayerPrefs.GetString("trainID")=="1004")
                {
                    questions = cq.randomQuestionsForRotate(PlayerPrefs.GetInt("diffvfortrain"), 100);
                }
                else
                {
                    questions = cq.randomQuestionsForRotate3D(PlayerPrefs.GetInt("diffvfortrain"), 100);
                }
                
            }
                
            
        }
    }

    void Start()
    {
        // InitData must run first because row and col, which setGrid needs, are read from the
        // question.
        InitData();
        gm.setGrid(row, col);
        setClickEvent(row * col);
        Init(row * col);
        StartCoroutine(showSquares(question));
    }

    /// <summary>
    /// init regular data
    /// </summary>
    private void InitData()
    {
        if (isPK)
        {
            axes.Clear();
            question.Clear();
            rotateParameter.Clear();

            //读取数据
            row = (int)resultData["questions"][questionIndex]["row"];
            col = (int)resultData["questions"][questionIndex]["col"];
            squareToShow = (int)resultData["questions"][questionIndex]["count"];
            // showtime is in milliseconds: 1500 gives 1.5 seconds.
            showTime = (int)resultData["questions"][questionIndex]["showtime"] / 1000f;
            squareLeft = squareToShow;
            times = (int)resultData["questions"][questionIndex]["times"];
            // The axis field is compared in serialized form. A JSON string "z" means every turn is
            // about z. Anything else is read as an array with one axis name per turn, and only in
            // that case is rotatetime (ms) read into ROTATESPEED.
            string axis = resultData["questions"][questionIndex]["axis"].ToJson();
            if (axis=="\"z\"")
            {
                for (int i = 0; i < times; i++)
                    axes.Add("z");
            }
            else
            {
                ROTATESPEED = (int)resultData["questions"][questionIndex]["rotatetime"]/1000f;
                for (int i = 0; i < times; i++)
                {
                    // Inside the else branch this loop is the only one that adds to axes; the
                    // single "z" form adds one "z" entry per turn above.
                    axes.Add(resultData["questions"][questionIndex]["axis"][i].ToString());
                }
            }
            
            for (int i = 0; i < times; i++)
            {
                rotateParameter.Add((int)resultData["questions"][questionIndex]["rotate"][i]);
            }
            for (int i = 0; i < squareToShow; i++)
            {
                question.Add((int)resultData["questions"][questionIndex]["data"][i]);
            }
        }
        else
        {
            axes.Clear();
            question.Clear();
            rotateParameter.Clear();


            // Local questions keep axes in data3 as an array and carry no rotate time, so
            // ROTATESPEED is left unchanged here.
            row = questions[questionIndex].row;
            col = questions[questionIndex].col;
            squareToShow = questions[questionIndex].count;
            showTime = questions[questionIndex].showTime / 1000f;
            squareLeft = squareToShow;
            times = questions[questionIndex].times;
            for (int i = 0; i < times; i++)
            {
                axes.Add(questions[questionIndex].data3["axis"][i].ToString());
                rotateParameter.Add((int)questions[questionIndex].data3["rotate"][i]);
            }
            for (int i = 0; i < squareToShow; i++)
            {
                question.Add((int)questions[questionIndex].data3["data"][i]);
            }
        }
    }


    IEnumerator showSquares(List<int> values)
    {
        for (int i = 0; i < values.Count; i++)
        {
            // Highlights each target square in blue and plays its creation animation, keeps them
            // visible for showTime seconds, then greys the whole grid.
            gm.prefabsList[values[i]].GetComponent<SquareManager>().setBackgroundColor(86, 170, 255, 255);
            gm.playSquareAnimation(values[i], "SquareCreate");
        }

        yield return new WaitForSeconds(showTime);

        for (int i = 0; i < row * col; i++)
        {
            gm.prefabsList[i].GetComponent<SquareManager>().setBackgroundColor(217, 217, 217, 255);
        }
        string axisaa = string.Empty;
        // In both axis forms axes holds one entry per turn, matching rotateParameter.
        for (int i = 0; i < rotateParameter.Count; i++)
        {
            // Each turn starts its animation, remaps question immediately, and then waits out the
            // animation's duration, so turns run one after another.
            axisaa = axes[i];
            switch (axisaa)
            {
                case "x":
                    {
                        StartCoroutine(rotateAnimation(ROTATESPEED, axisaa, new Vector3(rotateParameter[i], 0, 0)));
                        question = returnX(question);
                        yield return new WaitForSeconds(ROTATESPEED);
                    }
                    break;
                case "y":
                    {
                        StartCoroutine(rotateAnimation(ROTATESPEED, axisaa, new Vector3(0, rotateParameter[i], 0)));
                        question = returnY(question);
                        yield return new WaitForSeconds(ROTATESPEED);
                    }
                    break;
                case "z":
                    {
                        // z turns of ±90 take half the time and ±180 the full time, with the
                        // animation given the negated angle. Any other z angle, like an unknown
                        // axis name, neither animates nor remaps.
                        if (rotateParameter[i] == 90 || rotateParameter[i] == -90)
                        {
                            StartCoroutine(rotateAnimation(ROTATESPEED / 2, axisaa, new Vector3(0, 0, -rotateParameter[i])));
                            question = returnZ(question, rotateParameter[i]);
                            yield return new WaitForSeconds(ROTATESPEED / 2);
                        }
                        else if (rotateParameter[i] == 180 || rotateParameter[i] == -180)
                        {
                            StartCoroutine(rotateAnimation(ROTATESPEED, axisaa, new Vector3(0, 0, -rotateParameter[i])));
                            question = returnZ(question, rotateParameter[i]);
                            yield return new WaitForSeconds(ROTATESPEED);
                        }
                    }
                    break;
                default:
                    {

                    }
                    break;
            }
        }


        // After the last turn the matrix returns to no rotation. Because question already holds
        // the rotated positions, the player answers on the unrotated grid.
        Matrix.eulerAngles = Vector3.zero;
        for (int i = 0; i < row * col; i++)
        {
            gm.prefabsList[i].GetComponent<SquareManager>().setSquareActive(false, true, true);
        }

        // Response timing starts only once the squares become clickable, after the showing and
        // turning phases.
        startTime = System.DateTime.Now.Ticks;
    }

    /// <summary>
    /// Scores each click against the rotated set. A hit counts down squareLeft and marks that
    /// square blue. A miss shakes the square and moves straight on to the next question.
    /// </summary>
    private void OnReturnPosition(int pos)
    {
        JsonData qdata = new JsonData();
        if (question.Contains(pos))
        {
            responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
            startTime = System.DateTime.Now.Ticks;
            qdata["correct"] = true;
            qdata["resptime"] = responseTime;
            qdata["timestamp"] = Global.ComTime();
            BroadcastManager.GetInstance().BroadCast("sendScoreData", qdata);
            squareLeft--;
            gm.prefabsList[pos].GetComponent<SquareManager>().setSquareActive(false, true, false);
            gm.prefabsList[pos].GetComponent<SquareManager>().setBackgroundColor(86, 170, 255, 255);
        }
        else
        {
            responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
            startTime = System.DateTime.Now.Ticks;
            qdata["correct"] = false;
            qdata["resptime"] = responseTime;
            qdata["timestamp"] = Global.ComTime();
            BroadcastManager.GetInstance().BroadCast("sendScoreData", qdata);
            SoundManager.GetInstance().Vibration();
            gm.playSquareAnimation(pos, "SquareShake");
            StartCoroutine(refreshSquareArray());
        }

        if (squareLeft.Equals(0))
        {
            StartCoroutine(refreshSquareArray());
        }
    }

    IEnumerator refreshSquareArray()
    {
        // questionIndex advances before the pause, so the bounds check below tests the next
        // question; the 0.5 s wait shows the final state before the grid is rebuilt. After the
        // last question every square is set inactive and nothing more is loaded.
        questionIndex++;
        if (isPK)
        {
            for (int i = 0; i < row * col; i++)
            {
                gm.prefabsList[i].GetComponent<SquareManager>().setSquareActive(false, true, false);
            }
            yield return new WaitForSeconds(0.5f);
            if (questionIndex < resultData["questions"].Count)
            {
                InitData();
                gm.setGrid(row, col);
                setClickEvent(row * col);
                Init(row * col);
                StartCoroutine(showSquares(question));
            }
            else
            {
                for (int i = 0; i < row * col; i++)
                {
                    gm.prefabsList[i].GetComponent<SquareManager>().setSquareActive(false, false, false);
                }
            }
        }
        else
        {
            for (int i = 0; i < row * col; i++)
            {
                gm.prefabsList[i].GetComponent<SquareManager>().setSquareActive(false, true, false);
            }
            yield return new WaitForSeconds(0.5f);
            if (questionIndex<questions.Count)
            {
                InitData();
                gm.setGrid(row, col);
                setClickEvent(row * col);
                Init(row * col);
                StartCoroutine(showSquares(question));
            }
            else
            {
                for (int i = 0; i < row * col; i++)
                {
                    gm.prefabsList[i].GetComponent<SquareManager>().setSquareActive(false, false, false);
                }
            }
        }
    }

    private void setClickEvent(int count)
    {
        for (int i = 0; i < count; i++)
        {
            // The same prefabs are re-wired for every question, so removing before adding keeps
            // exactly one subscription per square; removing a handler that is not attached does
            // nothing.
            gm.prefabsList[i].GetComponent<SquareManager>().onPositionClick -= new SquareManager.PositionClickEventHandler(OnReturnPosition);
            gm.prefabsList[i].GetComponent<SquareManager>().onPositionClick += new SquareManager.PositionClickEventHandler(OnReturnPosition);
        }
    }

    private void Init(int count)
    {
        for (int i = 0; i < count; i++)
        {
            gm.prefabsList[i].GetComponent<SquareManager>().setSquareActive(false, true, false);
            gm.prefabsList[i].GetComponent<SquareManager>().setBackgroundColor(217, 217, 217, 255);
        }
    }

    /// <summary>
    /// return X array
    /// </summary>
    /// <param name="original">original arrat</param>
    /// <returns></returns>
    private List<int> returnX(List<int> original)
    {
        // Builds the identity list 0..row*col-1, permutes it with reArrangeX, and maps each
        // original index through it; on a 3×3 grid, question [0, 4] becomes [6, 4].
        List<int> arr = new List<int>();
        List<int> _arr = new List<int>();
        for (int i = 0; i < row * col; i++)
        {
            arr.Add(i);
        }
        arr = reArrangeX(arr);

        for (int i = 0; i < original.Count; i++)
        {
            _arr.Add(arr[original[i]]);
        }
        return _arr;
    }

    /// <summary>
    /// return Y array
    /// </summary>
    /// <param name="original">original array</param>
    /// <returns></returns>
    private List<int> returnY(List<int> original)
    {
        // Same mapping using reArrangeY: on a 3×3 grid, [0, 4] becomes [2, 4].
        List<int> arr = new List<int>();
        List<int> _arr = new List<int>();
        for (int i = 0; i < row * col; i++)
        {
            arr.Add(i);
        }
        arr = reArrangeY(arr);

        for (int i = 0; i < original.Count; i++)
        {
            _arr.Add(arr[original[i]]);
        }
        return _arr;
    }

    /// <summary>
    /// return Z array
    /// </summary>
    /// <param name="original">original array</param>
    /// <param name="angle">rotate angle</param>
    /// <returns></returns>
    private List<int> returnZ(List<int> original, int angle)
    {
        // Same mapping using reArrangeZ. The identity list matters here because reArrangeZ
        // computes its result from the array's values, not only from positions.
        List<int> arr = new List<int>();
        List<int> _arr = new List<int>();
        for (int i = 0; i < row * col; i++)
        {
            arr.Add(i);
        }
        arr = reArrangeZ(arr, angle);

        for (int i = 0; i < original.Count; i++)
        {
            _arr.Add(arr[original[i]]);
        }
        return _arr;
    }

    /// <summary>
    /// reArrange array after move vertical
    /// </summary>
    /// <param name="array"></param>
    /// <returns></returns>
    private List<int> reArrangeX(List<int> array)
    {
        // Swaps rows j and col−j−1 within every column, flipping the grid top to bottom. It uses
        // col as both width and height, so the result matches the layout only for square grids. On
        // 3×3 it swaps 0↔6, 1↔7 and 2↔8 and leaves the middle row fixed.
        List<int> newArr = new List<int>(array);

        for (int col = 0; col < this.col; col++)
        {
            for (int j = 0; j < Mathf.FloorToInt(this.col / 2); j++)
            {
                int temp = newArr[j * this.col + col];
                int _temp = newArr[(this.col - j - 1) * this.col + col];
                newArr[j * this.col + col] = _temp;
                newArr[(this.col - j - 1) * this.col + col] = temp;
            }
        }

        return newArr;
    }

    /// <summary>
    /// reArrange array after move vertical
    /// </summary>
    /// <param name="array"></param>
    /// <returns></returns>
    private List<int> reArrangeY(List<int> array)
    {
        // Swaps positions i and row−i−1 within every row, mirroring left to right, with row used
        // as both width and height. On 3×3 it swaps 0↔2, 3↔5 and 6↔8.
        List<int> newArr = new List<int>(array);

        for (int row = 0; row < this.row; row++)
        {
            for (int i = 0; i < Mathf.FloorToInt(this.row / 2); i++)
            {
                int temp = newArr[row * this.row + i];
                int _temp = newArr[(row + 1) * this.row - i - 1];
                newArr[row * this.row + i] = _temp;
                newArr[(row + 1) * this.row - i - 1] = temp;
            }
        }

        return newArr;
    }

    private List<int> reArrangeZ(List<int> array, int angle)
    {
        // The ±90 cases assume array is the identity list on a square grid. On 3×3, an angle of 90
        // gives [2,5,8,1,4,7,0,3,6], sending 0→2, 2→8 and 8→6. An angle of -90 gives
        // [6,3,0,7,4,1,8,5,2], sending 0→6 and 6→8. ±180 reverses the list, sending 0→8. Any other
        // angle returns an unchanged copy.
        List<int> newArr = new List<int>(array);
        switch (angle)
        {
            case 90:
                {
                    for (int i = 0; i < row; i++)
                    {
                        for (int j = 0; j < row; j++)
                        {
                            newArr[i * row + j] = array[row - i - 1] + row * j;
                        }
                    }
                }
                break;
            case -90:
                {
                    for (int i = 0; i < row; i++)
                    {
                        for (int j = 0; j < row; j++)
                        {
                            newArr[i * row + j] = array[row * (row - 1) + i] - row * j;
                        }
                    }
                }
                break;
            case -180:
            case 180:
                {
                    for (int i = 0; i < array.Count; i++)
                    {
                        newArr[i] = array[row * col - 1 - i];
                    }
                }
                break;
        }

        return newArr;
    }

    IEnumerator rotateAnimation(float time, string rotateAxis, Vector3 value)
    {
        bool finish = false;
        // Per-axis speeds in degrees per second; each frame only the component matching rotateAxis
        // is applied. For example, value (0, 0, -90) over 0.25 s turns at -360 per second about
        // forward.
        float xs = value.x / time;
        float ys = value.y / time;
        float zs = value.z / time;
        float pasttime = 0;
        Vector3 initvalue = Matrix.eulerAngles;
        while (!finish)
        {
            // The yield comes before time is added, so no rotation happens in the frame the
            // coroutine starts. Once the duration elapses, the angles snap to the start value plus
            // value, so each turn ends exact.
            yield return null;
            pasttime += Time.deltaTime;
            if (pasttime < time)
            {
                switch (rotateAxis)
                {
                    case "x":
                        {
                            Matrix.RotateAround(Matrix.position, Vector3.right, xs * Time.deltaTime);
                        }
                        break;
                    case "y":
                        {
                            Matrix.RotateAround(Matrix.position, Vector3.up, ys * Time.deltaTime);
                        }
                        break;
                    case "z":
                        {
                            Matrix.RotateAround(Matrix.position, Vector3.forward, zs * Time.deltaTime);
                        }
                        break;
                }
            }
            else
            {
                finish = true;
                Matrix.eulerAngles = initvalue + value;
            }
        }
    }
}
