/*
 * Builds the list of third-party login options and lays them out in fixed slots. Start picks the
 * providers: Weibo is always first, and WeChat and QQ are added when the platform flags allow. It
 * then shows one holder, icon and label per provider and hides the rest. Click maps a slot index
 * back to its provider, starts authorization and shows a waiting popup.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using UnityEngine.UI;
public class OtherLoginList : MonoBehaviour
{
    private List<string> funcstrings;
    public RectTransform[] holders;
    public Image[] icons;
    public Text[] labels;
    public Image[] goicons;
    public RectTransform[] lines;
    private static Dictionary<string, int> pp;

    void Start()
    {
        funcstrings = new List<string>();
        funcstrings.Add("weibo");
        if (PlantformManager.GetInstance().WechatPlantform)
            funcstrings.Add("wechat");
        if (PlantformManager.GetInstance().QQPlantform)
            funcstrings.Add("qq");
        // Assumes icons and labels are at least as long as holders, and lines at least one
        // shorter, since line i-1 is the separator shown only with holder i.
        for(int i=0;i<holders.Length;i++)
        {
            // With WeChat off and QQ on, the list is [weibo, qq]: slot 1 shows QQ, and slot 2 is
            // hidden along with lines[1].
            if (i < funcstrings.Count)
            {
                holders[i].gameObject.SetActive(true);
                if (i > 0)
                {
                    lines[i - 1].gameObject.SetActive(true);
                }
            }
            else
            {
                holders[i].gameObject.SetActive(false);
                if (i > 0)
                {
                    lines[i - 1].gameObject.SetActive(false);
                }
            }
            if (i < funcstrings.Count)
            {
                if (funcstrings[i].Equals("weibo"))
                {
                    icons[i].sprite = Global.LoadSprite("Textures/logoweibo");
                    labels[i].text = "新浪微博";
                }
                else if (funcstrings[i].Equals("wechat"))
                {
                    icons[i].sprite = Global.LoadSprite("Textures/logowechat");
                    labels[i].text = "微信";

                }
                else if (funcstrings[i].Equals("qq"))
                {
                    icons[i].sprite = Global.LoadSprite("Textures/logoqq");
                    labels[i].text = "QQ";
                }
            }
            labels[i].fontSize = (int)Global.dp2px(16);
        }
        for (int i = 0; i < goicons.Length; i++)
        {
            goicons[i].sprite = Global.LoadSprite("Textures/icongo");
        }
    }

    /// <summary>
    /// val is a slot index and must be below the number of providers chosen in Start.
    /// </summary>
    public void Click(int val)
    {
        if (!string.IsNullOrEmpty(funcstrings[val]))
        {
            switch (funcstrings[val])
            {
                case "weibo":
                    LoginManager.GetInstance().AuthorizeWeibo();
                    break;

                case "wechat":
                    LoginManager.GetInstance().AuthorizeWechat();
                    break;
                case "qq":
                    LoginManager.GetInstance().AuthorizeQQ();
                    break;
            }
            PopupManager.GetInstance().PopupHodeOnPage("正在登录…");
        }
    }
}
