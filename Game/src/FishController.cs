/*
 * Drives one fish image on a UI canvas: Awake caches its Image and RectTransform, Start sizes it,
 * and callers set its type, color, facing, sprite and parent rectangle before calling MoveFish.
 * MoveFish starts a coroutine that moves the fish sideways across the parent. The speed is chosen
 * so that one parent width takes the given time, and the path is a straight line, a sine wave, or
 * a line with a pause at the center. When the fish first comes into view it raises OnEnterScreen,
 * and when it passes the far edge it raises OnBeforeDestroy and destroys its own GameObject; both
 * events pass the stored type, color and click flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class FishController : MonoBehaviour {
    /// <summary>
    /// Signature shared by both events; the third argument carries the click flag as it stands at
    /// the moment the event is raised.
    /// </summary>
    public delegate void beforeDestroy(int type, int color, bool state);
    /// <summary>
    /// Raised once, just before the fish destroys itself after leaving the far side; the call is
    /// null-checked, so it may have no subscribers.
    /// </summary>
    public event beforeDestroy OnBeforeDestroy;
    /// <summary>
    /// Raised once per movement, on the first frame the fish's position is inside the entry bound.
    /// </summary>
    public event beforeDestroy OnEnterScreen;


    int type;
    public int Type { 
        get {
            return type;
        } set {
            type = value;
        }
    }

    int color;
    public int Color {
        get {
            return color;
        }  set {
            color = value;
        }
    }

    /// <summary>
    /// Only stored and reported through the events; nothing in this class sets it.
    /// </summary>
    bool hasClicked;
    public bool Click {
        get {
            return hasClicked;
        }
        set {
            hasClicked = value;
        }
    }

    /// <summary>
    /// Write-only, and it relies on img from Awake, so it works only after Awake has run.
    /// </summary>
    public Sprite FishImage {
        set {
            img.sprite = value;
        }
    }

    /// <summary>
    /// Must be set before MoveFish, since the coroutine reads the parent's width on its first step.
    /// </summary>
    public RectTransform ParentRec {
        set {
            parentRec = value;
        }
    }


    Image img;
    RectTransform rec;
    RectTransform parentRec;
    /// <summary>
    /// Seconds the center-pause motion holds the fish at x = 0.
    /// </summary>
    float pauseTime = 0.5f;
    /// <summary>
    /// Phase added to the sine argument each frame, not each second, so the wave's speed depends on
    /// frame rate; at 0.05 one full wave takes about 126 frames.
    /// </summary>
    float cosDelta = 0.05f;
    /// <summary>
    /// Amplitude of the sine motion, so the fish swings up to 60 units above and below its starting
    /// y.
    /// </summary>
    float cosRange = 60.0f;

    /// <summary>
    /// Caches the components here rather than in Start, so the setters and setColor can be used
    /// right after instantiation.
    /// </summary>
    void Awake() {
        img = GetComponent<Image>();
        rec = GetComponent<RectTransform>();
    }

    // Use this for initialization
    void Start() {
        Init();

    }

    void Init() {
		// Makes the fish square, with both sides from Global.dp2px(40).
		rec.sizeDelta = new Vector2(Global.dp2px(40), Global.dp2px(40));
    }

    /// <summary>
    /// Only hides the Image; the fish keeps moving and raising events.
    /// </summary>
    public void setImg() {
        img.enabled = false;
    }

    /// <summary>
    /// Direction 1 turns the fish 180 degrees about Y to mirror the sprite; any other value leaves
    /// the rotation unchanged.
    /// </summary>
    public void setDir (int dirction) {
        if (dirction == 1) {
            rec.eulerAngles = new Vector2(0, 180);
        }
    }

    public void setColor (int colorType) {
        // Maps palette index 0 to 6 to a hex color; any other index leaves the current color as it
        // is.
        switch (colorType) {
            case 0:
                setColor("2ec9ffff", img);
                break;
            case 1:
                setColor("f76d9bff", img);
                break;
            case 2:
                setColor("779b37ff", img);
                break;
            case 3:
                setColor("fcb040ff", img);
                break;
            case 4:
                setColor("ef4743ff", img);
                break;
            case 5:
                setColor("3366fffff", img);
                break;
            case 6:
                setColor("2bb673ff", img);
                break;
		}
    }

    /// <summary>
    /// Reads the string as four two-digit hex pairs in red, green, blue, alpha order. Characters
    /// after the eighth are ignored, and a string shorter than eight or a non-hex pair makes
    /// Substring or Convert.ToByte throw.
    /// </summary>
    public void setColor(string hexColor, Image img) {
        string rStr = hexColor.Substring(0, 2);
        string gStr = hexColor.Substring(2, 2);
        string bStr = hexColor.Substring(4, 2);
        string aStr = hexColor.Substring(6, 2);
        byte r = Convert.ToByte(rStr, 16);
        byte g = Convert.ToByte(gStr, 16);
        byte b = Convert.ToByte(bStr, 16);
        byte a = Convert.ToByte(aStr, 16);
        Color32 myColor32 = new Color32(r, g, b, a);
        img.color = myColor32;
    }

    public void MoveFish(float time, int dir, int moveType) {
        // The coroutine runs up to its first yield during this call, so parentRec must already be
        // set. Calling it again starts a second motion that runs alongside the first.
        StartCoroutine(moveFish(time, dir, moveType));
    }

    public void DestroySelf() {
        Destroy(gameObject);
    }

    /// <summary>
    /// dir 0 moves right and dir 1 left; moveType 0 is straight, 1 adds a sine wave in y, and 2
    /// pauses at the center. Any other pair ends at once, without moving or destroying the fish.
    /// </summary>
    IEnumerator moveFish(float time, int dir, int moveType) {
        switch (dir) {
            case 0:
                switch (moveType) {
                    case 0:
                        // These locals share the scope of the switch, so the later cases reassign
                        // them instead of declaring them again.
                        bool finish = false;
                        bool isEnter = false;
                        float pastPos = 0;
                        // Speed in units per second such that one parent width takes time seconds;
                        // for example, width 800 and time 4 give 200, which is about 3.3 units per
                        // frame at 60 fps.
                        float vel = parentRec.rect.width / time;
                        // Each frame rebuilds the position from this start point plus the distance
                        // so far, rather than adding to the last position.
                        Vector2 initPos = rec.anchoredPosition;
                        while (!finish) {
                            float delta = Time.deltaTime * vel;
                            pastPos += delta;
                            // The exit bound is half of the parent width plus the fish width; with
                            // 800 and 40 that is 420. The test uses the position from the previous
                            // frame, so the fish is drawn once past the bound before it is
                            // removed.
                            if (rec.anchoredPosition.x < (parentRec.rect.width + rec.rect.width) / 2) {
                                rec.anchoredPosition = new Vector2(initPos.x + pastPos, initPos.y);
                                // The negative bound, -420 in the example, marks entry; isEnter
                                // limits the event to a single call.
                                if (rec.anchoredPosition.x > -(parentRec.rect.width + rec.rect.width) / 2 && !isEnter) {
                                    isEnter = true;
                                    OnEnterScreen(type, color, hasClicked);
                                }
                            }else {
                                finish = true;
                                if (OnBeforeDestroy != null) {
                                    OnBeforeDestroy(type, color, hasClicked);
                                }
                                // Destroy takes effect at the end of the frame; finish is already
                                // true, so the loop exits after the next yield.
                                Destroy(gameObject);
                            }
                            yield return null;
                        }
                        break;
                    case 1:
                        finish = false;
                        isEnter = false;
                        pastPos = 0;
                        float cosPos = 0;
                        vel = parentRec.rect.width / time;
                        initPos = rec.anchoredPosition;
                        while (!finish) {
                            float delta = Time.deltaTime * vel;
                            pastPos += delta;
                            // cosPos grows per frame while pastPos grows per second, so the x
                            // speed and the wave frequency change differently with frame rate.
                            cosPos += cosDelta;
                            if (rec.anchoredPosition.x < (parentRec.rect.width + rec.rect.width) / 2) {
                                rec.anchoredPosition = new Vector2(initPos.x + pastPos, initPos.y + Mathf.Sin (cosPos)* cosRange);
                                if (rec.anchoredPosition.x > -(parentRec.rect.width + rec.rect.width) / 2 && !isEnter) {
                                    isEnter = true;
                                    OnEnterScreen(type, color, hasClicked);
                                }
                            }
                            else {
                                finish = true;
                                if (OnBeforeDestroy != null) {
                                    
                                    OnBeforeDestroy(type, color, hasClicked);
                                }
                                Destroy(gameObject);
                            }
                            yield return null;
                        }
                        break;
                    case 2:
                        finish = false;
                        isEnter = false;
                        pastPos = 0;
                        bool isMiddle = false;
                        vel = parentRec.rect.width / time;
                        initPos = rec.anchoredPosition;
                        while (!finish) {
                            float delta = Time.deltaTime * vel;
                            pastPos += delta;
                            if (rec.anchoredPosition.x < (parentRec.rect.width + rec.rect.width) / 2) {
                                // The center window reaches one frame's step on each side of zero,
                                // so it is twice the step wide. At a steady frame rate one frame
                                // lands in it; for a step of 3.3 that is x between -3.3 and 3.3.
                                if (rec.anchoredPosition.x < 0 + delta) {
                                    if (rec.anchoredPosition.x > 0 - delta && !isMiddle) {
                                        isMiddle = true;
                                        // Snaps to x = 0 and holds for pauseTime. pastPos does not
                                        // grow during the wait, so the fish resumes from the point
                                        // its distance had reached, just beside the center.
                                        rec.anchoredPosition = new Vector2(0, rec.anchoredPosition.y);
                                        yield return new WaitForSeconds(pauseTime);
                                    }
                                }
                                // After the pause this puts the fish back on its path position,
                                // which is within one step of zero.
                                rec.anchoredPosition = new Vector2(initPos.x + pastPos, initPos.y);
                                if (rec.anchoredPosition.x > -(parentRec.rect.width + rec.rect.width) / 2 && !isEnter) {
                                    isEnter = true;
                                    OnEnterScreen(type, color, hasClicked);
                                }
                            }else {
                                finish = true;
                                if (OnBeforeDestroy != null) {
                                    OnBeforeDestroy(type, color, hasClicked);
                                }
                                Destroy(gameObject);
                            }
                            yield return null;
                        }
                        break;
            }
            break;
            case 1:
                switch (moveType) {
                    case 0:
                        bool finish = false;
                        bool isEnter = false;
                        float pastPos = 0;
                        float vel = parentRec.rect.width / time;
                        Vector2 initPos = rec.anchoredPosition;
                        while (!finish) {
                            float delta = Time.deltaTime * vel;
                            pastPos += delta;
                            // Leftward mirror of the exit test: the fish leaves once x is no
                            // longer above the negative bound, -420 in the example.
                            if (rec.anchoredPosition.x > -(parentRec.rect.width + rec.rect.width) / 2) {
                                rec.anchoredPosition = new Vector2(initPos.x - pastPos, initPos.y);
                                // Entry is the first frame x drops below the positive bound.
                                if (rec.anchoredPosition.x < (parentRec.rect.width + rec.rect.width) / 2 && !isEnter) {
                                    isEnter = true;
                                    OnEnterScreen(type, color, hasClicked);
                                }
                            }else {
                                finish = true;
                                if (OnBeforeDestroy != null) {
                                    OnBeforeDestroy(type, color, hasClicked);
                                }
                                Destroy(gameObject);
                            }
                            yield return null;
                        }
                        break;
                    case 1:
                        finish = false;
                        isEnter = false;
                        pastPos = 0;
                        float cosPos = 0;
                        vel = parentRec.rect.width / time;
                        initPos = rec.anchoredPosition;
                        while (!finish) {
                            float delta = Time.deltaTime * vel;
                            pastPos += delta;
                            cosPos += cosDelta;
                            if (rec.anchoredPosition.x > -(parentRec.rect.width + rec.rect.width) / 2) {
                                rec.anchoredPosition = new Vector2(initPos.x - pastPos, initPos.y + Mathf.Sin(cosPos) * cosRange);
                                if (rec.anchoredPosition.x < (parentRec.rect.width + rec.rect.width) / 2 && !isEnter) {
                                    isEnter = true;
                                    OnEnterScreen(type, color, hasClicked);
                                }
                            }
                            else {
                                finish = true;
                                if (OnBeforeDestroy != null) {
                                    OnBeforeDestroy(type, color, hasClicked);
                                }
                                Destroy(gameObject);
                            }
                            yield return null;
                        }
                        break;
                    case 2:
                        finish = false;
                        isEnter = false;
                        pastPos = 0;
                        vel = parentRec.rect.width / time;
                        initPos = rec.anchoredPosition;
                        bool isMiddle = false;
                        while (!finish) {
                            float delta = Time.deltaTime * vel;
                            pastPos += delta;
                            if (rec.anchoredPosition.x > -(parentRec.rect.width + rec.rect.width) / 2) {
                                // Same center window and pause as the rightward case, with the
                                // fish approaching zero from above.
                                if (rec.anchoredPosition.x < 0 + delta) {
                                    if (rec.anchoredPosition.x > 0 - delta && !isMiddle) {
                                        isMiddle = true;
                                        rec.anchoredPosition = new Vector2(0, rec.anchoredPosition.y);
                                        yield return new WaitForSeconds(pauseTime);
                                    }
                                }
                                // Moves left by the distance so far, measured from the start
                                // point.
                                rec.anchoredPosition = new Vector2(initPos.x - pastPos, initPos.y);
                                if (rec.anchoredPosition.x < (parentRec.rect.width + rec.rect.width) / 2 && !isEnter) {
                                    isEnter = true;
                                    OnEnterScreen(type, color, hasClicked);
                                }
                            } else {
                                finish = true;
                                if (OnBeforeDestroy != null) {
                                    OnBeforeDestroy(type, color, hasClicked);
                                }
                                Destroy(gameObject);
                            }
                            yield return null;
                        }
                        break;
            }
            break;
        }
        
    }
}
