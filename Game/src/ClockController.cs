/*
 * Manages the clocks on a 5 by 5 grid and the click that fires them. A press on its own area
 * raises onClick, which every Clock listens to. The clocks list keeps the clock on fire at index 0
 * and the next target at index 1. A shot ends either through a clock collision or when a collider
 * leaves this object's trigger. Then the front clock is dropped, the next one is lit with sp, and
 * one frame later a new clock appears at a random slot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ClockController : MonoBehaviour
{

    public GameObject clockPrefab;
    public Sprite sp;

    private RectTransform rec;
    private EventTrigger trigger;
    private BoxCollider2D colli;

    /// <summary>
    /// Grid slot of the most recently created clock, which is the next clock to be lit.
    /// </summary>
    private int lastPos;

    /// <summary>
    /// The front entry is the clock on fire; after each shot one entry is removed at once and one
    /// is added a frame later.
    /// </summary>
    private List<Clock> clocks = new List<Clock>();
    /// <summary>
    /// Grid spacing is 20% of screen width, read in Awake.
    /// </summary>
    private float posDelta;
    /// <summary>
    /// Passed to each Clock as degrees per frame.
    /// </summary>
    private float ROTATESPEED = 5f;

    public delegate void Click();
    public event Click onClick;

    void Awake()
    {
        posDelta = UnityEngine.Screen.width * 0.2f;
        rec = GetComponent<RectTransform>();
        trigger = GetComponent<EventTrigger>();
        colli = GetComponent<BoxCollider2D>();
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerDown;
        entry.callback.AddListener(OnClick);
        trigger.triggers.Add(entry);
    }

    // Use this for initialization
    void Start()
    {
        Init();
        InitShow();
    }

    void Init()
    {
        // The collider matches the full rect, so the trigger exit fires only when something leaves
        // the whole play area.
        colli.size = new Vector2(rec.rect.width, rec.rect.height);
    }

    void InitShow()
    {
        // Integer Random.Range gives 0 to 9, so clocks only land in the top two grid rows.
        int pos = UnityEngine.Random.Range(0, 10);
        //初始化第一个燃着地时钟
        GameObject go = Instantiate(clockPrefab);
        go.transform.SetParent(rec, false);
        go.GetComponent<Clock>().position = setPosition(pos);
        go.GetComponent<Clock>().rotateSpeed = ROTATESPEED;
        go.GetComponent<Clock>().isOnFire = true;
        go.GetComponent<Clock>().onCollision += OnCollision;
        go.GetComponent<Clock>().sprite = sp;
        clocks.Add(go.GetComponent<Clock>());

        int pos2 = UnityEngine.Random.Range(0, 10);
        // Redraws until the second clock is in a different slot from the first.
        while (pos == pos2)
        {
            pos2 = UnityEngine.Random.Range(0, 10);
        }
        // Only the second clock's slot is remembered, since it is the one lit after the first
        // shot.
        lastPos = pos2;
        //初始化第二个时钟
        GameObject go2 = Instantiate(clockPrefab);
        go2.transform.SetParent(rec, false);
        go2.GetComponent<Clock>().position = setPosition(pos2);
        go2.GetComponent<Clock>().rotateSpeed = ROTATESPEED;
        go2.GetComponent<Clock>().isOnFire = false;
        go2.GetComponent<Clock>().onCollision += OnCollision;
        clocks.Add(go2.GetComponent<Clock>());
    }

    IEnumerator showQuestion()
    {
        // The new clock appears one frame after the shot ends.
        yield return null;
        int pos = UnityEngine.Random.Range(0, 10);
        // Avoiding lastPos keeps the new clock off the slot of the clock that was just lit.
        while (pos == lastPos)
        {
            pos = UnityEngine.Random.Range(0, 10);
        }
        lastPos = pos;
        GameObject go = Instantiate(clockPrefab);
        go.transform.SetParent(rec, false);
        go.GetComponent<Clock>().position = setPosition(pos);
        go.GetComponent<Clock>().rotateSpeed = ROTATESPEED;
        go.GetComponent<Clock>().isOnFire = false;
        go.GetComponent<Clock>().onCollision += OnCollision;
        clocks.Add(go.GetComponent<Clock>());
    }

    void OnClick(BaseEventData data)
    {
        if (onClick != null)
        {
            onClick();
        }
    }

    void OnCollision()
    {
        // Drops the front entry and lights the clock behind it, which needs at least two entries
        // to be present.
        clocks.RemoveAt(0);
        clocks[0].isOnFire = true;
        clocks[0].sprite = sp;
        StartCoroutine(showQuestion());
    }

    void OnTriggerExit2D(Collider2D coll)
    {
        // Runs when a collider leaves this area; its parent object is destroyed and the turn
        // advances just as after a hit.
        if (coll.gameObject != null)
        {
            Destroy(coll.transform.parent.gameObject);
            OnCollision();
        }
    }

    /// <summary>
    /// Maps 0 to 24 row by row from the top left onto a 5 by 5 grid centred on the origin, with x
    /// from -2 to 2 and y from 2 to -2 in steps of posDelta. For a 1080-wide screen posDelta is
    /// 216, so index 8 gives (216, 216). Any other index returns the origin.
    /// </summary>
    Vector3 setPosition(int index)
    {
        Vector3 pos = Vector3.zero;
        switch (index)
        {
            case 0:
                pos = new Vector3(-posDelta * 2, posDelta * 2);
                break;
            case 1:
                pos = new Vector3(-posDelta * 1, posDelta * 2);
                break;
            case 2:
                pos = new Vector3(-posDelta * 0, posDelta * 2);
                break;
            case 3:
                pos = new Vector3(posDelta * 1, posDelta * 2);
                break;
            case 4:
                pos = new Vector3(posDelta * 2, posDelta * 2);
                break;

            case 5:
                pos = new Vector3(-posDelta * 2, posDelta * 1);
                break;
            case 6:
                pos = new Vector3(-posDelta * 1, posDelta * 1);
                break;
            case 7:
                pos = new Vector3(-posDelta * 0, posDelta * 1);
                break;
            case 8:
                pos = new Vector3(posDelta * 1, posDelta * 1);
                break;
            case 9:
                pos = new Vector3(posDelta * 2, posDelta * 1);
                break;

            case 10:
                pos = new Vector3(-posDelta * 2, posDelta * 0);
                break;
            case 11:
                pos = new Vector3(-posDelta * 1, posDelta * 0);
                break;
            case 12:
                pos = new Vector3(-posDelta * 0, posDelta * 0);
                break;
            case 13:
                pos = new Vector3(posDelta * 1, posDelta * 0);
                break;
            case 14:
                pos = new Vector3(posDelta * 2, posDelta * 0);
                break;

            case 15:
                pos = new Vector3(-posDelta * 2, -posDelta * 1);
                break;
            case 16:
                pos = new Vector3(-posDelta * 1, -posDelta * 1);
                break;
            case 17:
                pos = new Vector3(-posDelta * 0, -posDelta * 1);
                break;
            case 18:
                pos = new Vector3(posDelta * 1, -posDelta * 1);
                break;
            case 19:
                pos = new Vector3(posDelta * 2, -posDelta * 1);
                break;

            case 20:
                pos = new Vector3(-posDelta * 2, -posDelta * 2);
                break;
            case 21:
                pos = new Vector3(-posDelta * 1, -posDelta * 2);
                break;
            case 22:
                pos = new Vector3(-posDelta * 0, -posDelta * 2);
                break;
            case 23:
                pos = new Vector3(posDelta * 1, -posDelta * 2);
                break;
            case 24:
                pos = new Vector3(posDelta * 2, -posDelta * 2);
                break;
        }
        return pos;
    }
}
