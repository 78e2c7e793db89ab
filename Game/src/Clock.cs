/*
 * Drives one clock in the shooting game: an arrow child spins every frame, and on a click the
 * clock that is on fire hides itself and fires its ball along the arrow. Awake subscribes OnShoot
 * to the ClockController on the object named "1029", and OnDestroy unsubscribes. Every clock
 * therefore hears each click, but only one with isOnFire acts. When anything collides with this
 * clock, the colliding object's parent is destroyed and onCollision is raised.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class Clock : MonoBehaviour
{
    public RectTransform arrowRec;
    public RectTransform ballRec;
    private RectTransform clockRec;
    private BoxCollider2D clockColli;
    private CircleCollider2D ballColli;

    public float shootSpeed = 10f;
    public delegate void clockEvent();
    public event clockEvent onCollision;

    public Vector3 position
    {
        get
        {
            return this.clockRec.anchoredPosition;
        }
        set
        {
            clockRec.anchoredPosition = value;
        }
    }

    /// <summary>
    /// Degrees added to the arrow per frame; it must be set before Start, which reads it once.
    /// </summary>
    public float rotateSpeed { get; set; }
    public bool isOnFire { get; set; }
    public Sprite sprite
    {
        get
        {
            return this.GetComponent<Image>().sprite;
        }
        set
        {
            this.GetComponent<Image>().sprite = value;
        }
    }


    #region Unity回调函数

    void Awake()
    {
        clockRec = GetComponent<RectTransform>();
        clockColli = GetComponent<BoxCollider2D>();
        // ballRec must be assigned in the prefab, since Awake already runs during Instantiate.
        ballColli = ballRec.GetComponent<CircleCollider2D>();
        GameObject.Find("1029").GetComponent<ClockController>().onClick += OnShoot;
    }


    // Use this for initialization
    void Start()
    {
        Init();
        rotate();
    }

    void Init()
    {
        // The clock is 15%, the arrow 8% and the ball 2% of screen width; a 1080-wide screen gives
        // 162, 86.4 and 21.6.
        clockRec.sizeDelta = new Vector2(Screen.width * 0.15f, Screen.width * 0.15f);
        clockColli.size = new Vector2(clockRec.rect.width, clockRec.rect.height);
        arrowRec.sizeDelta = new Vector2(Screen.width * 0.08f, Screen.width * 0.08f);
        ballRec.sizeDelta = new Vector2(Screen.width * 0.02f, Screen.width * 0.02f);
        ballColli.radius = ballRec.rect.width / 2;
    }

    void OnShoot()
    {
        if (isOnFire == true)
        {
            // Stopping the coroutines freezes the arrow at the angle the shot is taken from.
            StopAllCoroutines();
            clockColli.enabled = false;
            this.GetComponent<Image>().enabled = false;
            arrowRec.GetComponent<Image>().enabled = false;
            // Making the body non-kinematic lets physics move the ball once its velocity is set.
            ballRec.GetComponent<Rigidbody2D>().isKinematic = false;
            shoot();
        }
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.transform.parent.gameObject != null)
        {
            Destroy(coll.transform.parent.gameObject);
            if (onCollision != null)
            {
                onCollision();
            }
        }
    }

    void OnDestroy()
    {
        if (GameObject.Find("1029") != null)
        {
            GameObject.Find("1029").GetComponent<ClockController>().onClick -= OnShoot;
        }
    }

    #endregion

    public void shoot()
    {
        //以12点钟方向为始边
        Vector2 direction;
        // Both branches give (-sin z, cos z) for the arrow's z angle, measured counterclockwise
        // from straight up. At z 90 the ball goes left, (-1, 0); at z 270 the angle becomes
        // 360-270 = 90 and the ball goes right, (1, 0).
        if (arrowRec.eulerAngles.z <= 180)
        {
            float jiaodu = arrowRec.eulerAngles.z * Mathf.Deg2Rad;
            direction = new Vector2(-Mathf.Sin(jiaodu), Mathf.Cos(jiaodu));
        }
        else
        {
            float jiaodu = (360 - arrowRec.eulerAngles.z) * Mathf.Deg2Rad;
            direction = new Vector2(Mathf.Sin(jiaodu), Mathf.Cos(jiaodu));
        }
        ballRec.GetComponent<Rigidbody2D>().velocity = direction * shootSpeed;
    }

    public void rotate()
    {
        StartCoroutine(rotate(rotateSpeed));
    }

    IEnumerator rotate(float vel)
    {
        bool isFinished = false;
        // The arrow turns by a fixed amount per frame, so its real speed depends on frame rate;
        // only StopAllCoroutines in OnShoot ends this loop.
        while (!isFinished)
        {
            arrowRec.Rotate(Vector3.forward, vel);
            yield return null;
        }
    }
}
