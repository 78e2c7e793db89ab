/*
 * Tracks a refilling health value (0 to 6) that regains one point every 900 seconds, including
 * time that passed while the game was closed. The value and the start of the current recovery
 * period are saved as JSON in PlayerPrefs, under "SettingData" when logged in or "AutoSavedData"
 * otherwise. DoCheckPhysicalValue reads that record and credits the elapsed periods. While the
 * value is below maximum, the DoTimer coroutine credits points, writes a "mm:ss" countdown to the
 * timer text and refreshes the hearts. SetTimerHide stops that coroutine; SpendPhysical restarts
 * it only when no recovery is running.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using LitJson;
using System;

public class PhysicalManager : MonoBehaviour 
{
    PhysicalManager()
    { 
    }
    private static PhysicalManager _instance = null;

    private bool isrecovering = false;

    private System.DateTime begintime;
    private System.DateTime currenttime;

    private int restsecond;

    private int curvalue = 2;
    private int maxvalue = 6;

    /// <summary>
    /// The recovery period is in seconds; 900 s is the "15:00" that SetTimerHide writes to the
    /// timer text.
    /// </summary>
    int recovertime = 900;

    public HeartContainer container;
    public Text timertext;

    void Awake()
    {
        _instance = this;
    }

    public static PhysicalManager GetInstance()
    {
        if (_instance == null)
        {
            _instance = new PhysicalManager();
        }
        return _instance;
    }

    public int Health { get { return curvalue; } }

    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
        }
    }

    public void AddPhysical(int val)
    {

        // Gains are capped at maxvalue. Reaching the maximum hides the timer, which also stops any
        // running recovery coroutine.
        curvalue += val;
        curvalue = Mathf.Min(curvalue, maxvalue);
        if (curvalue.Equals(maxvalue))
        {
            SetTimerHide();
        }
        UpdatePhysicalInfo(curvalue,begintime);
    }

    public void SpendPhysical()
    {
        SpendPhysical(1);
    }

	public void SpendPhysical(int val)
    {
        curvalue -= val;
        // The recovery period restarts from now only when no recovery is running, so repeated
        // spending does not reset a countdown already in progress.
        if (!isrecovering)
        {
            begintime = System.DateTime.Now;

            UpdatePhysicalInfo(curvalue, begintime);
            AddPhysicalValue();
        }
        if (container != null)
        {
            container.SetPhysicalShow(curvalue);
            UpdatePhysicalInfo(curvalue, begintime);
        }
    }

    public void DoCheckPhysicalValue()
    {
        ReadPhysicalInfo();

        if (curvalue < maxvalue)
        {
            currenttime = System.DateTime.Now;
            System.TimeSpan t = DateDiff(currenttime, begintime);
            // The span is flattened to whole seconds. DateDiff returns an absolute span, so a
            // saved time later than now still gives a positive count.
            int pasttime = (int)((t.Days * 24 + t.Hours) * 60 + t.Minutes) * 60 + t.Seconds;

            // For example, with curvalue 2 and 3600 or more seconds elapsed, 3600/900 gives 4 and
            // 2+4 reaches 6, so the value is filled and the timer hidden.
            if (pasttime / recovertime + curvalue >= maxvalue)
            {
                curvalue = maxvalue;
                begintime = System.DateTime.Now;
                UpdatePhysicalInfo(curvalue, begintime);

                SetTimerHide();
            }
            else
            {
                // Only whole periods are credited, and the remainder carries over. With curvalue 2
                // and 2000 s elapsed, 2000/900 adds 2 to give 4, and begintime moves to 200 s
                // before now, so the next point comes in 700 s.
                curvalue += pasttime / recovertime;
                pasttime %= recovertime;
                begintime = System.DateTime.Now.AddSeconds(-pasttime);
                UpdatePhysicalInfo(curvalue, begintime);

                AddPhysicalValue();
            }


        }
        else
        {
            SetTimerHide();
        }

        if (container!=null)
        {
            container.SetPhysicalShow(curvalue);
        }

    }

    public void AddPhysicalValue()
    {
        isrecovering = true;
        StartCoroutine(DoTimer());
    }


    IEnumerator DoTimer()
    {
        // Each pass of the outer loop waits out one recovery period. The inner loop runs once per
        // frame and ends early if catch-up fills the value.
        while (curvalue < maxvalue)
        {
            yield return null;

            restsecond = recovertime;
            while (restsecond > 0 && curvalue < maxvalue)
            {
                yield return null;

                currenttime = System.DateTime.Now;
                System.TimeSpan t = DateDiff(currenttime, begintime);
                int pasttime = (int)((t.Days * 24 + t.Hours) * 60 + t.Minutes) * 60 + t.Seconds;

                // Elapsed times above one period, such as after the app was suspended, are
                // credited in whole periods. begintime then advances by the credited periods so
                // that only the remainder stays pending.
                if (pasttime > recovertime)
                {
                    curvalue += pasttime / recovertime;
                    curvalue = Mathf.Min(curvalue, maxvalue);

                    begintime = begintime.AddSeconds(pasttime / recovertime * recovertime);
                    pasttime = pasttime % recovertime;
                    if (container != null)
                    {
                        container.SetPhysicalShow(curvalue);
                    }
                }

                // TimeSpan formats as "hh:mm:ss", and dropping the first three characters leaves
                // "mm:ss"; 125 remaining seconds gives "00:02:05", which shows as "02:05".
                restsecond = recovertime - pasttime;

                System.TimeSpan d = new System.TimeSpan(0, restsecond / 60, restsecond % 60);
                string t_resttime = d.ToString();

                t_resttime = t_resttime.Substring(3, t_resttime.Length - 3);
                SetTimerShow(t_resttime);
            }

            // The inner loop ends when the countdown reaches zero or the value is full. One point
            // is added, capped at the maximum, and the new period starts now.
            curvalue = Mathf.Min(curvalue + 1, maxvalue);
            begintime = System.DateTime.Now;
            UpdatePhysicalInfo(curvalue, begintime);

            if (container != null)
            {
                container.SetPhysicalShow(curvalue);
            }
        }

        isrecovering = false;
        SetTimerHide();
    }

    public System.TimeSpan DateDiff(System.DateTime DateTime1, System.DateTime DateTime2)
    {
        TimeSpan ts1 = new TimeSpan(DateTime1.Ticks);
        TimeSpan ts2 = new TimeSpan(DateTime2.Ticks);

        // Duration makes the difference absolute, so the order of the two arguments does not
        // matter.
        TimeSpan ts3 = ts1.Subtract(ts2).Duration();
        return ts3;
    }

    void SetTimerShow(string val)
    {
        if (timertext != null && timertext.isActiveAndEnabled)
        {
            timertext.text = val;
        }
    }

    void SetTimerHide()
    {
        if (timertext != null)
        {
            // This stops every coroutine on this component, DoTimer included. With no timer text
            // assigned, nothing is stopped.
            StopAllCoroutines();
            isrecovering = false;
            timertext.text = "15:00";
        }
    }

    public void RegisterTimer(Text t)
    {
        timertext = t;
    }

    public void RegisterHeart(HeartContainer h)
    {
        container = h;
        container.SetPhysicalShow(curvalue);
    }


    private void UpdatePhysicalInfo(int val, System.DateTime starttime)
    {
        // Only the stored copy is clamped to 0..maxvalue. The time is saved to whole seconds in
        // the same format that ReadPhysicalInfo parses.
        val = Mathf.Min(val, maxvalue);
        val = Mathf.Max(val, 0);

        if (LoginManager.GetInstance().LoginState == true )
        {
            JsonData damagedata = JsonMapper.ToObject(PlayerPrefs.GetString("SettingData"));

            damagedata["physical"] = val;

            damagedata["recovertime"] = starttime.ToString("yyyy-MM-dd HH:mm:ss");

            PlayerPrefs.SetString("SettingData", damagedata.ToJson());
            
            LoginManager.GetInstance().SetSettingData("settings", damagedata);
        }
        else
        {
            JsonData damagedata = JsonMapper.ToObject(PlayerPrefs.GetString("AutoSavedData"));

            damagedata["physical"] = val;

            damagedata["recovertime"] = starttime.ToString("yyyy-MM-dd HH:mm:ss");

            PlayerPrefs.SetString("AutoSavedData", damagedata.ToJson());
        }
    }

    private void ReadPhysicalInfo()
    {
        string json = string.Empty;
        if (LoginManager.GetInstance().LoginState == true)
        {
            json = PlayerPrefs.GetString("SettingData");
        }
        else
        {
            json = PlayerPrefs.GetString("AutoSavedData");
        }

        try
        {
            JsonData damagedata = new JsonData();
            if (!string.IsNullOrEmpty(json))
            {
                damagedata = JsonMapper.ToObject(json);
            }
            // An empty or partial record is replaced by the default settings, and the
            // "SettingData" key is read back whatever the login state.
            if (!damagedata.Keys.Contains("physical") || !damagedata.Keys.Contains("recovertime"))
            {
                LoginManager.GetInstance().SetDefaultSetting();

                damagedata = JsonMapper.ToObject(PlayerPrefs.GetString("SettingData"));
            }

            // A missing key falls back to 6 health and the current time. Any parse failure is
            // logged as a warning and leaves the previous values in place.
            curvalue = Utils.getKeyValue(damagedata, "physical", 6);
            curvalue = Mathf.Min(curvalue, maxvalue);
            curvalue = Mathf.Max(curvalue, 0);

            begintime = System.DateTime.ParseExact(Utils.getKeyValue(damagedata, "recovertime", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")), "yyyy-MM-dd HH:mm:ss", null);
        }
        catch (System.Exception ex)
        {
            Utils.print(LogLevel.WARNING, ex.ToString());
        }

    }

    public int GetRecoverSecond()
    {
        int rst = 0;
        //if in recoving process, return the rest time
        if (curvalue >= maxvalue)
        {
            rst = 0;
        }
        else
        {
            // currenttime is whatever DoTimer or DoCheckPhysicalValue last stored.
            System.TimeSpan t = DateDiff(currenttime, begintime);
            int pasttime = (int)((t.Days * 24 + t.Hours) * 60 + t.Minutes) * 60 + t.Seconds;

            if (pasttime / recovertime + curvalue >= maxvalue)
            {
				curvalue = maxvalue;
                begintime = System.DateTime.Now;

				rst = 0;
            }
            else
            {
				// This gives the seconds until the value is full, not just until the next point:
				// with curvalue 4 and 300 s elapsed, (6-4)*900-300 = 1500.
				rst = (maxvalue - curvalue) * recovertime - pasttime;
            }
        }
        return rst;
    }

}
