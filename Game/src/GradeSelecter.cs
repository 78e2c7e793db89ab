/*
 * Runs a horizontal carousel of seven grade icons that the user drags and flings, and that then
 * snaps to a slot and reports the JSON entry of the centred level. Level entries come from a
 * "LevelData" broadcast, or from the same PlayerPrefs key when the list is still empty. A
 * "PropertyData" broadcast recentres the row on a given level through RefreshUIs. Drag events go
 * through Sliding to DoSliding, which moves every icon and wraps icons that pass the row's end,
 * and EndSlide starts the fling-and-snap coroutine. When the coroutine settles it raises OnStop,
 * which Awake wires to a "GradeLevelUpdate" broadcast. InitUIs, run in Start, must come before
 * RefreshUIs or any sliding, because they index gradeuis and use space.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;

public class GradeSelecter : MonoBehaviour
{
    public delegate void SlideStopEvent(JsonData data);

    /// <summary>
    /// Seven icons made in InitUIs; icon i's home slot is at x = (i - 3) * space, so icon 3 is the
    /// centre.
    /// </summary>
    private GradeUI[] gradeuis;
    /// <summary>
    /// Used twice: ApplySpeed raises any release speed of this size or less to it, and the final
    /// snap always moves at exactly this speed.
    /// </summary>
    private float minspeed = 200; //滑动最低速度

    public GradeUI gradeuiprefab;
    /// <summary>
    /// Raised once each time a fling settles, with the DataList entry of the centred icon.
    /// </summary>
    public event SlideStopEvent OnStop;

    /// <summary>
    /// Only RefreshUIs and SetIndex write this; a settled fling reports through OnStop instead.
    /// </summary>
    private int selectedindex = 0;
    /// <summary>
    /// Level entries in order; every lookup takes its index modulo the count, so the row wraps from
    /// the last level to the first.
    /// </summary>
    private List<JsonData> DataList = new List<JsonData>();

    private RectTransform trans;
    private bool issliding = false; //正在滑动
    private bool isbacking = false; //正在弹还
    private bool isflying = false;  //飞行状态
    /// <summary>
    /// Gap between neighbouring icons: a quarter of the width left after the converted 30 dp
    /// margin, e.g. 400 left gives 100.
    /// </summary>
    private float space= 0;


    public void DoSlideStop(JsonData data)
    {
        if (OnStop != null)
        {
            OnStop(data);
        }
    }

    /// <summary>
    /// UI是否已经滑动停止
    /// </summary>
    public bool Stop
    {
        get { return !issliding && !isbacking && !isflying; }
    }

    public int Index
    {
        get { return selectedindex; }
    }

    private void Awake()
    {
        // Subscribed here so that every settled fling is rebroadcast.
        this.OnStop += UpdateValues;

        // Handlers are keyed by this GameObject's name; OnDestroy removes the same name and key
        // pairs.
        BroadcastManager.GetInstance().register(this.name, "LevelData", InitList);
        BroadcastManager.GetInstance().register(this.name, "PropertyData", SetSelectIndex);
        this.trans = this.GetComponent<RectTransform>();
    }

    private void OnDestroy()
    {
        BroadcastManager.GetInstance().unregister(this.name, "LevelData");
        BroadcastManager.GetInstance().unregister(this.name, "PropertyData");
    }

    private void UpdateValues(JsonData data)
    {
        BroadcastManager.GetInstance().BroadCast("GradeLevelUpdate", data);
    }

    private void InitList(JsonData data)
    {
        // Replacing the list rather than appending keeps repeated broadcasts from doubling the
        // entries.
        DataList = new List<JsonData>();
        for (int i = 0; i < data["levels"].Count; i++)
        {
            DataList.Add(data["levels"][i]);
        }
    }


    private void Start()
    {
       this.InitUIs();
    }

    private void InitUIs()
    {
        gradeuis = new GradeUI[7];
        space = (trans.rect.width - Global.dp2px(30)) / 4;
        for (int i = 0; i < gradeuis.Length; i++)
        {
            gradeuis[i] = GameObject.Instantiate(gradeuiprefab);
            RectTransform mytrans = gradeuis[i].GetComponent<RectTransform>();
            mytrans.SetParent(this.trans);
            mytrans.anchorMax = new Vector2(0.5f, 0.5f);
            mytrans.anchorMin = new Vector2(0.5f, 0.5f);
            // With space 100 the seven icons sit at -300, -200, ... 300.
            mytrans.anchoredPosition = new Vector2((i-3) * space, 0);
            SetUISize(mytrans);
        }
    }

    private void SetSelectIndex(JsonData data)
    {
        // The "level" field is the index to centre.
        RefreshUIs((int)data["level"]);
    }


    /// <summary>
    /// 重置UI显示
    /// </summary>
    public void RefreshUIs(int index)
    {
        if (!this.isActiveAndEnabled) { return; }

        // Falls back to the stored "LevelData" JSON when no broadcast has filled the list; a
        // "levels" array is expected.
        if (DataList.Count < 1)
        {
            string datastr = PlayerPrefs.GetString("LevelData");
            JsonData data = JsonMapper.ToObject(datastr);
            for (int i = 0; i < data["levels"].Count; i++)
            {
                DataList.Add(data["levels"][i]);
            }
        }

        for (int i = 0; i < gradeuis.Length; i++)
        {
            // Puts every icon back in its home slot. Slot 3 shows index and the others show its
            // wrapped neighbours: with 10 levels and index 0, slot 0 shows (0 - 3 + 0 + 10) % 10 =
            // 7 and slot 6 shows 3.
            gradeuis[i].GetComponent<RectTransform>().anchoredPosition = new Vector2((i - 3) * space, 0);
            SetUISize(gradeuis[i].GetComponent<RectTransform>());
            gradeuis[i].SetShow(DataList[(i - 3 + index + DataList.Count) % DataList.Count], ((i - 3 + index + DataList.Count) % DataList.Count));
        }

        this.selectedindex = index;
    }

    /// <summary>
    /// 滑动事件调用
    /// </summary>
    public void Sliding(BaseEventData data)
    {
        issliding = true;
        isbacking = false;

        // Cancels a fling in progress so that the finger takes over at once.
        base.StopAllCoroutines();
        DoSliding( ((PointerEventData)data).delta.x);
    }

    /// <summary>
    /// 滑动
    /// </summary>
    public void DoSliding(float value)
    {
        if (DataList.Count < 1)
        {
            Utils.print(LogLevel.DEBUG, (this.DataList.Count) + " 需要重新获取等级信息");

            string datastr = PlayerPrefs.GetString("LevelData");
            JsonData data = JsonMapper.ToObject(datastr);
            DataList.Clear();
            for (int i = 0; i < data["levels"].Count; i++)
            {
                DataList.Add(data["levels"][i]);
            }
        }

        for (int i = 0; i < gradeuis.Length; i++)
        {
            RectTransform mtrans = gradeuis[i].GetComponent<RectTransform>();
            mtrans.anchoredPosition = mtrans.anchoredPosition + new Vector2(value, 0);
            // The icons fill seven slots, so one that drifts past -4 * space jumps 7 * space right
            // and shows the level seven ahead. For example, with space 100 an icon at -405 moves
            // to 295, and with 10 levels it changes from index 2 to (2 + 7 + 10) % 10 = 9.
            if (mtrans.anchoredPosition.x < -space * 4)
            {
                mtrans.anchoredPosition = mtrans.anchoredPosition + new Vector2(space * 7, 0);
                int tempindex = (gradeuis[i].Index + 7 + DataList.Count) % DataList.Count;
                gradeuis[i].SetShow(DataList[tempindex], tempindex);
            }
            else if (mtrans.anchoredPosition.x > space * 4)
            {
                mtrans.anchoredPosition = mtrans.anchoredPosition + new Vector2(-space * 7, 0);
                // The inner difference can be negative, so it is wrapped twice: index 2 with 10
                // levels gives (2 - 7) % 10 = -5, then (-5 + 10) % 10 = 5.
                int tempindex = ((gradeuis[i].Index - 7) % DataList.Count + DataList.Count) % DataList.Count;
                gradeuis[i].SetShow(DataList[tempindex], tempindex);
            }
            // Resizes after every move so that size follows the distance from the centre.
            SetUISize(mtrans);
        }
    }


    public void EndSlide(BaseEventData data)
    {
        issliding = false;
        // Turns the last frame's drag into pixels per second, e.g. 20 px over 0.016 s gives 1250.
        ApplySpeed(((PointerEventData)data).delta.x / Time.deltaTime);
    }

    /// <summary>
    /// 加速度
    /// </summary>
    public void ApplySpeed(float value)
    {
        if (Mathf.Abs(value) <= minspeed)
        {
            // Keeps the sign, and Unity's Mathf.Sign returns 1 for zero, so a release with no
            // motion snaps rightward at minspeed.
            value = Mathf.Sign(value) * minspeed;
        }
        base.StartCoroutine(ExecuteSpeed(value));
    }


    IEnumerator ExecuteSpeed(float speed)
    {
        // With no level data the coroutine ends at once, and isflying is never set.
        if (DataList.Count > 0)
        {
            isflying = true;

            bool largespeed = false;
            if (Mathf.Abs(speed) > minspeed) { largespeed = true; }

            float sign = Mathf.Sign(speed);
            // Each frame moves by speed * deltaTime and then keeps 80% of the speed; from 1250 the
            // speed goes 1000, 800, 640 and so on, and it drops under 200 after nine frames.
            while (Mathf.Abs(speed) > minspeed)
            {
                yield return null;

                float offset = speed * Time.deltaTime;
                DoSliding(offset);

                speed = Mathf.Lerp(speed, 0, 0.2f);
            }

            speed = sign * minspeed;

            float targeoffset = 0;
            // Finds the icon lying between 0 and space and rounds its x to the nearer of the two.
            // With space 100, x = 30 gives endvalue 0 and an offset of -30, while x = 70 gives 100
            // and +30.
            for (int i = 0; i < gradeuis.Length; i++)
            {
                if (gradeuis[i].GetComponent<RectTransform>().anchoredPosition.x >= 0   
                    && gradeuis[i].GetComponent<RectTransform>().anchoredPosition.x <= space)
                {

                    float startvalue = gradeuis[i].GetComponent<RectTransform>().anchoredPosition.x;
                    float endvalue = (int)((startvalue + space * 1f / 2) / space) * space;
                    targeoffset = endvalue - startvalue;
                    break;
                }
            }
		
            if (!targeoffset.Equals(0))
            {
                // The nearest slot lies behind the fling. After a real fling the row keeps going
                // to the next slot ahead, so -30 becomes +70. After a slow release it turns back
                // at minspeed instead.
                if (!Mathf.Sign(targeoffset).Equals(sign))
                {
                    if (largespeed)
                    {
                        targeoffset = (space - Mathf.Abs(targeoffset)) * sign;
                    }
                    else
                    {
                        speed = -1 * sign * minspeed;
                    }
                }
            }



            float currenoffset = 0;
            // Moves at a constant speed, and the last step is clipped so that the total equals
            // targeoffset exactly.
            while (Mathf.Abs(currenoffset) < Mathf.Abs(targeoffset))
            {
                yield return null;
                float offset = speed * Time.deltaTime;
                if(Mathf.Abs(offset+currenoffset)>Mathf.Abs(targeoffset))
                {
                    offset = targeoffset - currenoffset;
                }
                currenoffset = currenoffset + offset; 

                DoSliding(offset);
            }

            // Cleared before OnStop fires, so Stop already reads true inside listeners.
            isflying = false;

            int curindex = 0;
            // Picks the icon within half a slot of the centre; if none is found, icon 0 is used.
            for (int i = 0; i < gradeuis.Length; i++)
            {
                if (gradeuis[i].GetComponent<RectTransform>().anchoredPosition.x >= -space/2
                    && gradeuis[i].GetComponent<RectTransform>().anchoredPosition.x <= space/2)
                {
                    curindex = i;
                    break;
                }
            }

            // Turns the icon's slot into its level index before looking up the entry.
            curindex = gradeuis[curindex].Index;
            curindex = Mathf.Clamp(curindex, 0, DataList.Count);
            DoSlideStop(DataList[curindex]);

        }
    }

    private void SetUISize(RectTransform tr)
    {
        // Full 50 dp at the centre, shrinking by 20% per slot of distance: 0.8 at one slot and 0.4
        // at three.
        float length = Global.dp2px(50) * (1 - Mathf.Abs(tr.anchoredPosition.x * 0.2f / space));
        tr.sizeDelta = new Vector2(length,length);
    }

    public void SetIndex(int value)
    {
        // Stores only the clamped index; no icon is redrawn.
        value = Mathf.Clamp(value, 0, DataList.Count-1);
        this.selectedindex = value;
    }
}
