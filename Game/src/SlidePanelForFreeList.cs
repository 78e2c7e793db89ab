using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using LitJson;

/// <summary>
/// Scrolling list of recycled FreeItemUI rows (instances of itemprefab, enough to cover the panel plus one).
/// A row that scrolls out at one end wraps to the other and shows the entry one row-count further
/// (ChangeText). Pulling a row size past the first or last entry raises OnSlideTop / OnSlideBottom; a drag
/// across a row swipes it open, and a tap on the part it uncovers deletes its entry (OnDelete; with
/// judgetodelete the caller answers in dodelete: 1 deletes, anything else closes the row). A plain tap
/// raises OnClick with the entry's index.
/// </summary>
public class SlidePanelForFreeList : MonoBehaviour {

	public delegate void ClickEvent(int index);
	public delegate void DeleteEvent(int index);
	public delegate void SlideEvent();
	public event ClickEvent OnClick;
	public event DeleteEvent OnDelete;
	public event SlideEvent OnSlideTop;
	public event SlideEvent OnSlideBottom;

	public FreeItemUI itemprefab;
	public bool horizontal;
	//删除前等待确认 (dodelete: -1 等待, 1 删除)
	public bool judgetodelete;
	public int dodelete;
	//没有行在滑开时才可滑开另一行
	public bool CanOperate = true;
	//有行接住了这次拖动
	public bool Catch;

	private List<FreeItemUI> itemuis;
	private List<JsonData> datalist = new List<JsonData>();
	private RectTransform tran;
	//行的高度(横向为宽度)
	private float size;
	//已滚过的距离 (0 为第一项在顶部)
	private float slideoffset;
	private float panlength;
	private Vector2 distance;
	private bool judged;
	private bool swiping;
	private FreeItemUI pressitem;
	private FreeItemUI openitem;
	private Coroutine moving;

	public Vector2 TopPos {
		get { return new Vector2(-size, size); }
	}

	public Vector2 BottomPos {
		get { return new Vector2(itemuis.Count * size, -itemuis.Count * size); }
	}

	void Awake(){
		tran = (RectTransform)transform;
		EventTrigger ev = GetComponent<EventTrigger>();
		if (ev == null) ev = gameObject.AddComponent<EventTrigger>();
		AddTrigger(ev, EventTriggerType.PointerDown, Press);
		AddTrigger(ev, EventTriggerType.Drag, Sliding);
		AddTrigger(ev, EventTriggerType.EndDrag, EndSlide);
		AddTrigger(ev, EventTriggerType.PointerClick, Click);
	}

	void Start(){
		Init();
	}

	private void AddTrigger(EventTrigger ev, EventTriggerType id, UnityEngine.Events.UnityAction<BaseEventData> call){
		EventTrigger.Entry entry = new EventTrigger.Entry();
		entry.eventID = id;
		entry.callback.AddListener(call);
		ev.triggers.Add(entry);
	}

	/// <summary>
	/// 生成行: row i starts at i row sizes from the top (left) edge and shows entry i.
	/// </summary>
	private void Init(){
		if (itemuis != null) return;
		Rect r = ((RectTransform)itemprefab.transform).rect;
		size = horizontal ? r.width : r.height;
		float length = horizontal ? tran.rect.width : tran.rect.height;
		panlength = Mathf.Min(tran.rect.width, tran.rect.height) * 0.03f;
		itemuis = new List<FreeItemUI>();
		for (int i = 0; i < Mathf.CeilToInt(length / size) + 1; i++){
			FreeItemUI item = Instantiate(itemprefab);
			item.gameObject.SetActive(true);
			RectTransform rt = (RectTransform)item.transform;
			rt.SetParent(tran, false);
			rt.anchorMin = horizontal ? Vector2.zero : new Vector2(0, 1);
			rt.anchorMax = horizontal ? new Vector2(0, 1) : Vector2.one;
			rt.pivot = horizontal ? new Vector2(0, 0.5f) : new Vector2(0.5f, 1);
			rt.sizeDelta = horizontal ? new Vector2(size, 0) : new Vector2(0, size);
			item.Group = this;
			item.Horizontal = horizontal;
			itemuis.Add(item);
		}
		OriginalUIs();
	}

	public void RefreshInfo(List<JsonData> list){
		Init();
		datalist = new List<JsonData>(list);
		RefreshItems();
	}

	private void RefreshItems(){
		foreach (FreeItemUI item in itemuis){
			ChangeText(item, 0);
		}
	}

	/// <summary>
	/// Shows entry ListIndex + dir * (row count) on the row, or an empty row past either end.
	/// </summary>
	public void ChangeText(FreeItemUI item, int index){
		int i = item.ListIndex + index * itemuis.Count;
		item.SetData(i >= 0 && i < datalist.Count ? datalist[i] : null, i);
		item.ListIndex = i;
	}

	/// <summary>
	/// Empties the list and puts the rows back where they started.
	/// </summary>
	public void OriginalUIs(){
		Init();
		if (moving != null) StopCoroutine(moving);
		datalist.Clear();
		slideoffset = 0;
		for (int i = 0; i < itemuis.Count; i++){
			if (itemuis[i].Dealing) itemuis[i].BackToOriginalPosImmediately();
			((RectTransform)itemuis[i].transform).anchoredPosition = horizontal ? new Vector2(i * size, 0) : new Vector2(0, -i * size);
			itemuis[i].ListIndex = i;
		}
		openitem = null;
		CanOperate = true;
		RefreshItems();
	}

	/// <summary>
	/// How far the list is past its first (negative) or last (positive) entry.
	/// </summary>
	private float Over(){
		float max = Mathf.Max(0, datalist.Count * size - (horizontal ? tran.rect.width : tran.rect.height));
		if (slideoffset < 0) return slideoffset;
		if (slideoffset > max) return slideoffset - max;
		return 0f;
	}

	/// <summary>
	/// 超出边界时回弹
	/// </summary>
	public void CheckOverState(){
		float over = Over();
		if (!over.Equals(0f)){
			if (moving != null) StopCoroutine(moving);
			moving = StartCoroutine(ExecuteOffset(-over));
		}
	}

	/// <summary>
	/// Scrolls the rows forward by value (up, or left when horizontal), in steps of at most half a row so
	/// that each row wraps in time.
	/// </summary>
	public void Sliding(float value){
		Init();
		while (!value.Equals(0f)){
			float step = Mathf.Clamp(value, -size / 2, size / 2);
			value -= step;
			slideoffset += step;
			foreach (FreeItemUI item in itemuis){
				item.SetOffset(horizontal ? -step : step);
			}
		}
	}

	private float Axis(Vector2 v){
		return horizontal ? -v.x : v.y;
	}

	private float Cross(Vector2 v){
		return horizontal ? v.y : v.x;
	}

	private FreeItemUI ItemAt(BaseEventData data, out Vector2 local){
		local = Vector2.zero;
		foreach (FreeItemUI item in itemuis){
			RectTransform rt = (RectTransform)item.transform;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, ((PointerEventData)data).position, null, out local);
			if (rt.rect.Contains(local)) return item;
		}
		return null;
	}

	public void Press(BaseEventData data){
		Vector2 local;
		pressitem = ItemAt(data, out local);
		//按下时停止甩动
		if (moving != null && Over().Equals(0f)){
			StopCoroutine(moving);
		}
	}

	public void Sliding(BaseEventData data){
		Vector2 delta = ((PointerEventData)data).delta;
		if (!judged){
			distance += delta;
			if (distance.magnitude <= panlength) return;
			judged = true;
			// 横向拖动滑开按下的行，否则滚动列表
			swiping = pressitem != null && CanOperate && Mathf.Abs(Cross(distance)) > Mathf.Abs(Axis(distance));
			if (!swiping) CloseOpenItem();
			delta = distance;
		}
		if (swiping){
			pressitem.OperateUI(Cross(delta));
		} else {
			float value = Axis(delta);
			//超出边界时阻尼减半
			if (!Over().Equals(0f)) value *= 0.5f;
			Sliding(value);
		}
	}

	public void EndSlide(BaseEventData data){
		float speed = Time.deltaTime > 0 ? 1f / Time.deltaTime : 0;
		if (Catch){
			pressitem.RecoverPos(Cross(((PointerEventData)data).delta) * speed);
			openitem = pressitem;
			Catch = false;
		} else if (judged && !swiping){
			float over = Over();
			if (over < -size && OnSlideTop != null) OnSlideTop();
			if (over > size && OnSlideBottom != null) OnSlideBottom();
			//已超出边界时直接回弹: a fling started there ends at once and would leave moving on itself, not on its spring
			if (over.Equals(0f)) moving = StartCoroutine(ExecuteSpeed(Axis(((PointerEventData)data).delta) * speed));
			else CheckOverState();
		}
		judged = false;
		swiping = false;
		distance = Vector2.zero;
	}

	/// <summary>
	/// A tap: on the uncovered part of the open row it deletes that entry, elsewhere it closes the open
	/// row; with no row open it clicks the entry under it.
	/// </summary>
	public void Click(BaseEventData data){
		if (judged) return;
		Vector2 local;
		FreeItemUI item = ItemAt(data, out local);
		if (openitem != null && openitem.Dealing){
			Rect r = ((RectTransform)openitem.transform).rect;
			if (item == openitem && (horizontal ? local.y < r.yMin + r.width : local.x > r.xMax - r.height)){
				StartCoroutine(DeleteItem(openitem));
			} else {
				CloseOpenItem();
			}
			return;
		}
		if (item != null && item.ListIndex >= 0 && item.ListIndex < datalist.Count && OnClick != null){
			OnClick(item.ListIndex);
		}
	}

	private void CloseOpenItem(){
		if (openitem != null && openitem.Dealing) openitem.BackToOriginalPosImmediately();
		openitem = null;
		CanOperate = true;
	}

	private IEnumerator DeleteItem(FreeItemUI item){
		int index = item.ListIndex;
		dodelete = judgetodelete ? -1 : 1;
		if (OnDelete != null) OnDelete(index);
		while (dodelete == -1){
			yield return null;
		}
		CloseOpenItem();
		if (dodelete == 1 && index < datalist.Count){
			datalist.RemoveAt(index);
			RefreshItems();
			CheckOverState();
		}
	}

	/// <summary>
	/// 甩动: the speed falls by a tenth each frame until it is small or the list passes an end, then the
	/// list springs back inside.
	/// </summary>
	private IEnumerator ExecuteSpeed(float speed){
		while (Mathf.Abs(speed) > 60 && Over().Equals(0f)){
			Sliding(speed * Time.deltaTime);
			speed = Mathf.Lerp(speed, 0, 0.1f);
			yield return null;
		}
		moving = null;
		CheckOverState();
	}

	/// <summary>
	/// 回弹: each frame covers 40% of the rest, the last step under one unit at once.
	/// </summary>
	private IEnumerator ExecuteOffset(float value){
		float done = 0;
		while (Mathf.Abs(done) < Mathf.Abs(value)){
			yield return null;
			float offset = Mathf.Lerp(done, value, 0.4f) - done;
			if (Mathf.Abs(offset) < 1f) offset = value - done;
			done += offset;
			Sliding(offset);
		}
	}
}
