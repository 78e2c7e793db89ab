/*
 * Runs a wrapping carousel of portrait names, taken from LoginManager's headimglist and shown
 * through the slideuis items along the axis chosen by horizontal. Each item holds a Value in track
 * units, where a third of the track is one slot. Sliding shifts every Value by a pixel delta
 * divided by the track length, wraps items at the ends, and places them through ApplyOffset. A
 * drag end flings through ExecuteSpeed, while taps on the outer quarters and SelectPortrait/Init
 * step through ExecuteOffset. Outside Init, Text and Index change only through SetIndex; Start
 * must run first because it sets fulllength.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;

public class PortraitSelecter : MonoBehaviour {

    /// <summary>
    /// Init starts item i at Value 1/6 + i/3 showing entry i - 1 (wrapped), so item 1 sits at 1/2
    /// with entry 0.
    /// </summary>
    public SlidingUI[] slideuis;

    public bool Horizontal
    {
        get { return horizontal; }
        set { horizontal = value; }
    }

    public string Text
    {
        get { return this.selectedstr; }
        set { this.selectedstr = value; }
    }

    public int Index
    {
        get { return this.selectedindex; }
    }

    bool horizontal = true;
    float minspeed = 200;//滑动最低速度

    private string selectedstr = null;
    private int selectedindex = 0;
    private RectTransform trans;
    /// <summary>
    /// Pixel deltas are divided by this size along the axis; otherlength is the size across it.
    /// </summary>
    private float fulllength;
    private float otherlength;

    public List<string> UIList = new List<string>();


    bool issliding = false; //正在滑动
    bool isbacking = false; //正在弹还
    bool isflying = false;  //飞行状态

    /// <summary>
    /// UI是否已经滑动停止
    /// </summary>
    public bool Stop
    {
        get { return !issliding && !isbacking && !isflying ; }
    }

    void Awake()
    {
        this.InitList();
    }


    void Start()
    {
        this.trans = this.GetComponent<RectTransform>();
        if (horizontal)
        {
            fulllength = trans.rect.width;
            otherlength = trans.rect.height;
        }
        else
        {
            otherlength = trans.rect.width;
            fulllength = trans.rect.height;
        }
    }

    private void InitList()
    {
        this.UIList = new List<string>();
        this.UIList = LoginManager.GetInstance().headimglist;
    }


    public void Init(int index)
    {
        if (!this.isActiveAndEnabled) { return; }

        if (UIList.Count < 1)
        {
            this.InitList();
        }

        // A slide still running (an earlier Init or tap) would carry the new layout past its index.
        base.StopAllCoroutines();
        // StopAllCoroutines skips the end of a coroutine, where these flags are cleared, so Init
        // clears them itself.
        this.isflying = false;
        this.isbacking = false;

        for (int i = 0; i < slideuis.Length; i++)
        {
            slideuis[i].SetText(UIList[(i - 1 + UIList.Count) % UIList.Count], (i - 1 + UIList.Count) % UIList.Count);
            slideuis[i].Group = this;
            slideuis[i].Horizontal = horizontal;
            if (horizontal)
            {
                slideuis[i].GetComponent<RectTransform>().anchorMax = new Vector2(0.75f, 0.95f);
                slideuis[i].GetComponent<RectTransform>().anchorMin = new Vector2(0.25f, 0.1f);
            }
            else
            {
                slideuis[i].GetComponent<RectTransform>().anchorMax = new Vector2(1, 0.75f);
                slideuis[i].GetComponent<RectTransform>().anchorMin = new Vector2(0, 0.25f);
            }
            // Gives Values 1/6, 1/2, 5/6, 7/6 for items 0-3.
            slideuis[i].Value = 1.0f / 6 + i / 3f;
            slideuis[i].SetPos(this.ApplyOffset(slideuis[i].Value),fulllength,otherlength, false);
        }

        // Scrolls to index the shorter way round. With 12 entries, index 9 gives temp -3 and an
        // offset of +fulllength (three slots, wrapping backwards). Index 4 gives -4/3 *
        // fulllength.
        if (index != 0)
        {
            index = Mathf.Clamp(index, 0, UIList.Count - 1);
            int temp = 0;
            if (index > UIList.Count / 2)
            {
                temp = index - UIList.Count;
            }
            else
            {
                temp = index;
            }
            base.StartCoroutine(ExecuteOffset(-temp / 3f * fulllength));
            // Set after StartCoroutine, which has already run to its first yield and set isflying;
            // the coroutine clears both flags at its end.
            this.isbacking = true;
        }
        else
        {
            // Index 0 needs no motion, so it is selected directly.
            this.selectedstr = UIList[0];
            this.selectedindex = 0;
        }
    }

    public void SelectPortrait(string val)
    {
        int tempindex = 0;
        if (UIList.Count < 1)
        {
            InitList();
        }
        // A name not in the list leaves tempindex at 0, so Init shows the first portrait.
        if (UIList.Contains(val))
        {
            for (int i = 0; i < UIList.Count; i++)
            {
                if (UIList[i] == val)
                {
                    tempindex = i;
                    break;
                }
            }

        }
        Init(tempindex);
    }


    /// <summary>
    /// 滑动事件调用
    /// </summary>
    public void Sliding(BaseEventData data)
    {
        issliding = true;
        isbacking = false;

        // A new drag cancels any fling or step already running.
        base.StopAllCoroutines();
        float value = 0;
        if (horizontal)
        {
            value = ((PointerEventData)data).delta.x;
        }
        else
        {
            value = ((PointerEventData)data).delta.y;
        }

        this.Sliding(value);
    }

    public void Sliding(float value)
    {
        if (UIList.Count < 1)
        {
            this.InitList();
        }

        // Converts pixels to track units: a 20 px move on a 600 px track is 1/30, a tenth of a
        // slot.
        value = value / fulllength;
        
        for (int i = 0; i < slideuis.Length; i++)
        {
            slideuis[i].Value += value;
            if (slideuis[i].Value < -1.0f / 6)
            {
                // An item below -1/6 jumps 4/3 forward and shows the entry four ahead, e.g. Value
                // -0.2 becomes about 1.13 and entry 10 of 12 becomes 2.
                slideuis[i].Value = slideuis[i].Value + 4.0f / 3 ;
                int temp = slideuis[i].ListIndex;
                temp = (temp + 4 + UIList.Count) % UIList.Count;
                slideuis[i].SetText(UIList[temp], temp);

            }
            else if (slideuis[i].Value > 7.0f / 6)
            {
                // The mirror of the case above: past 7/6 the item shows the entry four earlier and
                // moves back 4/3.
                int temp = slideuis[i].ListIndex;
                temp = (temp - 4 + UIList.Count) % UIList.Count;
                slideuis[i].SetText(UIList[temp], temp);
                slideuis[i].Value = slideuis[i].Value - 4.0f / 3;
            }

            slideuis[i].SetPos(this.ApplyOffset(slideuis[i].Value),fulllength,otherlength ,false);
        }
    }

    /// <summary>
    /// A continuous piecewise map. [0, 1/6] goes to [0, 1/8] at slope 3/4, (1/6, 5/6] goes to (1/8,
    /// 7/8] at slope 9/8, and the rest continues from 7/8 at slope 3/4. The centre is kept: 1/2
    /// gives (1/3) * 9/8 + 1/8 = 1/2.
    /// </summary>
    private float ApplyOffset(float value)
    {
        float tempvalue = 0;
        tempvalue = value;

        if (tempvalue <= 1.0f/6)
        {
            tempvalue = tempvalue * 6f / 8;
        }
        else if(tempvalue <= 5.0f/6)
        {
            tempvalue = (tempvalue - 1 / 6f) * 9f / 8 + 4 / 32f;
        }
        else
        {
            tempvalue = (tempvalue - 5.0f/ 6) * 6f / 8 + 28 / 32f;
        }


        return tempvalue;
    }


    /// <summary>
    /// Eases toward a pixel offset by moving 20% of what remains each frame, so 300 goes 60, 48,
    /// 38.4 and so on.
    /// </summary>
    IEnumerator ExecuteOffset(float value)
    {
        this.isflying = true;
        float myoffset = 0;
        float offset = 0;
        
        while (Mathf.Abs(myoffset) <  Mathf.Abs(value))
        {
            yield return null;
            float curvalue = Mathf.Lerp(myoffset,value,0.2f);
            
            offset = curvalue - myoffset;
            // Caps a single frame at 180 px, so long jumps do not skip past the wrap checks in
            // Sliding.
            if (Mathf.Abs(offset) > 180)
            {
                offset = Mathf.Sign(offset) * 180;
            }
            else if (Mathf.Abs(offset) < 1)
            {
                // Under 1 px the remainder is taken in one step, so the loop ends instead of
                // creeping.
                offset = value - myoffset;
            }
            myoffset = myoffset + offset;

            this.Sliding(offset);
        }
        

        this.isflying = false;
        this.isbacking = false;
    }


    public void EndSlide(BaseEventData data)
    {
        issliding = false;
        isbacking = false;


        float value = 0;
        if (horizontal)
        {
            value = ((PointerEventData)data).delta.x;
        }
        else
        {
            value = ((PointerEventData)data).delta.y;
        }

        // Gives release speed in pixels per second from the last frame's delta on the active axis.
        this.ApplySpeed(value / Time.deltaTime);
    }

    public void ApplySpeed(float value)
    {
        float convertedvalue = 0;
        if (Mathf.Abs(value) <= minspeed)
        {
            // As in GradeSelecter, a slow or zero release is raised to ±minspeed, and zero counts
            // as positive.
            value = Mathf.Sign(value) * minspeed;
        }
        convertedvalue = value;
        base.StartCoroutine(ExecuteSpeed(convertedvalue));
    }

    IEnumerator ExecuteSpeed(float speed)
    {
        isflying = true;

        bool largespeed = false;
        if (Mathf.Abs(speed) > minspeed) { largespeed = true; }

        float sign = Mathf.Sign(speed);
        // The same decay as GradeSelecter: speed * deltaTime per frame, keeping 80% each time.
        while (Mathf.Abs(speed) > minspeed)
        {
            yield return null;

            float offset = speed * Time.deltaTime;
            this.Sliding(offset);

            speed = Mathf.Lerp(speed, 0, 0.2f);
        }

        speed = sign * minspeed;

        float targeoffset = 0;
        // Rounds the first item inside (0, 1) to the centre of its third, floor(v * 3) / 3 + 1/6.
        // For example, v = 0.6 goes to 0.5, giving -0.1 * fulllength.
        for (int i = 0; i < slideuis.Length; i++)
        {
            if (slideuis[i].Value > 0 && slideuis[i].Value < 1)
            {
                float startvalue = slideuis[i].Value;
                float endvalue = (int)(startvalue*3) * 1f / 3 + 1.0f / 6;
                targeoffset =  endvalue-startvalue;
                targeoffset = targeoffset * fulllength;
                break;
            }
        }

        if (!targeoffset.Equals(0))
        {
            if (!Mathf.Sign(targeoffset).Equals(sign))
            {
                if (largespeed)
                {
                    // Against the fling direction: a real fling continues to the next slot (one
                    // third minus the back distance), while a slow release turns round.
                    targeoffset = (1.0f/3 * fulllength - Mathf.Abs(targeoffset)) * sign;
                }
                else
                {
                    speed = -1 * sign * minspeed;
                }
                
            }
        }

        float currenoffset = 0;
        // Moves at a constant speed, and the last step is clipped to land exactly on targeoffset.
        while (Mathf.Abs(currenoffset) < Mathf.Abs(targeoffset))
        {
            yield return null;
            float offset = speed * Time.deltaTime;
            if (Mathf.Abs(offset+currenoffset) > Mathf.Abs(targeoffset))
            {
                offset = targeoffset - currenoffset;
            }
            currenoffset = currenoffset + offset;
            this.Sliding(offset);

        }

        isflying = false;


    }

    public void ClickSelect(BaseEventData data)
    {

        // Taps are ignored while a drag or fling is running.
        if (issliding || isflying) { return; }

        this.isbacking = false;
        base.StopAllCoroutines();

        float value=0;
        PointerEventData pointerdata = (PointerEventData)data;
        Vector2 deltavector;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(trans, pointerdata.position, pointerdata.pressEventCamera, out deltavector);
        // Measures the tap from the rect's lower-left corner, so it runs from 0 to the width or
        // height.
        Vector2 normalized = deltavector - trans.rect.min;
        if (horizontal)
        {
            // Uses the tap position within the rect against the rect width, so a tap in the outer quarters
            // scrolls one item toward it and the centre does nothing.
            value = normalized.x/ trans.rect.width;
        }
        else
        {
            value = normalized.y/ trans.rect.height;
        }

        int side =0 ;
        if (value > 0.75f)
        {
            // The far quarter moves items back one slot (-1/3 of the track), so the next entry
            // comes to the centre; the near quarter does the reverse.
            side = -1;
        }
        else if (value < 0.25f)
        {
            side = 1;
        }
        else
        {
            side = 0;
        }

        if (side != 0)
        {
            base.StartCoroutine(ExecuteOffset(1f / 3 * side * fulllength));
            this.isbacking = true;
        }


    }

    public void SetIndex(int value)
    {
        // Clamps the index to the list range and reads Text from the list at the same position.
        value = Mathf.Clamp(value, 0, UIList.Count - 1);
        this.selectedindex = value;
        selectedstr = UIList[selectedindex];
    }
}
