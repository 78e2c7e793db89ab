/*
 * Runs a card-matching round on a grid of row × col cards. Each round picks random picture
 * indices, lays each one down twice in shuffled order and shows all cards face down. Accepted
 * clicks flip cards through the rotateAnimation coroutine, and a click that turns up a card on an
 * even click count starts checkSame. checkSame fades out a matching pair or turns a mismatched
 * pair back over. The isInFront and canClick dictionaries, keyed by grid position, are shared by
 * these coroutines along with clickCount and the clickInfo log. When the last pair is cleared, a
 * new round is dealt on the same grid.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;

public class MakePairs : MonoBehaviour
{
    private GridManager gm;
    private Sprite backS;
    public int row;
    public int col;
    private float width;
    private float height;
    /// <summary>
    /// Picture index for each grid position, filled by createQuestion; position i shows the sprite
    /// numbered indexList[i].
    /// </summary>
    private List<int> indexList = new List<int>();
    private List<int> spriteIndexList = new List<int>();
    /// <summary>
    /// Log of every accepted click as {pos, index}. It and clickCount grow together and are never
    /// cleared, so entry clickCount-1 is the latest click, even across rounds.
    /// </summary>
    private List<JsonData> clickInfo = new List<JsonData>();
    private int clickCount;
    private Dictionary<int, bool> isInFront = new Dictionary<int, bool>();
    /// <summary>
    /// Keyed by grid position. A card can be clicked only while canClick is true, and
    /// rotateAnimation clears it for the length of each flip.
    /// </summary>
    private Dictionary<int, bool> canClick = new Dictionary<int, bool>();
    private Dictionary<int, bool> checkDic = new Dictionary<int, bool>();

    private float toFrontRotateTime = 0.3f;
    private float toBackRotateTime = 0.1f;
    private float crossFadeTime = 0.1f;
    private float refreshWaitTime = 0.1f;
    /// <summary>
    /// Pairs still on the board; checkSame counts it down, and reaching zero starts the next round.
    /// </summary>
    private int pairCount;
    private void Awake()
    {
        gm = GetComponentInChildren<GridManager>();
        backS = Global.LoadSprite("Images/1033/bg");
    }

    private void Start()
    {
        Init();
        InitData();
    }

    private void Init()
    {
        // Card size follows screen width: at 1080 px wide a card is 202.5 × 303.75.
        width = Screen.width * 0.1875f;
        height = width * 1.5f;
        // Pool of picture indices 0..32. createQuestion takes its pairs from these 33, so
        // row*col/2 must not exceed 33.
        for (int i = 0; i < 33; i++)
        {
            spriteIndexList.Add(i);
        }
    }

    private void InitData()
    {
        // Integer division: a 4×4 grid gives 8 pairs.
        pairCount = row * col / 2;
        createQuestion();
        gm.setGrid(row, col, true, width, height);
        // Calling this every round does not stack handlers, because setClickEvent unsubscribes
        // before subscribing.
        setClickEvent(row * col);
        // Each card is faded back in and reset to face down and clickable. This undoes the
        // fade-out and lock that checkSame applied to matched pairs in the previous round.
        for (int i = 0; i < row * col; i++)
        {
            gm.prefabsList[i].GetComponent<Image>().CrossFadeAlpha(1.0f, crossFadeTime, false);
            gm.prefabsList[i].GetComponent<SquareManager>().Index = indexList[i];
            gm.prefabsList[i].GetComponent<SquareManager>().setBackgroundImage(backS);

            // The first round adds the keys; later rounds overwrite them.
            if (!isInFront.ContainsKey(i) && !canClick.ContainsKey(i))
            {
                isInFront.Add(i, false);
                canClick.Add(i, true);
            }
            else
            {
                isInFront[i] = false;
                canClick[i] = true;
            }
        }
    }

    private void createQuestion()
    {
        // Shuffling the whole pool and taking its first pairCount entries picks distinct pictures.
        // Each is added twice, so every picture on the board appears exactly twice, and the pair
        // list is then shuffled into grid order.
        spriteIndexList = shuffle(spriteIndexList);
        indexList.Clear();
        for (int i = 0; i < pairCount; i++)
        {
            indexList.Add(spriteIndexList[i]);
            indexList.Add(spriteIndexList[i]);
        }
        indexList = shuffle(indexList);
    }

    private void OnReturnPosition(int pos, int index)
    {
        StartCoroutine(ReturnPosition(pos, index));
    }

    private IEnumerator ReturnPosition(int pos, int index)
    {
        RectTransform rec = gm.prefabsList[pos].GetComponent<RectTransform>();
        // A click is taken only on a clickable card, and never on a face-up card while no card is
        // pending (clickCount even). Clicking the one pending face-up card again is allowed and
        // turns it back over.
        if (canClick[pos] && !(isInFront[pos] && clickCount % 2 == 0))
        {
            clickCount++;
            // Local copy, so checkSame reads the pair that ended with this click even if later
            // clicks raise clickCount in the meantime.
            int clickcount = clickCount;
            JsonData d = new JsonData();
            d["pos"] = pos;
            d["index"] = index;
            clickInfo.Add(d);

            // Turning the pending card back: isRight true makes it clickable again once the flip
            // ends.
            if (isInFront[pos])
            {
                isInFront[pos] = false;
                StartCoroutine(rotateAnimation(toBackRotateTime, rec, pos, false, true));
            }
            else
            {
                isInFront[pos] = true;
                // An even count means this card completes a pair. The flip leaves the card locked
                // (isRight false), and the comparison waits until the card has finished turning.
                if (clickcount % 2 == 0)
                {
                    yield return StartCoroutine(rotateAnimation(toFrontRotateTime, rec, pos, true, false));
                    StartCoroutine(checkSame(clickcount));
                }
                else
                {
                    // The first card of a pair becomes clickable again once it is face up.
                    yield return StartCoroutine(rotateAnimation(toFrontRotateTime, rec, pos, true, true));
                }
            }


        }
    }

    /// <summary>
    /// Compares the two latest clicks; for clickcount 4 it reads clickInfo[2] and clickInfo[3].
    /// </summary>
    private IEnumerator checkSame(int clickcount)
    {
        int pos1 = (int)clickInfo[clickcount - 2]["pos"];
        int pos2 = (int)clickInfo[clickcount - 1]["pos"];
        int index1 = (int)clickInfo[clickcount - 2]["index"];
        int index2 = (int)clickInfo[clickcount - 1]["index"];

        RectTransform rec1 = gm.prefabsList[pos1].GetComponent<RectTransform>();
        RectTransform rec2 = gm.prefabsList[pos2].GetComponent<RectTransform>();
        // Match: both cards stay marked face up, stay locked for the rest of the round and fade to
        // transparent.
        if (index1 == index2)
        {
            canClick[pos1] = false;
            canClick[pos2] = false;

            gm.prefabsList[pos1].GetComponent<Image>().CrossFadeAlpha(0, crossFadeTime, false);
            gm.prefabsList[pos2].GetComponent<Image>().CrossFadeAlpha(0, crossFadeTime, false);
            pairCount--;
            if (pairCount == 0)
            {
                // The last pair starts a new round after refreshWaitTime.
                StartCoroutine(refreshQuestion());
            }
        }
        else
        {
            // Mismatch: both cards turn back together. The first flip is not awaited because both
            // last toBackRotateTime, and both become clickable only after the second has finished.
            isInFront[pos1] = false;
            isInFront[pos2] = false;
            StartCoroutine(rotateAnimation(toBackRotateTime, rec1, pos1, false, false));
            yield return StartCoroutine(rotateAnimation(toBackRotateTime, rec2, pos2, false, false));

            canClick[pos1] = true;
            canClick[pos2] = true;
        }

    }

    private IEnumerator refreshQuestion()
    {
        yield return new WaitForSeconds(refreshWaitTime);
        // Reuses the existing grid, deals new pictures and re-shows every card.
        InitData();
    }

    /// <summary>
    /// Flips one card in place over rotateTime seconds and swaps its picture. isToFront picks the
    /// picture or the card back, and isRight picks whether the card is clickable again afterwards.
    /// </summary>
    private IEnumerator rotateAnimation(float rotateTime, RectTransform targetRec, int pos, bool isToFront, bool isRight)
    {
        canClick[pos] = false;
        int angle = 180;
        int clickIndex = clickCount;
        bool finish = false;
        bool isChanged = false;
        float pasttime = 0.0f;
        // Degrees per second for a half turn: with rotateTime 0.3 this is 600, about 10 degrees
        // per frame at 60 fps.
        float vel = angle / rotateTime;
        Vector3 initvalue = targetRec.eulerAngles;
        while (!finish)
        {
            pasttime += Time.deltaTime;
            if (pasttime < rotateTime)
            {
                targetRec.RotateAround(targetRec.position, Vector3.up, vel * Time.deltaTime);
                // The sprite is swapped once, in the frame where the card is within one frame's
                // step of edge-on at 90 degrees, so the change is hidden.
                if (Math.Abs(targetRec.eulerAngles.y - 90) < vel * Time.deltaTime && !isChanged)
                {
                    isChanged = true;
                    Sprite s = Global.LoadSprite("Images/1033/d" + indexList[pos]);
                    targetRec.GetComponent<SquareManager>().setBackgroundImage(isToFront ? s : backS);
                }
            }
            else
            {
                finish = true;
                // When time runs out, the rotation is reset to its starting angles instead of
                // being left near 180, and the final picture is set.
                targetRec.eulerAngles = initvalue;
                Sprite s = Global.LoadSprite("Images/1033/a" + indexList[pos]);
                targetRec.GetComponent<SquareManager>().setBackgroundImage(isToFront ? s : backS);
            }
            yield return null;
        }
        if (isRight)
            canClick[pos] = true;
    }




    private void setClickEvent(int count)
    {
        for (int i = 0; i < count; i++)
        {
            // Removing before adding keeps a single OnReturnPosition subscription per card when
            // InitData runs again for a new round.
            gm.prefabsList[i].GetComponent<SquareManager>().onPositionClickWithIndex -= OnReturnPosition;
            gm.prefabsList[i].GetComponent<SquareManager>().onPositionClickWithIndex += OnReturnPosition;
        }
    }

    /// <summary>
    /// Swaps each element with a random one and returns the same list instance, changed in place.
    /// The int overload of Random.Range excludes its maximum, so rnd lies in 0..Count-2. With one
    /// element nothing moves, and an empty list is returned as is.
    /// </summary>
    private List<int> shuffle(List<int> myList)
    {
        int rnd;
        int tisjof = 0;
        for (int i = 0; i < myList.Count; ++i)
        {
            rnd = UnityEngine.Random.Range(0, myList.Count - 1);
            if (rnd != i)
            {
                tisjof = myList[i];
                myList[i] = myList[rnd];
                myList[rnd] = tisjof;
            }
        }
        return myList;
    }

}
