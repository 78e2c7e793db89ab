/*
 * Shows or hides the time-up text when a showTimeUp broadcast arrives, following its isShow flag;
 * a null payload leaves it unchanged. TrainController sends false when training opens and true
 * when time runs out.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimeUpController : MonoBehaviour
{
    /// <summary>
    /// 游戏时间到显示
    /// </summary>
    public Text timeUpText;

    void Awake()
    {
        BroadcastManager.GetInstance().register("TimeUpController", "showTimeUp", showTimeUp);
    }

    void OnDestroy()
    {
        BroadcastManager.GetInstance().unregister("TimeUpController", "showTimeUp");
    }

    private void showTimeUp(LitJson.JsonData data)
    {
        if (data != null)
        {
            bool show = (bool)data["isShow"];
            if (show)
            {
                timeUpText.gameObject.SetActive(true);
            }
            else {
                timeUpText.gameObject.SetActive(false);
            }
        }
    }

}
