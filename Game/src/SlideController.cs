/*
 * Turns single-finger horizontal flicks into panel-slide broadcasts once a "canSlide" message has
 * enabled them. The registration is keyed by the GameObject's name rather than the type name.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SlideController : MonoBehaviour
{
    /// <summary>
    /// False until setCanSlide runs; no code here sets it back.
    /// </summary>
    bool canSlide;
    private InputGesture inputGesture;

    private void Awake()
    {
        inputGesture = GetComponent<InputGesture>();
        inputGesture.OnFlickDrag += OnFlickDrag;
        BroadcastManager.GetInstance().register(this.gameObject.name, "canSlide", setCanSlide);
    }

    private void OnDestroy()
    {
        inputGesture.OnFlickDrag -= OnFlickDrag;
        BroadcastManager.GetInstance().unregister(this.gameObject.name, "canSlide");
    }

    void setCanSlide(LitJson.JsonData data)
    {
        canSlide = true;
    }

    void left()
    {
        if (canSlide)
        {
            BroadcastManager.GetInstance().BroadCast("slideRankPanel");
        }
    }

    void right()
    {
        if (canSlide)
        {
            BroadcastManager.GetInstance().BroadCast("slideEmotionPanel");
        }
    }

    private void OnFlickDrag(BaseEventData data)
    {
        if (canSlide)
        {
            // Events are ignored while two or more fingers touch the screen.
            if (Input.touchCount > 1)
            {
                return;
            }
            Vector2 delta = ((PointerEventData)data).delta;
            // Only a horizontal delta larger than 15 in this event counts. For example, 20 slides
            // toward the emotion panel and -20 toward the rank panel, while vertical movement is
            // ignored.
            if (Mathf.Abs(delta.x) > 15)
            {
                if (delta.x > 0)
                {
                    BroadcastManager.GetInstance().BroadCast("slideEmotionPanel");
                }
                else if (delta.x < 0)
                {
                    BroadcastManager.GetInstance().BroadCast("slideRankPanel");
                }
            }
        }
    }
}
