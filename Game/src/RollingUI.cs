/*
 * Places one text label on a virtual drum that turns about one axis. SetAngle adds a capped
 * rotation step. When the angle enters the back half, it flips the angle 180 degrees and calls the
 * RollingUIGroup's ChangeText with the direction. It then places the label at the sine of the
 * angle along the layout axis, tilts it to match, and fades it by its distance from the front. The
 * label in front reports its list index to the group through SetIndex.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

public class RollingUI : MonoBehaviour
{

    private float myangle = 0;
    private int myindex = 0;
    private int textindex = 0;
    private Text mytext;
    private RectTransform tran;
    private RectTransform parenttran;
    /// <summary>
    /// Drum radius as a fraction of the parent's size: at 90 degrees a label sits 0.45 of the
    /// parent width from the centre.
    /// </summary>
    private float filledrate = 0.45f;
    private RollingUIGroup group;
    private bool bHorizontalOperation = false;
    private bool bHorizontalLayout = false;


    public float Angel { get { return myangle; } set { myangle = value; } }
    public int Index { get { return myindex; } set { myindex = value; } }
    public int ListIndex { get { return this.textindex; } set { this.textindex = value; } }
    public RollingUIGroup Group { set { group = value; } }
    public bool Operation { set { bHorizontalOperation = value; } }
    public bool Layout { set { bHorizontalLayout = value; } }


    private void Awake()
    {
        this.tran = (RectTransform)this.transform;
        this.parenttran = (RectTransform)this.transform.parent;
        this.mytext = this.GetComponent<Text>();
    }

    public void SetSize()
    {
        // SetSize can be called before Awake, so the transforms are fetched on demand.
        tran = tran == null ? (RectTransform)this.transform : tran;
        parenttran = parenttran == null ? (RectTransform)this.transform.parent : parenttran;
        if (bHorizontalOperation)
        {
            tran.offsetMax = new Vector2(parenttran.rect.width * 0.08f, parenttran.rect.height * 0.5f);
            tran.offsetMin = new Vector2(parenttran.rect.width * 0.08f, -parenttran.rect.height * 0.5f);
        }
        else
        {
            tran.offsetMax = new Vector2(parenttran.rect.width * 0.5f, parenttran.rect.height * 0.08f);
            tran.offsetMin = new Vector2(parenttran.rect.width * 0.5f, -parenttran.rect.height * 0.08f);
        }

        tran.anchoredPosition = Vector2.zero;
    }

    public void SetText(string value, int index)
    {
        mytext = mytext == null ? this.GetComponent<Text>() : mytext;
        mytext.text = value;
        this.textindex = index;
    }


    public void SetAngle(float value)
    {

        // Limits one step to 180 degrees either way.
        value = Mathf.Sign(value) * Mathf.Min(180, Mathf.Abs(value));

        // Normalises the angle to [0, 360): 350 + 20 + 360 = 730, and 730 % 360 = 10.
        myangle = (myangle + value + 360) % 360;
        if (myangle > 90 && myangle < 270)
        {
            // Adding 900 is the same as adding 180 modulo 360, so 100 becomes 280 (that is, -80)
            // on the front half. The sign of the step tells the group whether to move the text
            // forward or back.
            if (value > 0)
            {
                myangle = (myangle + 900) % 360;
                if (group != null)
                {
                    group.ChangeText(this, 1);
                }

            }
            else
            {
                myangle = (myangle + 900) % 360;
                if (group != null)
                {
                    group.ChangeText(this, -1);
                }
            }
        }

        int mulitplyer = 1;
        float vangle = 0;
        // Turns the angle into a signed one: 0-90 stays positive, and 270-360 becomes -(360 -
        // angle). An angle of exactly 0 takes the else branch, where sin(360 degrees) is still 0.
        if (myangle > 0 && myangle < 90)
        {
            mulitplyer = 1;
            vangle = myangle;
        }
        else
        {
            mulitplyer = -1;
            vangle = 360-myangle;
        }
        vangle = vangle * Mathf.PI / 180;
        //方位
        tran = tran == null ? (RectTransform)this.transform : tran;
        parenttran = parenttran == null ? (RectTransform)this.transform.parent : parenttran;

        if (bHorizontalLayout)
        {
            // Offset is parent size * sin * 0.45; for example, width 800 at 30 degrees gives 800 *
            // 0.5 * 0.45 = 180.
            tran.anchoredPosition = new Vector2(parenttran.rect.width * (mulitplyer * Mathf.Sin(vangle)) * filledrate, 0);
            tran.eulerAngles =  new Vector3(0,myangle,0);
        }
        else
        {
            tran.anchoredPosition = new Vector2(0, parenttran.rect.height * (mulitplyer * Mathf.Sin(vangle)) * filledrate);
            tran.eulerAngles = new Vector3(myangle, 0, 0);
        }


        // Bands of 20 degrees, with 4 for the front ±10. For example, 5 gives 4 - 0 = 4, 15 gives
        // 3, and 350 gives 4 - (int)(-1) = 5.
        if (myangle <= 90 && myangle >= 0)
        {
            myindex = 4 - (int)((myangle + 10) / 20);
        }
        else if (myangle <= 360 && myangle >= 270)
        {
            myindex = 4 - (int)((myangle - 370) / 20);
        }
        // Only the front label updates the group's selection.
        if (myindex == 4 && group != null)
        {
            group.SetIndex(textindex);
        }

        Color col = new Color(
            mytext.color.r,
            mytext.color.g,
            mytext.color.b,
            (255 - Mathf.Abs(4 - myindex) * 50) / 255f
            );
        mytext.color = col;
    }
}
