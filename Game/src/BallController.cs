/*
 * Toggles a UI ball between highlighted and plain each time the pointer enters it, and reports the
 * new state to listeners with the ball's index. Awake adds a PointerEnter entry to the required
 * EventTrigger, and entries only count while canPointEnter is set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

[RequireComponent(typeof(EventTrigger))]
public class BallController : MonoBehaviour
{
    private Image img;

    private EventTrigger trigger;

    private int index;

    private bool isEnter;

    public bool canPointEnter;

    public event GestureActionHandler OnFlickEnter; //手势事件

    public delegate void GestureActionHandler(int index, bool state);

    private void Awake()
    {
        img = GetComponent<Image>();
        trigger = transform.gameObject.GetComponent<EventTrigger>();

        EventTrigger.Entry enter = new EventTrigger.Entry();
        enter.eventID = EventTriggerType.PointerEnter;
        enter.callback.AddListener(OnPointerEnter);
        trigger.triggers.Add(enter);
    }

    void OnPointerEnter(BaseEventData data)
    {
        if (canPointEnter)
        {
            // Each entry flips the state, so passing over the same ball twice turns it off again.
            isEnter = !isEnter;
            changeColor(isEnter);
            if (OnFlickEnter != null)
            {
                OnFlickEnter(index, isEnter);
            }
        }
    }

    public void setIndex(int pos)
    {
        index = pos;
    }

    public void setCanPointEnter(bool state)
    {
        canPointEnter = state;
    }

    public void changeColor(bool state)
    {
        if (state)
        {
            // Each hex pair is one channel, so "26b5c4ff" is RGBA 38, 181, 196, 255; false
            // restores opaque white.
            setColor("26b5c4ff");
        }
        else
        {
            setColor("ffffffff");
        }
    }

    public void resetEnter()
    {
        // Clears only the flag; the colour stays until changeColor or setColor runs.
        isEnter = false;
    }

    //设置背景颜色
    public void setColor(string hexColor)
    {
        //将16进制颜色值依次拆分成两位
        var hexR = hexColor.Substring(0, 2);
        // The string must hold eight hex digits RRGGBBAA; a shorter one makes Substring throw, and
        // non-hex digits make Convert.ToByte throw.
        var hexG = hexColor.Substring(2, 2);
        var hexB = hexColor.Substring(4, 2);
        var hexA = hexColor.Substring(6, 2);
        //将每两位转换为16进制
        var colorR = Convert.ToByte(hexR, 16);
        var colorG = Convert.ToByte(hexG, 16);
        var colorB = Convert.ToByte(hexB, 16);
        var colorA = Convert.ToByte(hexA, 16);
        //创建颜色
        var color = new Color32(colorR, colorG, colorB, colorA);
        img.color = color;
    }
}
