/*
 * Runs a card-matching game on a grid built by a child GridManager. InitData picks row × col / 2
 * random pictures out of 33, lays each one twice in shuffled order face up, and shows the start
 * button; buttonStart then turns every card over and unlocks it. Clicks arrive through
 * SquareManager events into ReturnPosition, which flips cards with rotateAnimation and, on every
 * second click, runs checkSame on the last two entries of clickInfo. Each comparison broadcasts a
 * score record, and once all pairs are matched the grid is rebuilt.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using LitJson;
public class FlipCard : MonoBehaviour
{
    GridManager gm;
    Button button;
    Sprite backS;
    List<int> indexList = new List<int>();
    List<int> spriteIndexList = new List<int>();
    /// <summary>
    /// Per-card state keyed by grid position: isInFront says whether the picture is showing, and
    /// canClick says whether a click is accepted.
    /// </summary>
    Dictionary<int, bool> isInFront = new Dictionary<int, bool>();
    Dictionary<int, bool> canClick = new Dictionary<int, bool>();

    public int row;
    public int col;

    float width;
    float height;

    int pairCount;

    float toFrontRotateTime = 0.3f;
    float toBackRotateTime = 0.1f;
    float crossFadeTime = 0.1f;
    float refreshWaitTime = 0.1f;
    /// <summary>
    /// Accepted clicks across all rounds. An odd value means a pair's first card is open. clickInfo
    /// gains one entry per accepted click, so entry clickCount - 1 is always the latest.
    /// </summary>
    int clickCount = 0;

    long startTime;
    int responseTime;
    List<JsonData> clickInfo = new List<JsonData>();

    void Awake()
    {
        gm = GetComponentInChildren<GridManager>();
        button = GetComponentInChildren<Button>();
    }

    // Use this for initialization
    void Start()
    {
        Init();
        InitData();
    }

    void Init()
    {
        width = Screen.width * 0.1875f;
        // Cards are 0.1875 of the screen width wide and 1.5 times that high; on a 640-wide screen
        // that is 120 × 180.
        height = width * 1.5f;
        button.GetComponentInChildren<Text>().fontSize = 40;
        backS = Global.LoadSprite("Images/1033/bg");
        for (int i = 0; i < 33; i++)
        {
            spriteIndexList.Add(i);
        }
    }

    void InitData()
    {
        // With 4 × 4 cards, 8 pairs are needed, so 8 of the 33 pictures are used.
        pairCount = row * col / 2;
        createQuestion();
        button.gameObject.SetActive(true);
        gm.setGrid(row, col, true, width, height);
        setClickEvent(row * col);
        for (int i = 0; i < row * col; i++)
        {
            gm.prefabsList[i].GetComponent<Image>().CrossFadeAlpha(1, crossFadeTime, false);
            gm.prefabsList[i].GetComponent<SquareManager>().Index = indexList[i];
            gm.prefabsList[i].GetComponent<SquareManager>().setBackgroundImage(Global.LoadSprite("Images/1033/a" + indexList[i]));
            // The dictionaries are filled on the first round and overwritten on later rounds;
            // every card starts face up and locked until buttonStart.
            if (!isInFront.ContainsKey(i) && !canClick.ContainsKey(i))
            {
                isInFront.Add(i, true);
                canClick.Add(i, false);
            }
            else
            {
                isInFront[i] = true;
                canClick[i] = false;
            }
        }
    }

    void createQuestion()
    {
        spriteIndexList = shuffle(spriteIndexList);
        indexList.Clear();
        // After the shuffle, each of the first pairCount pictures is added twice, so every picture
        // in play appears exactly twice.
        for (int i = 0; i < pairCount; i++)
        {
            indexList.Add(spriteIndexList[i]);
            indexList.Add(spriteIndexList[i]);
        }
        indexList = shuffle(indexList);
    }

    void OnReturnPosition(int pos, int index)
    {
        StartCoroutine(ReturnPosition(pos, index));
    }

    IEnumerator ReturnPosition(int pos, int index)
    {
        RectTransform rec = gm.prefabsList[pos].GetComponent<RectTransform>();
        // A click counts only if the card is unlocked, and a face-up card only while clickCount is
        // odd. Clicking the open first card therefore turns it back over and counts as a click.
        if (canClick[pos] && !(isInFront[pos] && clickCount % 2 == 0))
        {
            clickCount++;
            int clickcount = clickCount;
            JsonData d = new JsonData();
            d["pos"] = pos;
            d["index"] = index;
            clickInfo.Add(d);
            if (isInFront[pos])
            {
                isInFront[pos] = false;
                StartCoroutine(rotateAnimation(toBackRotateTime, rec, pos, false, true));
            }
            else
            {
                isInFront[pos] = true;
                // On an even count this is the second card; it is turned with isRight false so it
                // stays locked until checkSame decides. On an odd count it is the first card,
                // which starts the response timer and is unlocked once shown.
                if (clickcount % 2 == 0)
                {
                    yield return StartCoroutine(rotateAnimation(toFrontRotateTime, rec, pos, true, false));
                    StartCoroutine(checkSame(clickcount));
                }
                else
                {
                    startTime = System.DateTime.Now.Ticks;
                    yield return StartCoroutine(rotateAnimation(toFrontRotateTime, rec, pos, true, true));
                }
            }
        }
    }

    IEnumerator refreshQuestion()
    {
        yield return new WaitForSeconds(refreshWaitTime);
        InitData();
    }

    IEnumerator checkSame(int clickcount)
    {
        JsonData scoreData = new JsonData();
        int pos1 = (int)clickInfo[clickcount - 2]["pos"];
        int pos2 = (int)clickInfo[clickcount - 1]["pos"];
        int index1 = (int)clickInfo[clickcount - 2]["index"];
        int index2 = (int)clickInfo[clickcount - 1]["index"];
        RectTransform rec1 = gm.prefabsList[pos1].GetComponent<RectTransform>();
        RectTransform rec2 = gm.prefabsList[pos2].GetComponent<RectTransform>();
        if (index1 == index2)
        {
            // DateTime ticks are 100 ns, so dividing by 10,000 gives milliseconds; 25,000,000
            // ticks become 2,500 ms.
            responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
            scoreData["correct"] = true;
            scoreData["resptime"] = responseTime;
            scoreData["timestamp"] = Global.ComTime();
            BroadcastManager.GetInstance().BroadCast("sendScoreData", scoreData);
            canClick[pos1] = false;
            canClick[pos2] = false;
            gm.prefabsList[pos1].GetComponent<Image>().CrossFadeAlpha(0, crossFadeTime, false);
            gm.prefabsList[pos2].GetComponent<Image>().CrossFadeAlpha(0, crossFadeTime, false);
            // Matched cards stay locked and faded out; when the last pair goes, the grid is
            // rebuilt after refreshWaitTime.
            pairCount--;
            if (pairCount == 0)
            {
                StartCoroutine(refreshQuestion());
            }
        }
        else
        {
            responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
            scoreData["correct"] = false;
            scoreData["resptime"] = responseTime;
            scoreData["timestamp"] = Global.ComTime();
            BroadcastManager.GetInstance().BroadCast("sendScoreData", scoreData);
            SoundManager.GetInstance().Vibration();
            isInFront[pos1] = false;
            isInFront[pos2] = false;

            StartCoroutine(rotateAnimation(toBackRotateTime, rec1, pos1, false, false));
            // Both cards turn back together; waiting on the second is enough because both use
            // toBackRotateTime, and only then are they unlocked.
            yield return StartCoroutine(rotateAnimation(toBackRotateTime, rec2, pos2, false, false));

            canClick[pos1] = true;
            canClick[pos2] = true;

        }
    }


    //rotateTime为旋转运动的时间
    IEnumerator rotateAnimation(float rotateTime, RectTransform targetRec, int pos, bool isToFront, bool isRight)
    {
        canClick[pos] = false;
        int angle = 180;
        bool finish = false;
        bool isChanged = false;
        float pasttime = 0;
        // Degrees per second for a half turn: 180 / 0.3 gives 600 for a flip to the front, and 180
        // / 0.1 gives 1800 for a flip to the back.
        float vel = angle / rotateTime;
        Vector3 initvalue = targetRec.eulerAngles;
        while (!finish)
        {
            pasttime += Time.deltaTime;

            if (pasttime < rotateTime)
            {
                //target自身旋转
                targetRec.RotateAround(targetRec.position, Vector3.up, vel * Time.deltaTime);
                Vector3 currRotation = targetRec.eulerAngles;
                // The sprite is swapped once, when the y angle comes within one frame's step of 90
                // degrees and the card is edge-on; the d picture shows from mid-turn and the a
                // picture at the end.
                if (Mathf.Abs(currRotation.y - 90) < vel * Time.deltaTime && !isChanged)
                {
                    isChanged = true;
                    Sprite s = Global.LoadSprite("Images/1033/d" + indexList[pos]);
                    targetRec.GetComponent<SquareManager>().setBackgroundImage(isToFront ? s : backS);
                }
            }
            else
            {
                finish = true;
                // The card ends at its starting rotation rather than turned 180 degrees.
                targetRec.eulerAngles = initvalue;
                Sprite s = Global.LoadSprite("Images/1033/a" + indexList[pos]);
                targetRec.GetComponent<SquareManager>().setBackgroundImage(isToFront ? s : backS);
            }
            yield return null;
        }

        // Clicking is restored only when isRight is true.
        canClick[pos] |= isRight;
    }

    void setClickEvent(int count)
    {
        for (int i = 0; i < count; i++)
        {
            // Removing the handler before adding it keeps one subscription per card when InitData
            // runs again.
            gm.prefabsList[i].GetComponent<SquareManager>().onPositionClickWithIndex -= new SquareManager.PositionIndexClickEventHandler(OnReturnPosition);
            gm.prefabsList[i].GetComponent<SquareManager>().onPositionClickWithIndex += new SquareManager.PositionIndexClickEventHandler(OnReturnPosition);
        }
    }

    /// <summary>
    /// 随机排序列表
    /// </summary>
    List<int> shuffle(List<int> myList)
    {
        int randomIndex = 0;
        int temp = 0;
        for (int i = 0; i < myList.Count; i++)
        {
            randomIndex = Random.Range(0, myList.Count - 1);
            if (randomIndex != i)
            {
                temp = myList[i];
                myList[i] = myList[randomIndex];
                myList[randomIndex] = temp;
            }
        }
        return myList;
    }

    public void buttonStart()
    {
        button.gameObject.SetActive(false);
        for (int i = 0; i < row * col; i++)
        {
            isInFront[i] = false;
            RectTransform rec = gm.prefabsList[i].GetComponent<RectTransform>();
            StartCoroutine(rotateAnimation(toBackRotateTime, rec, i, false, true));
        }
    }
}
