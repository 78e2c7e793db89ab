/*
 * Drives one clickable grid square: text, background image, colors and animations. A PointerDown
 * entry is added to the required EventTrigger, and touches on the square raise position events
 * only while canPointDown is set. Squares subscribe to GridManager's animation event, and only the
 * square whose position matches the index plays the named clip.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;

[RequireComponent(typeof(EventTrigger))] 
public class SquareManager : MonoBehaviour {
    private int position;

    public bool canPointDown = true;

    public delegate void PositionClickEventHandler(int pos);

    public event PositionClickEventHandler onPositionClick;

    // Card games also want the picture index the square carries.
    public int Index { get; set; }

    public delegate void PositionIndexClickEventHandler(int pos, int index);

    public event PositionIndexClickEventHandler onPositionClickWithIndex;

    private Text squareText;
    private Image squareImage;
    private Button squareButton;

    private Animation anim;

    EventTrigger trigger;

    void Awake()
    {
        anim = GetComponent<Animation>();

        squareImage = GetComponent<Image>();
        squareButton = GetComponent<Button>();
        squareText = GetComponentInChildren<Text>();

        // The subscription happens only if a GridManager exists when this square wakes.
        if (FindObjectOfType<GridManager>() != null)
        {
            FindObjectOfType<GridManager>().onSquareAnimation += new GridManager.squareAnimaition(OnSquareAnimation);
        }


        // The listener is added in code, so every Awake adds another PointerDown entry to the
        // trigger.
        trigger = transform.gameObject.GetComponent<EventTrigger>();
		EventTrigger.Entry pointdown = new EventTrigger.Entry();
		pointdown.eventID=EventTriggerType.PointerDown;
		pointdown.callback.AddListener(OnPointerDown);
		trigger.triggers.Add(pointdown);
    }


    void OnDestroy()
    {
        if (FindObjectOfType<GridManager>() != null)
        {
            // A new delegate built from the same target and method compares equal, so this removes
            // the Awake subscription.
            FindObjectOfType<GridManager>().onSquareAnimation -= new GridManager.squareAnimaition(OnSquareAnimation);
        }
    }

    void OnClick()
    {
        if (onPositionClick != null)
            onPositionClick(position);
    }

    void OnPointerDown(BaseEventData data)
    {
        // Both events carry the same position. The indexed one also passes the Index property,
        // which setIndex does not change.
        if (canPointDown && onPositionClick != null)
            onPositionClick(position);
        if (canPointDown && onPositionClickWithIndex != null)
            onPositionClickWithIndex(position, Index);
    }

    public void setIndex(int pos)
    {
        // This sets the grid position used by the click events and the animation match, not the
        // Index property.
        position = pos;
    }

    public void setText(float fontsize, string text)
    {
        squareText.fontSize =(int)Global.dp2px(fontsize);
        squareText.text = text;
    }

    public void setTextColor(byte r, byte g, byte b, byte a)
    {
        squareText.color = new Color32(r, g, b, a);
    }

    public void setBackgroundImage(string imageName)
    {
        Sprite s = Resources.Load<Sprite>(imageName);
        squareImage.sprite = s;
    }

    public void setBackgroundImage(Sprite s)
    {
        squareImage.sprite = s;
    }

    public void setSprite(string imgName)
	{
		Sprite s=Global.LoadSprite(imgName);
		squareImage.sprite = s;
	}


    public void setBackgroundColor(byte r, byte g, byte b, byte a)
    {
        squareImage.color = new Color32(r, g, b, a);
    }

    // A hidden image takes no taps.
    public void setSquareActive(bool text, bool image)
    {
        setSquareActive(text, image, image);
    }

    public void setSquareActive(bool text, bool image, bool button)
    {
        squareText.enabled = text;
        squareImage.enabled = image;
        canPointDown = button;
    }

    public void setSquareImageType(Image.Type type, bool aspect)
    {
        squareImage.type = type;
        // preserveAspect is only applied to Simple images.
        if (type == Image.Type.Simple)
            squareImage.preserveAspect = aspect;
    }

    void OnSquareAnimation(int index, string animationName)
    {
        if (position.Equals(index))
        {
            // A running shake is stopped before the requested clip plays, so a new clip replaces
            // the shake rather than overlapping it.
            if (anim.IsPlaying("SquareShake")) 
            {
                anim.Stop("SquareShake");
            }
            anim.Play(animationName);
        }
    }
}
