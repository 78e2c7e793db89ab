/*
 * Makes a cat or dog image holdable. Pressing it swaps to spr1 and sets canEat, and releasing
 * restores spr0 and clears canEat. playAnimation plays the eating or shaking clip when food
 * reaches the animal.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class CatDogController : MonoBehaviour
{
    private EventTrigger trigger;
    private Image img;
    private Animation anim;
    public Sprite spr0, spr1;

    [HideInInspector]
    public bool canEat;

    private BoxCollider2D colli;
    // Use this for initialization
    void Awake()
    {
        img = this.GetComponent<Image>();
        anim = this.GetComponent<Animation>();
        trigger = this.GetComponent<EventTrigger>();
        colli = GetComponent<BoxCollider2D>();

        // Entries are added at runtime to the EventTrigger on the same object, so that component
        // must be present before Awake runs.
        EventTrigger.Entry entry = new EventTrigger.Entry();
        EventTrigger.Entry entry2 = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerDown;
        entry2.eventID = EventTriggerType.PointerUp;
        entry.callback.AddListener(OnPointerEnter);
        entry2.callback.AddListener(OnPointerExit);
        trigger.triggers.Add(entry);
        trigger.triggers.Add(entry2);
    }

    void OnPointerEnter(BaseEventData data)
    {
        img.sprite = spr1;
        canEat = true;
    }

    void OnPointerExit(BaseEventData data)
    {
        img.sprite = spr0;
        canEat = false;
    }

    /// <summary>
    /// true plays "NomCat" and false plays "SquareShake". A clip that is already running is stopped
    /// first, so repeated contacts start it over.
    /// </summary>
    public void playAnimation(bool type)
    {
        if (type)
        {
            if (anim.IsPlaying("NomCat"))
            {
            anim.Stop("NomCat");
            }
            anim.Play("NomCat");
    }
        else
    {
            if(anim.IsPlaying("SquareShake"))
            {
            anim.Stop("SquareShake");
            }
            anim.Play("SquareShake");
    }
}
}
