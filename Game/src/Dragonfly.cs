/*
 * Animates a dragonfly that flies around its parent panel, building on FlyObject for steering.
 * Start runs base.Start first, then Init sizes the sprite from the parent's width. Two repeating
 * timers then drive a wing flap every 2 seconds and a new random target every repeatTime seconds,
 * while Update turns and moves toward that target each frame. A flap fades one wing and flickers
 * its two overlay images, then does the same for the other wing before restoring both.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
public class Dragonfly : FlyObject
{
    public Image upWing;
    public Image downWing;

    public Image up1;
    public Image up2;
    public Image down1;
    public Image down2;

    /// <summary>
    /// c0 is the upper wing's colour as set in the scene, read in Init; c1 is white at alpha 30 of
    /// 255, the faded look used during a flap.
    /// </summary>
    Color32 c0;
    Color32 c1;

    float waitTime1 = 0.1f;
    float waitTime2 = 0.02f;
    /// <summary>
    /// Fraction of the parent's width until Init overwrites it with a size in pixels; a 640-wide
    /// parent gives 640 × 0.15625 = 100.
    /// </summary>
    float size = 0.15625f;

	// Use this for initialization
    public override void Start()
    {
        base.Start();
        Init();
        AdjustAngle();
        // The random first delay of 0.5 to 1 seconds keeps several dragonflies from flapping in
        // step.
        InvokeRepeating("WingAnimation", Random.Range(0.5f, 1f), 2f);
        InvokeRepeating("RandomTargetPosition", 0, repeatTime);
    }
	
	// Update is called once per frame
    void Update()
    {
        AdjustAngle();
        MoveTowardTarget(moveSpeed);
    }

    void Init()
    {
        size = transform.parent.GetComponent<RectTransform>().rect.width * size;
        rec.sizeDelta = new Vector2(size, size);
        c0 = upWing.color;
        c1 = new Color32(255, 255, 255, 30);
    }

    void WingAnimation()
    {
        StartCoroutine(wingAnimation());
    }

    /// <summary>
    /// One flap lasts 0.1 + 26 × 0.02 = 0.62 seconds, well under the 2-second repeat, so two runs
    /// never overlap.
    /// </summary>
    IEnumerator wingAnimation()
    {
        yield return new WaitForSeconds(waitTime1);
        // The upper wing is faded while up1 and up2 take turns twelve times, 0.02 seconds apart.
        upWing.color = c1;
        downWing.color = c0;

        yield return new WaitForSeconds(waitTime2);
        up1.enabled = true;
        up2.enabled = false;
        yield return new WaitForSeconds(waitTime2);
        up1.enabled = false;
        up2.enabled = true;
        yield return new WaitForSeconds(waitTime2);
        up1.enabled = true;
        up2.enabled = false;
        yield return new WaitForSeconds(waitTime2);
        up1.enabled = false;
        up2.enabled = true;
        yield return new WaitForSeconds(waitTime2);
        up1.enabled = true;
        up2.enabled = false;
        yield return new WaitForSeconds(waitTime2);
        up1.enabled = false;
        up2.enabled = true;
        yield return new WaitForSeconds(waitTime2);
        up1.enabled = true;
        up2.enabled = false;
        yield return new WaitForSeconds(waitTime2);
        up1.enabled = false;
        up2.enabled = true;
        yield return new WaitForSeconds(waitTime2);
        up1.enabled = true;
        up2.enabled = false;
        yield return new WaitForSeconds(waitTime2);
        up1.enabled = false;
        up2.enabled = true;
        yield return new WaitForSeconds(waitTime2);
        up1.enabled = true;
        up2.enabled = false;
        yield return new WaitForSeconds(waitTime2);
        up1.enabled = false;
        up2.enabled = true;

        yield return new WaitForSeconds(waitTime2);
        // Both upper overlays are hidden before the lower wing takes its turn, so only one pair of
        // overlays is visible at a time.
        up1.enabled = false;
        up2.enabled = false;
        upWing.color = c0;
        downWing.color = c1;

        yield return new WaitForSeconds(waitTime2);
        down1.enabled = true;
        down2.enabled = false;
        yield return new WaitForSeconds(waitTime2);
        down1.enabled = false;
        down2.enabled = true;
        yield return new WaitForSeconds(waitTime2);
        down1.enabled = true;
        down2.enabled = false;
        yield return new WaitForSeconds(waitTime2);
        down1.enabled = false;
        down2.enabled = true;
        yield return new WaitForSeconds(waitTime2);
        down1.enabled = true;
        down2.enabled = false;
        yield return new WaitForSeconds(waitTime2);
        down1.enabled = false;
        down2.enabled = true;
        yield return new WaitForSeconds(waitTime2);
        down1.enabled = true;
        down2.enabled = false;
        yield return new WaitForSeconds(waitTime2);
        down1.enabled = false;
        down2.enabled = true;
        yield return new WaitForSeconds(waitTime2);
        down1.enabled = true;
        down2.enabled = false;
        yield return new WaitForSeconds(waitTime2);
        down1.enabled = false;
        down2.enabled = true;
        yield return new WaitForSeconds(waitTime2);
        down1.enabled = true;
        down2.enabled = false;
        yield return new WaitForSeconds(waitTime2);
        down1.enabled = false;
        down2.enabled = true;

        yield return new WaitForSeconds(waitTime2);
        down1.enabled = false;
        down2.enabled = false;
        // Leaves all four overlays off and both wings at c0 until the next call.
        upWing.color = c0;
        downWing.color = c0;
    }
	
}
