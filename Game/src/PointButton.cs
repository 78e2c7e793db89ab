/*
 * Point marker for the line chart that shows or hides a value label. Awake loads two icon sprites.
 * Start registers with BroadcastManager under the GameObject's name and lays out the icon and
 * label with anchors relative to the marker's own rect. It then shows or hides the label according
 * to initstate. A click broadcasts "PointButton", which registered markers answer by hiding their
 * labels, then shows this marker's own label. OnDestroy unregisters under the same name.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PointButton : MonoBehaviour
{
    public RectTransform tran;
    public Image myimage;
    public RectTransform imagetran;
    /// <summary>
    /// Loaded in Awake: sa is the hidden-state icon and sb the shown-state icon.
    /// </summary>
    private Sprite sa, sb;
    public Text labletext;
    public GameObject label;
    public bool  initstate;
    // Use this for initialization
    void Awake()
    {
        tran = GetComponent<RectTransform>();

        sa = Global.LoadSprite("Textures/iconpointcircle");
        sb = Global.LoadSprite("Textures/iconpointbutton");
        
    }

    void Start()
    {
        // Registration is keyed by the GameObject name, which LineUIForLine sets to "pb" plus the
        // marker index.
        BroadcastManager.GetInstance().register(name, "PointButton", SetShow);
        imagetran = myimage.GetComponent<RectTransform>();
        // The icon box is dp2px(7) across, centred on the marker, with half of it expressed as a
        // fraction of the marker size on each side of 0.5.
        imagetran.anchorMax = new Vector2(Global.dp2px(7) / 2 / tran.rect.width + 0.5f, Global.dp2px(7) / 2 / tran.rect.height + 0.5f);
        imagetran.anchorMin = new Vector2(0.5f - Global.dp2px(7) / 2 / tran.rect.width, 0.5f - Global.dp2px(7) / 2 / tran.rect.height );
        imagetran.offsetMax = Vector2.zero;
        imagetran.offsetMin = Vector2.zero;
        // The label box spans dp2px(18) either side of centre and sits between dp2px(9.5) and
        // dp2px(27.5) above it.
        label.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f + Global.dp2px(18)/tran.rect.width, 0.5f + Global.dp2px(27.5f) / tran.rect.height);
        label.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f - Global.dp2px(18) / tran.rect.width, 0.5f + Global.dp2px(9.5f) / tran.rect.height);
        label.GetComponent<Image>().sprite = Global.LoadSprite("Textures/iconlabel");
        labletext.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0.1f);
        labletext.GetComponent<RectTransform>().anchorMax = new Vector2(1f, 1.2f);
        labletext.fontSize = (int)Global.dp2px(11);
        // initstate is read only once, here in Start.
        if (initstate)
        {
            ShowLabel();
        }
        else
        {
            HideLabel();
        }
    }
    /// <summary>
    /// The broadcast payload is ignored; any "PointButton" broadcast hides this label.
    /// </summary>
    public void SetShow(LitJson.JsonData data)
    {

        HideLabel();
        
    }
    public void Pressed()
    {
        SoundManager.GetInstance().Click();
    }
    public void ShowLabel()
    {
        myimage.sprite = sb;
        label.SetActive(true);
        // In the shown state the icon grows dp2px(6) past its anchor box on every side; HideLabel
        // resets it to the box.
        imagetran.offsetMax = new Vector2(Global.dp2px(6), Global.dp2px(6));
        imagetran.offsetMin = -new Vector2(Global.dp2px(6), Global.dp2px(6));
    }
    public void HideLabel()
    {
        myimage.sprite = sa;
        label.SetActive(false);
        imagetran.offsetMax = Vector2.zero;
        imagetran.offsetMin = Vector2.zero;
    }

    public void OnClick()
    {
        // ShowLabel comes after the broadcast, so this marker ends with its label visible.
        BroadcastManager.GetInstance().BroadCast("PointButton");
        ShowLabel();
    }

    void OnDestroy()
    {
        BroadcastManager.GetInstance().unregister(name, "PointButton");
             
    }
}
