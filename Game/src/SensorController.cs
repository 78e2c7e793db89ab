/*
 * Turns device input into integer codes raised through OnEvent. Update compares each frame's
 * accelerometer reading with the previous frame's and raises 3 on a sharp change. The pointer
 * callbacks registered on the object's EventTrigger raise 1, 4 or 5 for a touch.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SensorController : MonoBehaviour {

    EventTrigger trigger;
    RectTransform recttrans;
    private float new_x;
    private float old_x;
    private float d_x;

    private float new_y;
    private float old_y;
    private float d_y;

    private float new_z;
    private float old_z;
    private float d_z;

    private float SWIPEDISTANCE;
    private float SHAKEDISTANCE;

    private Vector2 touchBeginPosition = Vector2.zero;
    private Vector2 touchEndPosition = Vector2.zero;


    private bool isOneFinger;

    public event nowEvent OnEvent;
    public delegate void nowEvent(int type);

    void Awake() {
        trigger = this.transform.gameObject.GetComponent<EventTrigger>();
        recttrans = this.GetComponent<RectTransform>();
        //分辨率影响到触屏的最小像素距离
        SWIPEDISTANCE = Global.dp2px(10f);
        SHAKEDISTANCE = 1.5f;


        EventTrigger.Entry pointerDown = new EventTrigger.Entry();
        EventTrigger.Entry pointerUp = new EventTrigger.Entry();
        pointerDown.eventID = EventTriggerType.PointerDown;
        pointerUp.eventID = EventTriggerType.PointerUp;
        pointerDown.callback.AddListener(OnPointerDown);
        pointerUp.callback.AddListener(OnPointerUp);
        trigger.triggers.Add(pointerDown);
        trigger.triggers.Add(pointerUp);
    }
    void Update() {
        new_x = Input.acceleration.x;
        new_y = Input.acceleration.y;
        new_z = Input.acceleration.z;

        // Deltas are old minus new, so only a drop larger than SHAKEDISTANCE on one axis between
        // consecutive frames fires. For example, x going from 1.0 to -0.8 gives 1.8 and raises 3,
        // while the reverse gives -1.8 and raises nothing.
        d_x = old_x - new_x;
        d_y = old_y - new_y;
        d_z = old_z - new_z;

        old_x = new_x;
        old_y = new_y;
        old_z = new_z;

        if (d_x > SHAKEDISTANCE || d_y > SHAKEDISTANCE || d_z > SHAKEDISTANCE) {
            OnEvent(3);
        }

    }

    private void OnPointerDown(BaseEventData data) {
        // The finger count is sampled at press time and decides the event kind at release, even if
        // fingers are added or lifted in between.
        isOneFinger = Input.touchCount <= 1 ? true : false;
        touchBeginPosition = Input.GetTouch(0).position;
    }

    void OnPointerUp(BaseEventData data) {
        if (isOneFinger) {
            touchEndPosition = Input.GetTouch(0).position;
            Vector2 swipe = touchEndPosition - touchBeginPosition;

            //滑动距离小于阈值
            if (swipe.magnitude < SWIPEDISTANCE) {
                OnEvent(1);
            }
            //大于阈值
            else {
                OnEvent(4);

            }
        }

        //两指
        else {
            OnEvent(5);
        }
    }
}
