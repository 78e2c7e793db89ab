/*
 * Turns pointer presses and releases on a UI element into one gesture event: a flick up, down,
 * left or right, or a click. Drag and end-drag events pass straight through to subscribers. Awake
 * registers the handlers with the required EventTrigger; OnPointerDown records the first touch's
 * start position, and OnPointerUp compares the release position with it and raises at most one
 * event.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(EventTrigger))]
public class InputGesture : MonoBehaviour
{
	public delegate void GestureActionHandler ();
	public event GestureActionHandler OnFlickUp;
	public event GestureActionHandler OnFlickDown;
	public event GestureActionHandler OnFlickRight;
	public event GestureActionHandler OnFlickLeft;
	public event GestureActionHandler OnFlickClick;

	public delegate void DragActionHandler (BaseEventData data);
	public event DragActionHandler OnFlickDrag;
	public event DragActionHandler OnFlickDragEnd;

	public enum GestureType{
		Unknown = 0,    //default
		FlickUp = 1,    //flick user's finger on screen up
		FlickDown = 2,  //flick user's finger on screen down
		FlickRight = 3, //flick user's finger on screen right
		FlickLeft = 4,
		FlickClick=5

	}
	private GestureType gt;
	private RectTransform recttrans;



	Vector3 mouseBeginPosition = Vector3.zero;
	Vector3 mouseEndPosition = Vector3.zero;

	Vector2 touchBeginPosition = Vector2.zero;
	Vector2 touchEndPosition = Vector2.zero;
	private EventTrigger trigger;
	/// <summary>
	/// The minimum travel for a flick, taken from Global.dp2px(15) so the threshold follows screen
	/// density.
	/// </summary>
	private float SLIDEDISTANCE;
	#region UnityFunction
	void Awake()
	{
		recttrans = GetComponent <RectTransform> ();
		SLIDEDISTANCE=Global.dp2px(15);
		trigger=this.transform.gameObject.GetComponent<EventTrigger>();
		EventTrigger.Entry entryDown=new EventTrigger.Entry();
		EventTrigger.Entry entryUp=new EventTrigger.Entry();
		EventTrigger.Entry entryDrag=new EventTrigger.Entry();
		EventTrigger.Entry entryEndDrag=new EventTrigger.Entry();

		entryDown.eventID=EventTriggerType.PointerDown;
		entryUp.eventID=EventTriggerType.PointerUp;
		entryDrag.eventID=EventTriggerType.Drag;
		entryEndDrag.eventID=EventTriggerType.EndDrag;

		entryDown.callback.AddListener(OnPointerDown);
		entryUp.callback.AddListener(OnPointerUp);
		entryDrag.callback.AddListener(OnDrag);
		entryEndDrag.callback.AddListener(EndDrag);

		trigger.triggers.Add(entryDown);
		trigger.triggers.Add(entryUp);
		trigger.triggers.Add(entryDrag);
		trigger.triggers.Add(entryEndDrag);
	}

	void Update()
	{
	}
	#endregion
	void OnDrag(BaseEventData data)
	{
		if (OnFlickDrag != null)
		{
			OnFlickDrag(data);
		}
	}

	void EndDrag(BaseEventData data)
	{
		if (OnFlickDragEnd != null)
		{
			OnFlickDragEnd(data);
		}
	}

	void OnPointerDown(BaseEventData data)
	{
		// Positions come from the first touch, Input.GetTouch(0), not from the event data.
		touchBeginPosition = Input.GetTouch(0).position;
	}

	void OnPointerUp(BaseEventData data)
	{
		touchEndPosition = Input.GetTouch(0).position;
		gt = GestureType.Unknown;
		// Only releases whose screen y is at or below the element's rect height are classified;
		// any release higher up stays Unknown, so the switch raises nothing.
		if(touchEndPosition.y<=recttrans.rect.height)
		{
			// The delta is classified against the larger of its two axes, and that axis must move
			// more than SLIDEDISTANCE. For example, with a threshold of 30, a delta of (-40, 10)
			// becomes FlickLeft and (5, 8) stays FlickClick. If both axes move the same amount, it
			// also stays a click, since both comparisons are strict.
			Vector2 touchDelta =Input.GetTouch(0).position - touchBeginPosition;
			gt = GestureType.FlickClick;
			if(Mathf.Abs(touchDelta.x) > Mathf.Abs(touchDelta.y) && Mathf.Abs(touchDelta.x) > SLIDEDISTANCE)
			{
				if(touchDelta.x < 0)
				{
					gt = GestureType.FlickLeft;
				}
			}
			if(Mathf.Abs(touchDelta.x) > Mathf.Abs(touchDelta.y) && Mathf.Abs(touchDelta.x) > SLIDEDISTANCE)
			{
				if(touchDelta.x > 0)
				{
					gt = GestureType.FlickRight;
				}
			}
			if(Mathf.Abs(touchDelta.x) < Mathf.Abs(touchDelta.y) && Mathf.Abs(touchDelta.y) > SLIDEDISTANCE)
			{
				if(touchDelta.y < 0)
				{
					gt = GestureType.FlickDown;
				}
			}
			if(Mathf.Abs(touchDelta.x) < Mathf.Abs(touchDelta.y) && Mathf.Abs(touchDelta.y) > SLIDEDISTANCE)
			{
				if(touchDelta.y > 0)
				{
					gt = GestureType.FlickUp;
				}
			}
		}
		// Each gesture raises only its own event, and only when it has subscribers.
		switch (gt)
		{
		case GestureType.FlickUp:
			if (OnFlickUp != null)
			{
				OnFlickUp ();
			}
			break;
		case GestureType.FlickDown:
			if (OnFlickDown != null)
			{
				OnFlickDown ();
			}
			break;
		case GestureType.FlickRight:
			if (OnFlickRight != null)
			{
				OnFlickRight ();
			}
			break;
		case GestureType.FlickLeft:
			if (OnFlickLeft != null)
			{
				OnFlickLeft ();
			}
			break;
		case GestureType.FlickClick:
			if(OnFlickClick != null)
			{
				OnFlickClick();
			}
			break;
		}
	}
}
