// Engine stand-in: Unity's UI controls, events and event triggers. The controls hold the state the scripts
// set and read; a tap is the host invoking Button.onClick or an EventTrigger's entries.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events {
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase { }

	[Serializable]
	public class UnityEvent : UnityEventBase {
		[NonSerialized] List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void RemoveListener(UnityAction call) { calls.Remove(call); }
		/// <summary>
		/// Calls only the listeners added with AddListener, on a copy of the list; Unity's
		/// UnityEvent also calls the persistent listeners set up in the Inspector, which this stub
		/// does not hold.
		/// </summary>
		public void Invoke() { foreach (UnityAction c in calls.ToArray()) c(); }
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase {
		[NonSerialized] List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> c in calls.ToArray()) c(arg0); }
	}
}

namespace UnityEngine.EventSystems {
	public class UIBehaviour : MonoBehaviour { }

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }

	public class BaseEventData { }
	public class PointerEventData : BaseEventData {
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public Camera pressEventCamera { get; set; }
	}

	public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected, Select, Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel }

	/// <summary>
	/// Implements none of the event-system handler interfaces and has only six of the pointer and
	/// drag methods; Unity's EventTrigger implements them all (exit, drop, scroll, select, submit
	/// and the rest), so code that looks it up through those interfaces finds nothing here.
	/// </summary>
	public class EventTrigger : MonoBehaviour {
		[Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }
		[Serializable]
		public class Entry {
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}
		List<Entry> m_Delegates = new List<Entry>();
		public List<Entry> triggers { get { return m_Delegates; } set { m_Delegates = value; } }

		/// <summary>Runs the entries for the event, as the event system does when the pointer acts on the object.</summary>
		public void Execute(EventTriggerType id, BaseEventData eventData) {
			foreach (Entry e in m_Delegates.ToArray()) if (e.eventID == id && e.callback != null) e.callback.Invoke(eventData);
		}
		public void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
		public void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
		public void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
		public void OnPointerEnter(PointerEventData eventData) { Execute(EventTriggerType.PointerEnter, eventData); }
		public void OnDrag(PointerEventData eventData) { Execute(EventTriggerType.Drag, eventData); }
		public void OnEndDrag(PointerEventData eventData) { Execute(EventTriggerType.EndDrag, eventData); }
	}
}

namespace UnityEngine.UI {
	public class CanvasRenderer {
		float alpha = 1f;
		public float GetAlpha() { return alpha; }
		public void SetAlpha(float value) { alpha = value; }
	}

	[RequireComponent(typeof(RectTransform))]
	public class Graphic : UIBehaviour {
		[SerializeField] Color m_Color = Color.white;
		[NonSerialized] int fade;
		public CanvasRenderer canvasRenderer = new CanvasRenderer();
		public Color color { get { return m_Color; } set { m_Color = value; } }
		public bool raycastTarget { get; set; } = true;
		public RectTransform rectTransform { get { return (RectTransform)transform; } }

		/// <summary>Fades the renderer's alpha to the target over the duration (scaled time unless ignoreTimeScale).</summary>
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) {
			int id = ++fade;
			float from = canvasRenderer.GetAlpha(), elapsed = 0f;
			if (duration <= 0f) { canvasRenderer.SetAlpha(alpha); return; }
			PlayerLoop.AddTicker(() => {
				if (id != fade || destroyed) return false;
				elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
				canvasRenderer.SetAlpha(Mathf.Lerp(from, alpha, elapsed / duration));
				return elapsed < duration;
			});
		}
	}
	public class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic {
		public enum Type { Simple, Sliced, Tiled, Filled }
		public Sprite sprite { get; set; }
		public float fillAmount { get; set; } = 1f;
		public bool preserveAspect { get; set; }
		public Type type { get; set; }
	}
	public class RawImage : MaskableGraphic {
		public Texture texture { get; set; }
		public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
	}
	public class Text : MaskableGraphic {
		public string text { get; set; } = string.Empty;
		public int fontSize { get; set; } = 14;
		public HorizontalWrapMode horizontalOverflow { get; set; }
	}

	public struct SpriteState {
		public Sprite highlightedSprite { get; set; }
		public Sprite pressedSprite { get; set; }
		public Sprite disabledSprite { get; set; }
	}
	[RequireComponent(typeof(RectTransform))]
	public class Selectable : UIBehaviour {
		public bool interactable { get; set; } = true;
		public SpriteState spriteState { get; set; }
		public Graphic targetGraphic { get; set; }
		/// <summary>
		/// Falls back to the object's own Image when targetGraphic is not one; Unity's
		/// Selectable.image returns only targetGraphic as an Image, and null otherwise.
		/// </summary>
		public Image image { get { return targetGraphic as Image ?? GetComponent<Image>(); } set { targetGraphic = value; } }
	}
	public class Button : Selectable {
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
		/// <summary>A tap on the button, as the event system delivers it.</summary>
		public void Click() { if (interactable && isActiveAndEnabled) m_OnClick.Invoke(); }
	}
	public class InputField : Selectable {
		public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
		public string text { get; set; } = string.Empty;
		public ContentType contentType { get; set; }
	}
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour {
		public bool vertical { get; set; } = true;
		public bool horizontal { get; set; } = true;
		public RectTransform content { get; set; }
	}
	[RequireComponent(typeof(RectTransform))]
	public class Mask : UIBehaviour { }

	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour {
		public RectOffset padding { get; set; } = new RectOffset();
	}
	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup {
		public float spacing { get; set; }
	}
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class GridLayoutGroup : LayoutGroup {
		public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
		public Vector2 spacing { get; set; }
		public int constraintCount { get; set; } = 2;
	}

	[RequireComponent(typeof(RectTransform))]
	public class AspectRatioFitter : UIBehaviour {
		public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }
		public AspectMode aspectMode { get; set; }
		public float aspectRatio { get; set; } = 1f;
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		public static void LoadScene(string sceneName) { Application.LoadLevel(sceneName); }
	}
}
