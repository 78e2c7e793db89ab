/*
 * Short message popup that closes itself through AutoClose(2) or on Choose. On closing, the data
 * gets result -1 and is passed once to onPop, guarded by used.
 */
using UnityEngine;

public class PW_NoReply : PopWindow
{
    /// <summary>
    /// 信息
    /// </summary>
    public UnityEngine.UI.Text messagetext;

    public GameObject Container;

    string keyword;

    LitJson.JsonData popdata;

    public override void SetShow(LitJson.JsonData data, PopCallback callback)
    {
        keyword = data["keyword"].ToString();
        popdata = data;

        Container.SetActive(true);
        used = true;

        messagetext.text = data["message"].ToString();

        StartCoroutine(AutoClose(2));

        SetPopCallback(callback);
    }

    public override void SetHide()
    {
        if (used == true)
        {
            Container.SetActive(false);
            used = false;

            // No button is offered, so the result is always -1 however the window is closed.
            popdata["result"] = -1;
            LitJson.JsonData data = popdata;
            keyword = string.Empty;
            popdata = new LitJson.JsonData();

            onPop(data);
        }
    }

    public override void Choose()
    {
        // Stops the pending AutoClose coroutine, so a manual close is not followed by a second
        // close attempt from the timer.
        StopAllCoroutines();
        SetHide();
    }
}
