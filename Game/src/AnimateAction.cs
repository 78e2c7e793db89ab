/*
 * Defines serializable UI animation actions, each holding target objects and a duration, with one
 * subclass per kind: move, rotate, scale, colour fade and active toggle. Prepare applies an
 * action's end state at once to every object in actionobjs. The DoAnimation coroutine instead
 * drives one passed-in component there over t seconds. It steps linearly by Time.deltaTime each
 * frame and snaps to the exact target on the frame elapsed time passes t.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
[Serializable]
public class AnimateAction
{
	/// <summary>
	/// Prepare acts on these objects, while DoAnimation takes its target as a parameter, so the
	/// caller picks which object to animate.
	/// </summary>
	public GameObject[] actionobjs;
    /// <summary>
    /// The DoAnimation coroutines read their duration from the t argument, not from this field.
    /// </summary>
    public float actiontime;
}
[Serializable]
public class Action_Move : AnimateAction
{
    /// <summary>
    /// This is a fraction of the parent RectTransform's size, not pixels. With a parent 800 by 600,
    /// (0.5, 0.25) gives anchoredPosition (400, 150).
    /// </summary>
    public Vector2 moveto;
    public void Prepare()
    {
        for (int i = 0; i < actionobjs.Length; i++)
        {
            RectTransform rt = actionobjs[i].GetComponent<RectTransform>();
            rt.anchoredPosition = new Vector2(moveto.x * rt.parent.GetComponent<RectTransform>().rect.size.x, moveto.y * rt.parent.GetComponent<RectTransform>().rect.size.y);
        }
    }
    public IEnumerator DoAnimation(RectTransform tr,float t)
    {
        Vector2 target = new Vector2(moveto.x * tr.parent.GetComponent<RectTransform>().rect.size.x, moveto.y * tr.parent.GetComponent<RectTransform>().rect.size.y);
        // A zero duration jumps straight to the target instead of dividing by zero below.
        if (t.Equals(0))
        {
            tr.anchoredPosition = target;
        }
        else
        {
            float time = 0;
            // Velocity is fixed once from the start position, so the motion is a straight line at
            // constant speed. Moving x from 0 to 400 over 2 seconds gives 200 per second.
            float vx = (target.x - tr.anchoredPosition.x) / t;//x速度
            float vy = (target.y - tr.anchoredPosition.y) / t;//y速度

            while (time < t)
            {
                time += Time.deltaTime;
                // When accumulated time passes t, a further step would overshoot, so the position
                // is set exactly to target and the loop ends.
                if (time > t)
                {
                    time = t;
                    tr.anchoredPosition = target;
                }
                else
                {
                    tr.anchoredPosition += new Vector2(vx * Time.deltaTime, vy * Time.deltaTime);
                }
                yield return null;
            }
        }
        // This last yield adds one more frame before the coroutine completes, in both branches.
        yield return null;
    }
}
[Serializable]
public class Action_Rotate : AnimateAction
{
    /// <summary>
    /// DoAnimation adds this as an offset to the current local angles, whereas Prepare assigns it
    /// as the absolute world eulerAngles.
    /// </summary>
    public Vector3 rotateangle;
    public void Prepare()
    {
        for (int i = 0; i < actionobjs.Length; i++)
        {
            RectTransform rt = actionobjs[i].GetComponent<RectTransform>();
            rt.eulerAngles = rotateangle;
        }
    }
    public IEnumerator DoAnimation(RectTransform tr, float t)
    {
        Vector3 target = rotateangle;
        // The end angles are captured before any change, so the final snap lands on start plus
        // offset. Local z 30 with offset z 90 ends at 120.
        Vector3 end = tr.localEulerAngles + rotateangle;
        if (t.Equals(0))
        {
            tr.localEulerAngles += target;
        }
        else
        {
            float time = 0;
            // Angular speed is the whole offset over the duration, not a difference from the
            // current angle.
            float vx = target.x / t;//角速度
            float vy = target.y / t;//角速度
            float vz = target.z / t;//角速度

            while (time < t)
            {
                time += Time.deltaTime;
                if (time > t)
                {
                    time = t;
                    tr.localEulerAngles =end;
                }
                else
                {
                    tr.localEulerAngles += new Vector3(vx * Time.deltaTime, vy * Time.deltaTime, vz * Time.deltaTime);
                }
                yield return null;
            }
        }
        yield return null;
    }
}
[Serializable]
public class Action_Scale : AnimateAction
{
    /// <summary>
    /// This is the absolute local scale that both Prepare and DoAnimation move to.
    /// </summary>
    public Vector3 scaleto;
    public void Prepare()
    {
        for (int i = 0; i < actionobjs.Length; i++)
        {
            RectTransform rt = actionobjs[i].GetComponent<RectTransform>();
            rt.localScale = scaleto;
        }
    }
    public IEnumerator DoAnimation(RectTransform tr, float t)
    {
        Vector3 target = scaleto;
        if (t.Equals(0))
        {
            tr.localScale = target;
        }
        else
        {
            float time = 0;
            // Scaling from 1 to 2 over 0.5 seconds gives a rate of 2 per second on that axis.
            float vx = (target.x - tr.localScale.x) / t;
            float vy = (target.y - tr.localScale.y) / t;
            float vz = (target.z - tr.localScale.z) / t;

            while (time < t)
            {
                time += Time.deltaTime;
                if (time > t)
                {
                    time = t;
                    tr.localScale = target;
                }
                else
                {
                    tr.localScale += new Vector3(vx * Time.deltaTime, vy * Time.deltaTime, vz * Time.deltaTime);
                }
                yield return null;
            }
        }
        yield return null;
    }
}
[Serializable]
public class Action_Fade : AnimateAction
{
    /// <summary>
    /// The target includes alpha, so a fade-out sets a to 0 here.
    /// </summary>
    public Color fadeto;
    public void Prepare()
    {
        for (int i = 0; i < actionobjs.Length; i++)
        {
            // An Image takes precedence; a Text is coloured only when no Image is present, and
            // objects with neither are left unchanged.
            if (actionobjs[i].GetComponent<Image>() != null)
            {
                Image img = actionobjs[i].GetComponent<Image>();
                img.color = fadeto;
            }
            else if (actionobjs[i].GetComponent<Text>() != null)
            {
                Text txt = actionobjs[i].GetComponent<Text>();
                txt.color = fadeto;
            }
        }
    }
    public IEnumerator DoAnimation(Image im, float t)
    {
        Color target = fadeto;
        if (t.Equals(0))
        {
            im.color = target;
        }
        else
        {
            float time = 0;
            // Each channel, alpha included, moves at its own constant rate. Alpha from 1 to 0 over
            // 0.5 seconds drops by 2 per second.
            float vr = (target.r - im.color.r) / t;
            float vg = (target.g - im.color.g) / t;
            float vb = (target.b - im.color.b) / t;
            float va = (target.a - im.color.a) / t;

            while (time < t)
            {
                time += Time.deltaTime;
                if (time > t)
                {
                    time = t;
                    im.color = target;
                }
                else
                {
                    im.color += new Color(vr * Time.deltaTime, vg * Time.deltaTime, vb * Time.deltaTime, va * Time.deltaTime);
                }
                yield return null;
            }
        }
        yield return null;
    }
    /// <summary>
    /// This overload uses the same stepping as the Image overload, applied to a Text's colour.
    /// </summary>
    public IEnumerator DoAnimation(Text im, float t)
    {
        Color target = fadeto;
        if (t.Equals(0))
        {
            im.color = target;
        }
        else
        {
            float time = 0;
            float vr = (target.r - im.color.r) / t;
            float vg = (target.g - im.color.g) / t;
            float vb = (target.b - im.color.b) / t;
            float va = (target.a - im.color.a) / t;

            while (time < t)
            {
                time += Time.deltaTime;
                if (time > t)
                {
                    time = t;
                    im.color = target;
                }
                else
                {
                    im.color += new Color(vr * Time.deltaTime, vg * Time.deltaTime, vb * Time.deltaTime, va * Time.deltaTime);
                }
                yield return null;
            }
        }
        yield return null;
    }
}
[Serializable]
public class Action_Active : AnimateAction
{
    public bool active;
    public void Prepare()
    {
        for (int i = 0; i < actionobjs.Length; i++)
        {
            actionobjs[i].SetActive(active);
        }
    }
    /// <summary>
    /// Nothing is interpolated: the coroutine waits about t seconds, then switches the object's
    /// active state.
    /// </summary>
    public IEnumerator DoAnimation(GameObject obj, float t)
    {

        if (t.Equals(0))
        {
            obj.SetActive(active);
        }
        else
        {
            float time = 0;

            while (time < t)
            {
                time += Time.deltaTime;
                // SetActive runs only on the frame where elapsed time passes t.
                if (time > t)
                {
                    time = t;
                    obj.SetActive(active);
                }
                yield return null;
            }
        }
        yield return null;
    }
}
