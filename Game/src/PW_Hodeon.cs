/*
 * Informational popup that closes itself through AutoClose(10), by Choose, or when a
 * HideHodeOnPage broadcast arrives. SetShow registers that broadcast under this object's name, and
 * SetHide unregisters it, so the listener exists only while the popup is shown. On closing, the
 * data gets result -1 and is passed to onPop.
 */
using UnityEngine;

public class PW_Hodeon : PopWindow
{
    public GameObject Container;

    public UnityEngine.UI.Text messagetext;

    string keyword;

    LitJson.JsonData popdata;

    public override void SetShow(LitJson.JsonData data, PopCallback callback)
    {
        keyword = data["keyword"].ToString();
        popdata = data;

        Container.SetActive(true);
        used = true;

        messagetext.text = data["message"].ToString();

        StartCoroutine(AutoClose(10));

        SetPopCallback(callback);

        // Registered under this.name, so two instances sharing a name would use the same
        // registration key.
        BroadcastManager.GetInstance().register(this.name,"HideHodeOnPage",HideHodeOnPage);
    }

    public override void SetHide()
    {
        if (used == true)
        {
            Container.SetActive(false);
            used = false;

            // No button choice exists here, so every close reports -1, whether by timer, broadcast
            // or Choose.
            popdata["result"] = -1;
            LitJson.JsonData data = popdata;
            keyword = string.Empty;
            popdata = new LitJson.JsonData();

            BroadcastManager.GetInstance().unregister(this.name, "HideHodeOnPage");

            onPop(data);
        }
    }

    public void HideHodeOnPage(LitJson.JsonData data)
    {
        SetHide();
    }

    public override void Choose()
    {
        StopAllCoroutines();
        SetHide();
    }
}
