/*
 * Launches balls by dragging. Pressing spawns a ball under the pointer and keeps its Rigidbody2D,
 * and releasing sets that ball's velocity along the drag direction at a fixed speed of 40,
 * whatever the drag length.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Okey : MonoBehaviour
{

    public GameObject ballPrefab;
    private Vector3 mouseBeginPosition = Vector3.zero;
    private Vector3 mouseEndPosition = Vector3.zero;
    private Vector2 touchBeginPosition = Vector2.zero;
    private Vector2 touchEndPosition = Vector2.zero;
    private EventTrigger trigger;
    private Rigidbody2D rigid;
    private float SPEED = 40f;

    /// <summary>
    /// The pointer handlers are registered on the EventTrigger in code, so the object needs an
    /// EventTrigger component.
    /// </summary>
    void Awake()
    {
        trigger = GetComponent<EventTrigger>();
        EventTrigger.Entry enter = new EventTrigger.Entry();
        enter.eventID = EventTriggerType.PointerDown;
        enter.callback.AddListener(OnPointerDown);
        trigger.triggers.Add(enter);

        EventTrigger.Entry up = new EventTrigger.Entry();
        up.eventID = EventTriggerType.PointerUp;
        up.callback.AddListener(OnPointerUp);
        trigger.triggers.Add(up);
    }

    void OnPointerDown(BaseEventData d)
    {
        mouseBeginPosition = Input.mousePosition;
        Vector2 pos;
        // Converts the screen point into this rect's local space; with SetParent(transform, false)
        // the ball keeps that as its local position.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), mouseBeginPosition, Camera.main, out pos);
        GameObject go = Instantiate(ballPrefab, pos, Quaternion.identity) as GameObject;
        rigid = go.GetComponent<Rigidbody2D>();
        go.transform.SetParent(transform, false);
    }

    void OnPointerUp(BaseEventData d)
    {
        mouseEndPosition = Input.mousePosition;
        Vector2 vel = mouseEndPosition - mouseBeginPosition;
        // Only the most recently spawned ball is launched; a release with no movement gives a zero
        // direction and leaves the ball still.
        rigid.velocity = vel.normalized * SPEED;
    }
}
