/*
 * Runs a juggling mini-game on a UI panel. Awake routes pointer release on the panel to createPad.
 * Start sizes the line, the score text and three edge colliders from the panel rect, then spawns a
 * ball every 4 seconds. Each ball gets a reference back to this component so it can call addScore
 * and subScore. Pads appear at the tap's x on the line's height and last one second.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class DoubleJuggle : MonoBehaviour
{
    public GameObject padPrefab;
    public GameObject ballPrefab;
    /// <summary>
    /// Left wall, right wall and floor, in that order; Init uses indexes 0 to 2.
    /// </summary>
    public List<BoxCollider2D> cols = new List<BoxCollider2D>();
    public Image line;
    public Text scoreText;




    private float score;
    /// <summary>
    /// Number of live pads. createPad raises it on each release and padCountSub lowers it one
    /// second later, matching the pad's one-second lifetime.
    /// </summary>
    private int padCount;

    RectTransform rec;
    EventTrigger trigger;
    void Awake()
    {
        rec = GetComponent<RectTransform>();
        trigger = GetComponent<EventTrigger>();
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerUp;
        entry.callback.AddListener(createPad);
        trigger.triggers.Add (entry);

    }
    // Use this for initialization
    void Start()
    {
        Init();
        InvokeRepeating("createBall", 0f, 4f);
    }
    void Init()
    {
        line.GetComponent<RectTransform>().sizeDelta = new Vector2(rec.rect.width, rec.rect.height * 0.015f);
        line.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -rec.rect.height * 0.34f);

        scoreText.GetComponent<RectTransform>().sizeDelta = new Vector2(rec.rect.width * 0.15f, rec.rect.width * 0.15f);
        scoreText.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, rec.rect.height * 0.35f);
        scoreText.fontSize = 50;

        //col

        cols[0].offset = new Vector2(-rec.rect.width * 0.507f, 0);
        // The walls sit at ±0.507 of the width and are 0.016 wide, so their inner faces are at
        // ±0.499, about at the panel edge.
        cols[1].offset = new Vector2(rec.rect.width * 0.507f, 0);
        cols[2].offset = new Vector2(0, -rec.rect.height * 0.504f);
        cols[0].size = new Vector2(rec.rect.width * 0.016f, rec.rect.height);
        cols[1].size = new Vector2(rec.rect.width * 0.016f, rec.rect.height);
        cols[2].size = new Vector2(rec.rect.width, rec.rect.height * 0.0089f);
    }

    void createPad(BaseEventData data)
    {
        padCount++;
        // A third pad is refused by undoing the increment, so at most two pads exist at once.
        if (padCount <= 2)
        {
            PointerEventData ped = (PointerEventData)data;
            Vector2 pos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), ped.position, Camera.main, out pos);
            // Only the tap's x is kept; y is pinned to -0.34 of the height, where Init places the
            // line.
            pos = new Vector2(pos.x, -rec.rect.height * 0.34f);

            GameObject go = Instantiate(padPrefab, pos, Quaternion.identity) as GameObject;
            go.transform.SetParent(transform, false);
            go.GetComponent<RectTransform>().sizeDelta = new Vector2(rec.rect.width * 0.17f, rec.rect.height * 0.015f);
            go.GetComponent<BoxCollider2D>().size = go.GetComponent<RectTransform>().sizeDelta;
            Invoke("padCountSub", 1f);
            Destroy(go, 1f);
        }
        else
        {
            padCount--;
        }
    }
    void padCountSub()
    {
        padCount--;
    }
    void createBall()
    {
        Vector2 pos = new Vector2(UnityEngine.Random.Range(-rec.rect.width * 0.31f, rec.rect.width * 0.31f), rec.rect.height*0.35f);
        GameObject go = Instantiate(ballPrefab, pos, Quaternion.identity) as GameObject;
        go.transform.SetParent(transform, false);
        go.GetComponent<JuggleBall>().dj = this;
    }



    public void addScore()
    {
        score++;
        scoreText.text = score.ToString();
    }

    public void subScore()
    {
        score -= 1;
        score = score >= 0 ? score : 0;
        scoreText.text = score.ToString();
    }
}
