/*
 * Event hub that dispatches JsonData payloads to handlers registered under "receiver.keyword"
 * keys, one handler per key. register stores the handler and counts registrations per receiver,
 * and unregister reverses both. BroadCast walks the known receivers and calls each handler stored
 * for "receiver.keyword". Update also broadcasts "Timer" about once a second, carrying the current
 * UTC file time. The instance is set in Awake, so GetInstance returns null until then.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class BroadcastManager : MonoBehaviour
{
    public delegate void BroadcastEvent(JsonData data);

    /// <summary>
    /// Registering the same receiver and keyword again replaces the stored handler.
    /// </summary>
    private Dictionary<string, BroadcastEvent> map = new Dictionary<string, BroadcastEvent>();
    /// <summary>
    /// Counts registrations per receiver, and BroadCast visits only receivers listed here.
    /// </summary>
    private Dictionary<string, int> listeners = new Dictionary<string, int>();

    private static BroadcastManager _instance;
    /// <summary>
    /// Holds whole seconds: at Time.time 3.7 with lasttimer 2, the event fires and lasttimer
    /// becomes 3, so the next one fires at 4.0.
    /// </summary>
    int lasttimer = 0;

    private BroadcastManager() { }

    public static BroadcastManager GetInstance()
    {
        return _instance;
    }

    void Awake()
    {
        _instance = this;
    }

    void Update()
    {
        if (Time.time >= lasttimer + 1)
        {
            lasttimer = (int)Time.time;
            JsonData data = new JsonData();
            data["timer"] = DateTime.Now.ToFileTimeUtc();
            this.BroadCast("Timer", data);
        }
    }

    /// <summary>
    /// 机制：先找到监听这条件事件的类，调用全局注册的事件
    /// </summary>
    /// <param name="keyword"></param>
    /// <param name="data"></param>
    public void BroadCast(string keyword, JsonData data)
    {
        try
        {
            // Copies the keys so handlers can register or unregister during dispatch without
            // breaking the enumeration.
            List<string> receivers = new List<string>(this.listeners.Keys);
            foreach (string receiver in receivers)
            {
                string key = receiver + "." + keyword;
                if (this.map.ContainsKey(key))
                {
                    BroadcastEvent ev = this.map[key];
                    ev(data);
                }
            }
        }
        catch (Exception e)
        {
            // A throwing handler ends the loop, so the receivers after it miss this event; the
            // error is only logged.
            Utils.print(LogLevel.INFO, "错误信息：" + "{0}", e.ToString());
        }
    }

    public void BroadCast(string keyword)
    {
        this.BroadCast(keyword, new JsonData());
    }

    /// <summary>
    /// 监听事件广播
    /// </summary>
    /// <param name="receiver">监听者，监听者名称</param>
    /// <param name="keyword">事件关键字</param>
    /// <param name="ev">广播触发后的处理函数</param>
    public void register(string receiver, string keyword, BroadcastEvent ev)
    {
        string key = receiver + "." + keyword;
        if (!this.map.ContainsKey(key))
        {
            this.map.Add(key, ev);
        }
        else
        {
            this.map[key] = ev;
        }

        if (this.listeners.ContainsKey(receiver))
        {
            this.listeners[receiver] += 1;
        }
        else
        {
            this.listeners.Add(receiver, 1);
        }
    }

    /// <summary>
	/// 取消事件监听
    /// </summary>
    /// <param name="receiver">监听者名称</param>
    /// <param name="keyword">事件关键字</param>
    public void unregister(string receiver, string keyword)
    {
        string key = receiver + "." + keyword;
        if (this.map.ContainsKey(key))
        {
            this.map.Remove(key);
        }
        if (this.listeners.ContainsKey(receiver))
        {
            this.listeners[receiver] -= 1;
            // Drops the receiver at zero so BroadCast no longer visits it.
            if (this.listeners[receiver] == 0)
            {
                this.listeners.Remove(receiver);
            }
        }

    }
}
