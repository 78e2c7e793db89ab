/*
 * Places one portrait item along a sliding strip and gives it a scale and tilt from its position.
 * SetPos takes a 0..1 strip position: it moves and rotates the item, scales it from Value, lays
 * out the optional shadow and the border image, and reports the item's list index to the
 * PortraitSelecter while the item sits in the middle third. SetText chooses between a local sprite
 * and a remote picture shown inside a circular mask.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlidingUI : MonoBehaviour {

	public RectTransform tran;
	public Image myimage;
	public Image myimage2;
	public Image myimage3;
	public Mask mymask;
	public Image myshadow;
    private RectTransform shadowtran;
    private bool horizontal;
    private float myvalue;
    private int textindex;
	public PortraitSelecter group;
    public bool Horizontal
	{ 
        set { horizontal = value; } 
        get { return horizontal; }
    }

    public float Value
    {
        set { myvalue = value; }
        get { return myvalue; }
    }

    public int ListIndex
    {
        set { textindex = value; }
        get { return textindex; }
    }

	public PortraitSelecter Group
	{
		set{ group = value; }
	}

    // Use this for initialization
    void Start ()
    {
        myimage = GetComponent<Image>();

        tran = (RectTransform)transform;
        if (myshadow != null)
        {
            shadowtran = myshadow.GetComponent<RectTransform>();
        }
    }

    public void SetPos(float rate, float length, float otherlength, bool isshadow)
    {
        // Measured from the centre: rate 0.75 and length 600 put the item 150 past centre.
        float tempvalue = (rate - 0.5f) * length;
        if (horizontal)
        {
            tran.anchoredPosition = new Vector2(tempvalue, 0);
        }
        else
        {
            tran.anchoredPosition = new Vector2(0, tempvalue);
        }

        // Tilts 960 degrees per unit of distance from the centre; e.g. rate 0.6 gives -96 degrees.
        float tempa = -(rate - 0.5f) * 160f * 6f;
        tran.eulerAngles = new Vector3(0, 0, tempa);

        // Scale follows myvalue, not rate.
        SetSize(myvalue);
        if (horizontal)
        {
            if (myshadow != null && shadowtran != null)
            {
                Vector2 shadowsize = new Vector2(tran.rect.width * tran.localScale.x, tran.rect.height * tran.localScale.y);
                // The shadow sits below the item by 0.45 of the item's smaller scaled side.
                shadowtran.anchoredPosition = tran.anchoredPosition + new Vector2(0, -(Mathf.Min(shadowsize.x, shadowsize.y)) * 0.45f);
                float modvalue = 0f;
                // Cross length against half the strip length, clamped to at most 1; e.g. 100 and
                // 600 give 0.283.
                modvalue = (otherlength * 0.85f / (length * 0.5f));
                modvalue = Mathf.Clamp01(modvalue);
                shadowtran.localScale = tran.localScale * modvalue;
            }
        }
        else if (myshadow != null)
        {
            myshadow.enabled = false;
        }

        // second layer
        RectTransform bord = myimage3.GetComponent<RectTransform>();
        // The border reaches 1.5 dp beyond the item on every side and follows the item's anchors
        // and position.
        bord.offsetMax = Vector2.one * Global.dp2px(1.5f);
        bord.offsetMin = -Vector2.one * Global.dp2px(1.5f);
        bord.anchorMax = tran.anchorMax;
        bord.anchorMin = tran.anchorMin;
        bord.anchoredPosition = tran.anchoredPosition;

		// Every call made inside the middle third reports the index again.
		if (rate > 1f / 3f && rate < 2f / 3f) {
			group.SetIndex(textindex);
		}
    }

    private void SetSize(float value)
    {
		float tempvalue = 0.25f;
		// Size is 1 at the centre, falls linearly to 0.5 at 1/6 and 5/6 and stays 0.5 beyond; e.g.
		// 0.3 gives 2*(0.5-0.2*0.75) = 0.7.
		if (value > 1f / 6f && value < 5f / 6f) {
			tempvalue = 0.5f - Mathf.Abs(value - 0.5f) * 0.75f;
		}
        float size = tempvalue * 2f;
        tran.localScale = new Vector3(size, size, 1);
        myimage3.GetComponent<RectTransform>().localScale = tran.localScale;
    }

    public void SetText(string value, int index)
    {
        Sprite temp = null;
        // Values starting with http are fetched through ResourceLoad and drawn in myimage2 under a
        // circular mask with a framed border; any other value is loaded as a sprite resource path
        // with those overlays off.
        if (value.StartsWith("http"))
        {
            temp = Global.LoadSprite("Textures/circlemask");
            mymask.enabled = true;
            ResourceLoad.GetInstance().requireImage(value, true, setpic);
            myimage2.enabled = true;
            myimage3.sprite = Global.LoadSprite("Textures/selectheadmask");
            myimage3.color = new Color32(247, 247, 247, 255);
            myimage3.enabled = true;
        }
        else
        {
            temp = Global.LoadSprite(value);
            mymask.enabled = false;
            myimage2.enabled = false;
            myimage3.enabled = false;
        }

        // A failed load keeps the previous sprite.
        if (temp != null)
        {
            myimage.sprite = temp;
        }

        textindex = index;
    }

    /// <summary>
    /// Callback for the remote picture requested in SetText.
    /// </summary>
    private void setpic(Sprite s)
    {
        myimage2.sprite = s;
    }
}
