/*
 * Plays a "don't step on white" round on five 1×4 grid rows used as a ring. In each row one square
 * shows sprites[color] and the rest sprites[0], and tapping the marked square in the clickable row
 * is correct. A correct tap copies the answered row into the cache row and shifts every panel down
 * one height. It also recycles the oldest panel to the top, hidden, and fills the panel recycled
 * on the previous step with the next question. Every tap is broadcast as "sendScoreData" with the
 * time since the last tap or refresh.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Collections.Generic;

/// <summary>
/// 不踩白块-题型13
/// </summary>
public class DontStepWhite : MonoBehaviour {
    public GridManager cache;
	/// <summary>
	/// Rows are picked by moveIndex % ROW, so these five grids and the panels list must stay in
	/// matching order.
	/// </summary>
	public List<GridManager> managers;    //load five grids to display answer. 
    public List<Sprite> sprites = new List<Sprite>();
    public List<RectTransform> panels = new List<RectTransform>();
    /// <summary>
    /// Counts correct taps; modulo ROW it names the row accepting taps and the panel to recycle
    /// next.
    /// </summary>
    private int moveIndex = 0;        //current move grid index.
    private int answerIndex = 0;      //For same colors,move just need make a sign,material need rewrite.
    private List<int> answers = new List<int>();     //record answers.
    /// <summary>
    /// setCache removes the front entry on each correct tap, so colors[0] always belongs to
    /// answers[answerIndex].
    /// </summary>
    private List<int> colors = new List<int>();      //show colors.
    private int questionIndex = 0;
    private bool isFirst = true;
    private int posIndex;
    private int colorIndex;
    private bool isPK;
    private const int ROW = 5;
    private const int COL = 4;
    private long startTime;
    private int responseTime;
    private const float ANIMATIONTIME = 0.2f;
    private JsonData resultData = new JsonData();
    private List<GridManagerNew.Question> questions = new List<GridManagerNew.Question>();
    private CreateQuestions cq;
	
    void Awake() 
    {
        cq = GetComponent<CreateQuestions>();
        // Each generated question's data3 carries a "pos" and a "color".
        questions = cq.randomQuestionsForWhiteBlock(1,1000, 4); //prepare 1000 questions.
    }

    void Start()
    {
        InitGrid(ROW);
        InitButton(ROW,COL);
        InitData();
        StartCoroutine(showQuestions(0));
    }

    private void InitData()
    {
        if (isFirst)
        {
            // The first call fills rows 0 to 3 with one question each, since COL also serves as
            // the starting row count. questionIndex stops on the last question used, so the
            // increment in refreshQuestions points at the next unused one. Row 4 stays empty and
            // hidden until the first correct tap.
            for (int groups = 0; groups < COL; groups++)
            {
                posIndex = (int)questions[questionIndex].data3["pos"];
                colorIndex = (int)questions[questionIndex].data3["color"];
                answers.Add(posIndex);
                colors.Add(colorIndex);

                for (int pos = 0; pos < COL; pos++)
                {
                    setSprite(groups, pos, 0);
                }
                setSprite(groups, posIndex, colorIndex);
                if (groups != COL - 1)
                {
                    questionIndex++;
                }
            }
        }
        else
        {
            // Later calls only enqueue the next answer and color; showQuestions draws them.
            posIndex = (int)questions[questionIndex].data3["pos"];
            colorIndex = (int)questions[questionIndex].data3["color"];
            answers.Add(posIndex);
            colors.Add(colorIndex);
        }
    }

    /// <summary>
    /// clickIndex is taken after refreshQuestions has advanced moveIndex, so it names the row to
    /// answer next. Example: after the first correct tap moveIndex is 1, so showQuestions(4) draws
    /// the new question into row 4 and enables row 1's squares.
    /// </summary>
    private IEnumerator showQuestions(int groups)
    {
        int clickIndex = moveIndex % ROW;
        yield return null;
        if (isFirst)
        {
            isFirst = false;
            panels[ROW - 1].gameObject.SetActive(false);

            for (int i = 0; i < COL; i++)
            {
                managers[0].prefabsList[i].GetComponent<SquareManager>().setSquareActive(false,true,true);
            }
        }
        else 
        {
            for (int pos = 0; pos < COL; pos++)
            {
                setSprite(groups, pos,0);
            }
            setSprite(groups, posIndex, colorIndex);
            for (int i = 0; i < COL; i++)
            {
                managers[clickIndex].prefabsList[i].GetComponent<SquareManager>().setSquareActive(false, true, true);
            }
        }
        startTime = System.DateTime.Now.Ticks;
    }

    /// <summary>
    /// Both outcomes report the time since startTime and restart the clock, but only a correct
    /// position advances the rows; a wrong tap leaves the same row active.
    /// </summary>
    private void OnReturnPosition(int pos)
    {
        JsonData result = new JsonData();
        if (pos==answers[answerIndex])
        {
            responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
            startTime = System.DateTime.Now.Ticks;
            result["correct"] = true;
            result["resptime"] = responseTime;
            result["timestamp"] = Global.ComTime();
            StartCoroutine(refreshQuestions());
        }
        else
        {
            responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
            startTime = System.DateTime.Now.Ticks;
            result["correct"] = false;
            result["resptime"] = responseTime;
            result["timestamp"] = Global.ComTime();
        }
        BroadcastManager.GetInstance().BroadCast("sendScoreData", result);
    }

    /// <summary>
    /// Trace for moveIndex 0: recycleIndex is 0 and activeIndex is 4. Row 4 is shown and filled,
    /// and all panels drop one height. Row 0 then moves up ROW heights, net four above its old
    /// spot, and waits hidden to become the active row next step.
    /// </summary>
    private IEnumerator refreshQuestions()
    {
        yield return null;
        int recycleIndex = moveIndex % ROW;
        int activeIndex = (moveIndex + ROW -1) % ROW;
        
        // colors[0] is still the answered row's color here; setCache draws it and then drops it.
        setCache(answers[answerIndex], colors[0]);
        moveIndex++;
        answerIndex++;
        questionIndex++;
        panels[activeIndex].gameObject.SetActive(true);
        //refresh data;
        InitData(); 
        StartCoroutine(showQuestions(activeIndex));

        for (int i = 0; i < ROW; i++)
        {
            panels[i].localPosition = new Vector3(0,panels[i].localPosition.y-panels[i].rect.height,0);
        }
        //clear material
        clear(recycleIndex);
        panels[recycleIndex].localPosition = new Vector3(0, panels[recycleIndex].localPosition.y + panels[recycleIndex].rect.height * ROW, 0);
        panels[recycleIndex].gameObject.SetActive(false);            
    }

    private void InitGrid(int count)
    {
        for (int i = 0; i < count; i++)
        {
            managers[i].setGrid(1, 4);
        }
        cache.setGrid(1, 4);
        for (int pos = 0; pos < COL; pos++)
        {
            cache.prefabsList[pos].GetComponent<SquareManager>().setBackgroundImage(sprites[0]);
            // The cache row starts with sprite 0 on a white background at alpha 80 of 255.
            cache.prefabsList[pos].GetComponent<SquareManager>().setBackgroundColor(255,255,255,80);
        }
    }
    private void InitButton(int group,int count)
    {
        for (int i = 0; i < group; i++)
        {
            for (int j = 0; j < count; j++)
            {
                // Removing the handler before adding it keeps a square from being subscribed twice
                // if this runs again.
                managers[i].prefabsList[j].GetComponent<SquareManager>().onPositionClick -= new SquareManager.PositionClickEventHandler(OnReturnPosition);
                managers[i].prefabsList[j].GetComponent<SquareManager>().onPositionClick += new SquareManager.PositionClickEventHandler(OnReturnPosition);
                managers[i].prefabsList[j].GetComponent<SquareManager>().setSquareActive(false, true, false);
            }
        }
    }

    private void setSprite(int groups, int pos,int index)
    {
        managers[groups].prefabsList[pos].GetComponent<SquareManager>().setBackgroundImage(sprites[index]);
    }

    /// <summary>
    /// Resets a recycled row to sprite 0 and returns its squares to the state InitButton gives
    /// them.
    /// </summary>
    private void clear(int group)
    {
        for (int i = 0; i < COL; i++)
        {
            managers[group].prefabsList[i].GetComponent<SquareManager>().setBackgroundImage(sprites[0]);
            managers[group].prefabsList[i].GetComponent<SquareManager>().setSquareActive(false, true, false);
        }
    }

    private void setCache(int pos, int index)
    {
        for (int i = 0; i < COL; i++)
        {
            cache.prefabsList[i].GetComponent<SquareManager>().setBackgroundImage(sprites[0]);
            cache.prefabsList[i].GetComponent<SquareManager>().setBackgroundColor(255, 255, 255,80);
        }
        cache.prefabsList[pos].GetComponent<SquareManager>().setBackgroundImage(sprites[index]);
        colors.RemoveAt(0);
    }

    /// <summary>
    /// Sets a square's background color for codes 1 to 8; other codes change nothing.
    /// </summary>
    private void setColor(int groups,int pos,int color)
    {
        switch (color)
        {
            case 1: managers[groups].prefabsList[pos].GetComponent<SquareManager>().setBackgroundColor(86, 170, 255, 255); break;
            case 2: managers[groups].prefabsList[pos].GetComponent<SquareManager>().setBackgroundColor(255, 105, 80, 255); break;
            case 3: managers[groups].prefabsList[pos].GetComponent<SquareManager>().setBackgroundColor(153, 102, 255, 255); break;
            case 4: managers[groups].prefabsList[pos].GetComponent<SquareManager>().setBackgroundColor(3, 184, 153, 255); break;
            case 5: managers[groups].prefabsList[pos].GetComponent<SquareManager>().setBackgroundColor(225, 219, 113, 255); break;
            case 6: managers[groups].prefabsList[pos].GetComponent<SquareManager>().setBackgroundColor(134, 102, 102, 255); break;
            case 7: managers[groups].prefabsList[pos].GetComponent<SquareManager>().setBackgroundColor(255, 102, 153, 255); break;
            case 8: managers[groups].prefabsList[pos].GetComponent<SquareManager>().setBackgroundColor(248, 200, 45, 255); break;
        }
    }

    /// <summary>
    /// Lowers y by |distance| / time per second and snaps to initpos + distance on the frame the
    /// elapsed time reaches time; x is forced to 0. Example: distance -300 and time 0.2 give 1500
    /// units per second.
    /// </summary>
    private IEnumerator moveAnimation(RectTransform rec,float time,float distance)
    {
        float v = Mathf.Abs(distance)/time;
        bool finish = false;
        float pasttime = 0f;
        float initpos = rec.anchoredPosition.y;
        while (!finish)
        {
            yield return null;
            pasttime += Time.deltaTime;
            float newpos;
            if (pasttime < time)
            {
                newpos = rec.anchoredPosition.y - v * Time.deltaTime;
            }
            else
            {
                newpos = initpos + distance;
                finish = true;
            }
            rec.anchoredPosition = new Vector2(0,newpos);
        }
    }
}
