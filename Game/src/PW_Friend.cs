/*
 * Popup for a message from another player, built from data["message"]["ext"]["info"]. It shows
 * portrait, nickname, a gender-and-place line and the message content. It uses a one- or
 * two-button layout depending on whether a negative label is given. Closing follows the same
 * SetHide/onPop path as the other popup windows, with the chosen index stored as "result".
 */
using UnityEngine;

public class PW_Friend : PopWindow
{
    public GameObject Container;

    public UnityEngine.UI.Text messagetext;

    public UnityEngine.UI.Text positive;

    public UnityEngine.UI.Text negative;

    public PictureFromUrl portrait;

    public UnityEngine.UI.Text nickname;

    public UnityEngine.UI.Text grade;

    public GameObject split;

    public RectTransform leftbutton;

    string keyword;

    LitJson.JsonData popdata;

    public override void SetShow(LitJson.JsonData data, PopCallback callback)
    {
        keyword = data["keyword"].ToString();
        popdata = data;

        Container.SetActive(true);
        used = true;

        LitJson.JsonData senderinfo = data["message"]["ext"]["info"];
        // The portrait is only requested when that component exists and is enabled and active, so
        // a hidden portrait skips the image load.
        if (portrait != null && portrait.enabled && portrait.gameObject.activeSelf)
        { 
            portrait.SetPicture(senderinfo["headimguri"].ToString());
        }        
        nickname.text = Global.StringToUTF32(senderinfo["nickname"].ToString());
        string gradeval = senderinfo["gender"].ToString();
        // Gender codes "0", "1" and "2" become display labels. Any other value is shown as it
        // stands.
        if (gradeval.Equals("0"))
        {
            gradeval = "未知";
        }
        else if (gradeval.Equals("1"))
        {
            gradeval = "男";
        }
        else if (gradeval.Equals("2"))
        {
            gradeval = "女";
        }
        // The place falls back from province to country, then to a fixed label. For example, an
        // empty province with country "X" shows "X".
        string providerval = senderinfo["province"].ToString();
        if (string.IsNullOrEmpty(providerval))
        {
            providerval = senderinfo["country"].ToString();
        }
        if (string.IsNullOrEmpty(providerval))
        {
            providerval = "未知";
        }

        // The grade line joins gender and place with a space. For example, gender "2" with
        // province "P" becomes the label for "2" followed by " P".
        gradeval = gradeval + " " + providerval;

        grade.text = gradeval;

        string messageval = data["message"]["content"].ToString();
        messagetext.text = messageval;

        positive.text = data["positive"].ToString();
        negative.text = data["negative"].ToString();

        // With no negative label, the divider and negative text are hidden and the left button's
        // anchorMax becomes (1,1), so it spans the full width. Otherwise it is set to (0.5,1) and
        // covers the left half.
        if (string.IsNullOrEmpty(data["negative"].ToString()))
        {
            split.SetActive(false);
            this.negative.enabled = false;
            leftbutton.anchorMax = Vector2.one;
        }
        else
        {
            split.SetActive(true);
            this.negative.enabled = true;
            leftbutton.anchorMax = new Vector2(0.5f,1);
        }

        SetPopCallback(callback);
    }

    public override void SetHide(int index)
    {
        if (used == true)
        {
            Container.SetActive(false);
            used = false;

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
        StopAllCoroutines();
        SetHide(index);
    }
}
