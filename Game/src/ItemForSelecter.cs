/*
 * Lays out one item of a scrolling selector from a 0-1 position along the track. It places itself
 * on the chosen axis, fits its image and label inside its rect using dp-converted margins, and
 * scales itself from its stored Value. An item whose position falls in the middle third passes its
 * list index to its Selecter group. SetText loads a thumbnail and caption for an entry and records
 * the entry's index.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ItemForSelecter : MonoBehaviour {

    public Image myimage;
    public Text mytext;
    public RectTransform tran;

    private bool horizontal = false;
    private float myvalue = 0;
    private int textindex = 0;
    public Selecter group;

    public bool Horizontal { get { return horizontal; } set { horizontal = value; } }
    public float Value { get { return myvalue; } set { myvalue = value; } }
    public int ListIndex { get { return this.textindex; } set { this.textindex = value; } }
    public Selecter Group { set { group = value; } }

    void Start ()
    {
        this.tran = (RectTransform)this.transform;
	}

    public void SetPos(float rate, float length, float otherlength, bool isshadow)
    {
        // Turns the 0-1 rate into an offset from the centre: 0.5 gives 0, and 0 gives -length / 2.
        float offset = (rate - 0.5f) * length;

        if (horizontal)
        {
            this.tran.anchoredPosition = new Vector2(offset, 0);


        }
        else
        {
            this.tran.anchoredPosition = new Vector2(0, offset);


        }

        // The image is a 30 dp half-size box centred at 60% of the item's height; its anchors are
        // fractions, so dp are divided by the rect size.
        this.myimage.GetComponent<RectTransform>().anchorMax = new Vector2(
            0.5f + Global.dp2px(30) / tran.rect.width,
            0.6f + Global.dp2px(30) / tran.rect.height);
        this.myimage.GetComponent<RectTransform>().anchorMin = new Vector2(
            0.5f - Global.dp2px(30) / tran.rect.width,
            0.6f - Global.dp2px(30) / tran.rect.height);

        this.mytext.GetComponent<RectTransform>().anchorMax = new Vector2(1, 0.6f - Global.dp2px(35) / tran.rect.height);
        this.mytext.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0.6f - Global.dp2px(59) / tran.rect.height);
        this.mytext.fontSize = (int)Global.dp2px(16);


        // Scale follows the raw Value, while position follows the rate passed in.
        this.SetSize(this.myvalue);

        // Only an item in the middle third reports itself as the selection.
        if (rate > 1.0f / 3 && rate < 2.0f / 3)
        {
            this.group.SetIndex(textindex);
        }

    }


    private void SetSize(float value)
    {
        // Outside (1/6, 5/6) the scale stays at 0.75. Inside it rises to 1.0 at the centre: 0.5
        // gives 0.5 * 2, and 1/6 gives (0.5 - 1/8) * 2 = 0.75, so the scale has no jump at the
        // edge.
        float centerscale = 3.0f / 8;
        if (value > 1.0f / 6 && value < 5.0f / 6)
        {
            centerscale = 0.5f - Mathf.Abs(value - 0.5f) * 3.0f / 8;
        }


        float tempscale = centerscale * 2;
        this.tran.localScale = new Vector3(tempscale, tempscale, 1);



    }


    public void SetText(string value, int index)
    {
        Sprite tempsprite = null;
        tempsprite = Global.LoadSprite("Gamethunmbnials/" + value);
        
        // When no sprite is found, the old image and caption stay, but the index below still
        // changes.
        if (tempsprite != null)
        {
            this.myimage.sprite = tempsprite;
            this.mytext.text = Global.getGameName(value);
        }
        
        

        this.textindex = index;
    }



}
