/*
 * Makes one square image tile that reports presses and sizes itself to the screen. On Start it
 * adds a PointerDown entry to its EventTrigger, and each press raises onPositionClick with the
 * tile's Index.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FoodsController : MonoBehaviour
{
    public delegate void PositionClickEventHandler(int pos);
    public event PositionClickEventHandler onPositionClick;

    private Image image;
    private RectTransform rec;

    private EventTrigger trigger;

    public int Index { get; set; }
    public Sprite Img
    {
        get
        {
            return image.sprite;
        }
        set
        {
            image.sprite = value;
        }
    }

	// Use this for initialization
	void Awake()
    {
        image = GetComponent<Image>();
        rec = GetComponent<RectTransform>();
        trigger = GetComponent<EventTrigger>();
    }

    private void Start()
    {
        Init();
    }

    private void Init()
    {
        // The side is 28.15% of screen width, so a 1080-wide screen gives a square of about 304
        // units.
        float lenth = Screen.width * 0.2815f;
        rec.sizeDelta = new Vector2(lenth, lenth);

        EventTrigger.Entry enter = new EventTrigger.Entry();
        enter.eventID = EventTriggerType.PointerDown;
        enter.callback.AddListener(OnPointerDown);
        trigger.triggers.Add(enter);
    }

    private void OnPointerDown(BaseEventData d)
    {
        // Listeners receive Index, so it must be set before the tile is pressed.
        onPositionClick(Index);
    }
}
