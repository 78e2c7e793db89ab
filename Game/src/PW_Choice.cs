/*
 * Popup window with a message and two button labels. SetShow keeps the incoming data and callback.
 * SetHide writes the chosen index into that data as "result", resets the window state and hands
 * the data to onPop.
 */
using UnityEngine;

public class PW_Choice : PopWindow
{
    public GameObject Container;

    public UnityEngine.UI.Text messagetext;

    public UnityEngine.UI.Text positive;

    public UnityEngine.UI.Text negative;

    string keyword;

    LitJson.JsonData popdata;

    public override void SetShow(LitJson.JsonData data, PopCallback callback)
    {
        keyword = data["keyword"].ToString();
        popdata = data;

        Container.SetActive(true);
        used = true;

        messagetext.text = data["message"].ToString();
        positive.text = data["positive"].ToString();
        negative.text = data["negative"].ToString();

        SetPopCallback(callback);
    }

    public override void SetHide(int index)
    {
        // The used guard makes repeat hides no-ops, so the callback fires at most once per show.
        if (used == true)
        {
            Container.SetActive(false);
            used = false;

            // The original data object is what the callback gets, now carrying "result". For
            // example, Choose(1) yields result 1. popdata is replaced with a fresh object before
            // onPop runs.
            popdata["result"] = index;
            LitJson.JsonData data = popdata;
            keyword = string.Empty;
            popdata = new LitJson.JsonData();

            onPop(data);
        }
    }

    public override void SetHide()
    {
        SetHide(0);
    }

    public override void Choose(int index)
    {
        // Stops any coroutine running on this window so it cannot act after the user has already
        // chosen.
        StopAllCoroutines();
        SetHide(index);
    }
}
