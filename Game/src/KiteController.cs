/*
 * Moves and recolours a kite image inside a UI parent rect. Awake caches the components and scales
 * the speed and size with Global.dp2px. setParentTransform must be called before swim, because the
 * movement reads the parent's rect to find where to wrap. swim runs a per-frame coroutine that
 * slides the kite along one axis and wraps it to the opposite edge. setInfo fades the image out,
 * swaps the texture, rotates it and fades it back in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class KiteController : MonoBehaviour {

    private const float FADETIME = 0.1f;

    private Vector2 oldPos;

    private RawImage img;

    private Animation anim;

    private Coroutine moveRoutine;

    private float speed = 1.8f;

    private RectTransform rec;

    private RectTransform parrec;

    private SpriteAnimationWrapTexture sp;
    public List<Texture> imgs;

    // Use this for initialization
    void Awake()
    {
        // speed is added once per frame in moveKite, so it is a per-frame step, not a per-second
        // rate.
        speed = speed * Global.dp2px(1);

        anim = GetComponent<Animation>();

        img = GetComponent<RawImage>();

        rec = GetComponent<RectTransform>();

        sp = GetComponent<SpriteAnimationWrapTexture>();

        img.rectTransform.localScale = Vector3.one * Global.dp2px(0.7f);
    }

    public void setParentTransform(RectTransform trans)
    {
        this.parrec = trans;
    }

    public void swim(int dir)
    {
        // Only the previous movement is stopped; a colour swap from setInfo keeps running.
        if (moveRoutine != null)
        {
            StopCoroutine(moveRoutine);
        }
        // The handle is kept so the next swim call can stop this movement first.
        moveRoutine = StartCoroutine(moveKite(dir));
    }

    public void setInfo(int colorIndex, int pointIndex)
    {
        StartCoroutine(crossAlphaSetInfo(colorIndex, pointIndex));
    }

    public void shakeKite()
    {
        anim.Play("ShakeKite");
    }

    IEnumerator crossAlphaSetInfo(int colorIndex, int pointIndex)
    {
        img.CrossFadeAlpha(0, FADETIME, false);
        // Waiting for the fade-out to finish hides the texture swap.
        yield return new WaitForSeconds(FADETIME);
        // Only colour indices 0 and 1 change the texture; any other value keeps the current one
        // but still replays, fades in and rotates.
        switch (colorIndex)
        {
            case 0:
                sp.Stop();
                sp.texture = imgs[0];
                break;
            case 1:
                sp.Stop();
                sp.texture = imgs[1];
                break;
        }
        sp.Play();
        img.CrossFadeAlpha(1, FADETIME, false);
        // pointIndex 1 gives 0°, 2 gives -90°, and 3 gives -180°.
        img.rectTransform.eulerAngles = new Vector3(0, 0, -90 * (pointIndex - 1));
    }

    IEnumerator moveKite(int dir)
    {
        // oldPos is the base position, and newpos is the offset added to it frame by frame.
        oldPos = img.rectTransform.anchoredPosition;
        float newpos = 0;
        // dir 1 moves up, 2 right, 3 down and 4 left; any other value ends the coroutine at once.
        switch (dir)
        {
            case 1:
                while (img.rectTransform.anchoredPosition.x < Screen.width)
                {
                    newpos += speed;
                    // With a parent 800 high and a kite 100 high, once y passes 450 the base moves
                    // to -450 and the offset resets, so the kite re-enters from the bottom.
                    if (img.rectTransform.anchoredPosition.y > (parrec.rect.height + img.rectTransform.rect.height) / 2)
                    {
                        newpos = 0;
                        oldPos = new Vector2(oldPos.x, -(parrec.rect.height + img.rectTransform.rect.height) / 2);
                    }
                    img.rectTransform.anchoredPosition = new Vector2(oldPos.x, oldPos.y + newpos);
                    yield return null;
                }
                break;
            case 2:
                while (img.rectTransform.anchoredPosition.x < Screen.width)
                {
                    newpos += speed;
                    // Same wrap on the x axis: past half the combined widths, the kite restarts at
                    // the left edge.
                    if (img.rectTransform.anchoredPosition.x > (parrec.rect.width + img.rectTransform.rect.width) / 2)
                    {
                        newpos = 0;

                        oldPos = new Vector2(-(parrec.rect.width + img.rectTransform.rect.width) / 2, oldPos.y);
                    }
                    img.rectTransform.anchoredPosition = new Vector2(oldPos.x+newpos, oldPos.y);
                    yield return null;
                }
                break;
            case 3:
                while (img.rectTransform.anchoredPosition.x < Screen.width)
                {
                    // The offset shrinks, so the kite moves down and wraps back to the top edge.
                    newpos -= speed;
                    if (img.rectTransform.anchoredPosition.y < -(parrec.rect.height + img.rectTransform.rect.height) / 2)
                    {
                        newpos = 0;
                        oldPos = new Vector2(oldPos.x, (parrec.rect.height + img.rectTransform.rect.height) / 2);
                    }
                    img.rectTransform.anchoredPosition = new Vector2(oldPos.x, oldPos.y+newpos);
                    yield return null;
                }
                break;
            case 4:
                while (img.rectTransform.anchoredPosition.x < Screen.width)
                {
                    newpos -= speed;
                    // Moving left past the negative bound restarts the kite at the right edge.
                    if (img.rectTransform.anchoredPosition.x < -(parrec.rect.width + img.rectTransform.rect.width) / 2)
                    {
                        newpos = 0;
                        oldPos = new Vector2((parrec.rect.width + img.rectTransform.rect.width) / 2, oldPos.y);
                    }
                    img.rectTransform.anchoredPosition = new Vector2(oldPos.x+newpos, oldPos.y);
                    yield return null;
                }
                break;
        }
    }
}
