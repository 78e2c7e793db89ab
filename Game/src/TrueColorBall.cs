/*
 * Animates a ball image sized from the screen width. breatheAnimation turns on the Animator's
 * Breathe flag, while moveUp, moveDown and moveRight clear it and start a coroutine. That
 * coroutine steps the ball a fixed screen-relative distance and then raises the matching event.
 * After an up or down move the ball's GameObject is destroyed; after a right move it stays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 小球形象
/// </summary>
public class TrueColorBall : MonoBehaviour {

    Image img;
    RectTransform rec;

    float moveSpeed = 5f;

    public int Type { get; set; }

    public Sprite Img
    {
        set
        {
            img.sprite = value;
        }
    }

    Animator bAnimator;

    float size;

    float upDistance;
    float downDistance;
    float rightDistance;

    static Dictionary<string, int> uq;

    public event moveEvent onMoveUp;
    public delegate void moveEvent();

    public event moveEvent onMoveDown;

    public event moveEvent onMoveRight;

	// Use this for initialization
	void Awake () {
        img = this.GetComponent<Image>();
        rec = this.GetComponent<RectTransform>();
        bAnimator = this.GetComponent<Animator>();

        // All sizes are fractions of Screen.width. On a 1080-pixel-wide screen the ball is 168.75,
        // moveSpeed is 2.53125, and the up, down and right distances are 506.25, 337.5 and 202.5.
        size = 0.15625f * Screen.width;

        moveSpeed = 0.0078125f * Screen.width * 0.3f;

        upDistance = 0.46875f * Screen.width;
        downDistance =0.3125f * Screen.width;
        rightDistance = 0.1875f * Screen.width;
    }

    void Start()
    {
        Init();
    }

    private void Init()
    {
        rec.sizeDelta= new Vector2(size, size);
    }

    public void breatheAnimation()
    {
        bAnimator.SetBool("Breathe", true);
    }

    public void moveUp()
    {
        bAnimator.SetBool("Breathe", false);
        StartCoroutine(moveAnimation(upDistance, "up"));
    }

    public void moveDown()
    {
        bAnimator.SetBool("Breathe", false);
        StartCoroutine(moveAnimation(downDistance, "down"));
    }

    public void moveRight()
    {
        bAnimator.SetBool("Breathe", false);
        StartCoroutine(moveAnimation(rightDistance, "right"));
    }

    IEnumerator moveAnimation(float distance,string direction)
    {
        bool finish = false;
        Vector2 originPos = rec.anchoredPosition;

        float pos_X = originPos.x;
        float pos_Y = originPos.y;

        // Because distance and moveSpeed both scale with Screen.width, vel does not: it is 200 per
        // frame up, about 133.3 down and 80 right. Up therefore moves 200, 400, then 506.25 over
        // three frames and finishes on the fourth.
        float vel = distance / moveSpeed;
        float target = 0f;

        switch(direction)
        {
            case "up":
                target = originPos.y + distance;
                while(!finish)
                {
                    // The check reads the live anchoredPosition while the step advances the pos_Y
                    // copy. Once the target is reached, the position is snapped exactly onto it
                    // and the event fires.
                    if(rec.anchoredPosition.y < target)
                    {
                        pos_Y = Mathf.MoveTowards(pos_Y, target,vel);
                        rec.anchoredPosition = new Vector2(originPos.x, pos_Y);
                    }
                    else
                    {
                        rec.anchoredPosition = new Vector2(originPos.x, target);
                        finish = true;
                        // Listeners run before Destroy is called, while the ball still exists.
                        if(onMoveUp != null)
                        {
                            onMoveUp();
                        }

                        Destroy(this.gameObject);
                    }
                    yield return null;
                }
                break;
            case "down":
                target = originPos.y - distance;
                while (!finish)
                {
                    if (rec.anchoredPosition.y > target)
                    {
                        pos_Y = Mathf.MoveTowards(pos_Y, target, vel);
                        rec.anchoredPosition = new Vector2(originPos.x, pos_Y);
                    }
                    else
                    {
                        rec.anchoredPosition = new Vector2(originPos.x, target);
                        finish = true;
                        if(onMoveDown != null)
                        {
                            onMoveDown();
                        }

                        Destroy(this.gameObject);
                    }
                    yield return null;
                }
                break;
            case "right":
                target = originPos.x + distance;
                while (!finish)
                {
                    if (rec.anchoredPosition.x < target)
                    {
                        pos_X = Mathf.MoveTowards(pos_X, target, vel);
                        rec.anchoredPosition = new Vector2(pos_X, originPos.y);
                    }
                    else
                    {
                        rec.anchoredPosition = new Vector2(target, originPos.y);
                        finish = true;
                        if(onMoveRight != null)
                        {
                            onMoveRight();
                        }
                    }
                    yield return null;
                }
                break;
        }
    }
}
