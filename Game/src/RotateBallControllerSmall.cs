/*
 * Drives the small six-ball ring that displays the target set. setQuestions colours the question's
 * ball indexes and replays a pop animation. Rotate spins the ring continuously and Fade pulses its
 * images' alpha. Both effects are coroutines started by name, so the string-based StopCoroutine
 * calls in Rotate, Fade and resetAll can stop them; neither ever ends on its own. resetAll is the
 * teardown: it stops both coroutines and restores colour, rotation and full opacity.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class RotateBallControllerSmall : MonoBehaviour {
    //rec parent
    public RectTransform parentRec;
    public RectTransform keyImage;
    public List<RectTransform> recs;
    public List<BallController> ballControllers;
    public List<Image> images;
    //question parameters
    private int direction;

    private Animation anim;
    private void Awake()
    {
        anim = this.GetComponent<Animation>();
    }

    private void Start()
    {
        Init();
    }

    /// <summary>
    /// init all the ball position
    /// </summary>
    private void Init()
    {
        // Uses the same hexagon layout as the large ring, but sizes the balls from keyImage
        // instead of a background.
        float halfdis = parentRec.rect.height / 2;
        recs[0].anchoredPosition = new Vector2(0, Mathf.Sqrt(3) * 2 * halfdis / 3);
        recs[1].anchoredPosition = new Vector2(halfdis, Mathf.Sqrt(3) * halfdis / 3);
        recs[2].anchoredPosition = new Vector2(halfdis, -Mathf.Sqrt(3) * halfdis / 3);
        recs[3].anchoredPosition = new Vector2(0, -Mathf.Sqrt(3) * 2 * halfdis / 3);
        recs[4].anchoredPosition = new Vector2(-halfdis, -Mathf.Sqrt(3) * halfdis / 3);
        recs[5].anchoredPosition = new Vector2(-halfdis, Mathf.Sqrt(3) * halfdis / 3);

        for (int i = 0; i < recs.Count; i++)
        {
            recs[i].sizeDelta = new Vector2(Global.dp2px(keyImage.rect.width / Global.dp2px(3)), Global.dp2px(keyImage.rect.height / Global.dp2px(3)));
        }
    }

    public void setQuestions(List<int> question)
    {
        resetQuestions();
        for (int i = 0; i < question.Count; i++)
        {
            // Question values are used directly as indexes into ballControllers, so each must be a
            // valid index into that list.
            ballControllers[question[i]].setColor("26b5c4ff");
        }

        if (anim.IsPlaying("RotateBallSmallPop"))
        {
            anim.Stop("RotateBallSmallPop");
        }
        anim.Play("RotateBallSmallPop");
    }

    /// <summary>
    /// reset question color
    /// </summary>
    public void resetQuestions()
    {
        for (int i = 0; i < 6; i++)
        {
            ballControllers[i].setColor("ffffffff");
        }
    }

    public void resetAll()
    {
        StopCoroutine("fade");
        StopCoroutine("rotate");
        resetQuestions();
        parentRec.eulerAngles = Vector3.zero;
        foreach (Image image in images)
        {
            image.CrossFadeAlpha(1, 0, false);
        }
    }

    public void Rotate(bool isRotate, int dir, int vel)
    {
        if (isRotate)
        {
            direction = dir;
            StopCoroutine("rotate");
            // direction is stored before starting because the coroutine reads it as soon as it
            // begins; vel is in degrees per second.
            StartCoroutine("rotate", vel);
        }
        else
        {
            StopCoroutine("rotate");
        }
    }

    public void Fade(bool isFade, float time)
    {
        if (isFade)
        {
            StopCoroutine("fade");
            foreach (Image image in images)
            {
                // Restores full opacity instantly before pulsing, so each question's fade starts
                // from visible rather than mid-fade.
                image.CrossFadeAlpha(1, 0, false);
            }
            StartCoroutine("fade", time);
        }
        else
        {
            StopCoroutine("fade");
            foreach (Image image in images)
            {
                image.CrossFadeAlpha(1, 0, false);
            }
        }
    }

    IEnumerator rotate(int vel)
    {
        bool finish = false;
        // Direction 1 turns about Vector3.back and -1 about Vector3.forward; any other value
        // yields once and ends without turning. finish is never set, so the loops run until
        // StopCoroutine("rotate") is called.
        switch (direction)
        {
            case 1:
                {
                    while (!finish)
                    {
                        yield return null;
                        parentRec.RotateAround(parentRec.position, Vector3.back, vel * Time.deltaTime);
                    }
                }
                break;
            case -1:
                {
                    while (!finish)
                    {
                        yield return null;
                        parentRec.RotateAround(parentRec.position, Vector3.forward, vel * Time.deltaTime);
                    }
                }
                break;
            default:
                {
                    yield return null;
                }
                break;
        }
    }

    IEnumerator fade(float FADETIME)
    {
        bool finish = false;
        while (!finish)
        {
            foreach (Image image in images)
            {
                image.CrossFadeAlpha(0, FADETIME, false);
            }
            // Waiting 5% longer than the crossfade lets each fade finish before the reverse
            // starts. With 0.8 s, each half waits 0.84 s and a full pulse takes 1.68 s.
            yield return new WaitForSeconds(FADETIME * 1.05f);
            foreach (Image image in images)
            {
                image.CrossFadeAlpha(1, FADETIME, false);
            }
            yield return new WaitForSeconds(FADETIME * 1.05f);
        }
    }
}
