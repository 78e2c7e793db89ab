/*
 * Wraps a clickable UI symbol. Awake caches its Image, RectTransform, EventTrigger and Animation
 * components and registers a pointer-down entry. A press then raises onClickEvent with isUnique
 * and Index whenever a handler is subscribed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Symbols : MonoBehaviour {

    Image img;
    RectTransform rec;

    public int Index { get; set; }

    EventTrigger trigger;

    Animation anim;

    public event EventHandler onClickEvent;
    public delegate void EventHandler(bool isUnique,int pos);

    public bool isUnique { get; set; }

    /// <summary>
    /// These write-only setters forward to components cached in Awake, so they work only after
    /// Awake has run.
    /// </summary>
    public Sprite Sprite {
        set{
            img.sprite = value;
        }
    }

    public Vector2 Position {
        set{
            rec.localPosition = value;
        }
    }

    public bool ImageEnabled {
        set{
            img.enabled = value;
        }
    }

    void Awake()
    {
        img = this.GetComponent<Image>();
        rec = this.GetComponent<RectTransform>();
        trigger = this.GetComponent<EventTrigger>();
        anim = this.GetComponent<Animation>();
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerDown;
        entry.callback.AddListener(onClick);

        trigger.triggers.Add(entry);
    }

    void Start()
    {
        // Sized to a 40 dp square through Global.dp2px.
        rec.sizeDelta = new Vector2(Global.dp2px(40f), Global.dp2px(40f));
    }

    public void popOut()
    {
        anim.Play("PopOut");
    }

    public void shake()
    {
        anim.Play("SquareShake");
    }

    private void onClick(BaseEventData data)
    {
        if(onClickEvent != null)
        {
            onClickEvent(isUnique,Index);
        }

    }
}
