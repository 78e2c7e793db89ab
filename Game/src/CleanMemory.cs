/*
 * Shows the cache size on a label and clears the cache on confirmation. Click opens a confirm
 * popup, and a "CleanMemory" broadcast whose result is 1 clears the cache and then refreshes the
 * label.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class CleanMemory : MonoBehaviour {

	public Text memory;

	void Awake () {
        // Registers under the GameObject name, so another object with the same name would replace
        // this handler.
        BroadcastManager.GetInstance().register(this.name, "CleanMemory", Clean);
    }

    void OnDestroy()
    {
        BroadcastManager.GetInstance().unregister(this.name, "CleanMemory");
    }

    void OnEnable()
    {
        SetCleanShow();
    }

    void Clean(JsonData data)
    {
        if ((int)data["result"] == 1)
        {
            ResourceLoad.GetInstance().clearCache(SetCleanShow);
        }
    }


    public void Click()
    {
        PopupManager.GetInstance().PopupMessage("CleanMemory", "确定要清除缓存？", "确定", "取消");

    }

    void SetCleanShow()
    {
        string size = ResourceLoad.GetInstance().getCacheFileSize();
        memory.text = "清除缓存("+size+")";
    }

}
