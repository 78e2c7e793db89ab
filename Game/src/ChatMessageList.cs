/*
 * Lays out chat messages and time labels in a bottom-anchored stack and scrolls it by drag, fling
 * and spring-back. RefreshInfo stacks a batch of older messages above the existing ones.
 * AddNewMessage puts one message at the bottom and pushes the rest up. Both methods grow maxuipos,
 * the total content height. Drags move every item through Sliding(float), which also keeps
 * slideoffset current; on release ExecuteSpeed coasts and ExecuteOffset springs back by the
 * overshoot CheckListIndex measures, firing load events when pulled far enough.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using LitJson;

/// <summary>
/// Chat message list.
/// </summary>
public class ChatMessageList : MonoBehaviour {

	public delegate void LoadForeMessage();
	public delegate void ClickEvent(int index);
	public delegate void DeleteEvent(int index);
	public event LoadForeMessage loadForeMessage;
	//聊天: 顶部下拉加载更早的消息, 底部上拉加载新消息
	public event LoadForeMessage loadOldMessage;
	public event LoadForeMessage loadNewMessage;
	public event ClickEvent OnClick;
	public event DeleteEvent OnDelete;
	
	private RectTransform tran;
	private EventTrigger ev;

	//消息时间Prefab
	public MessagePrefabUI msgtimeprefab;
	//发送消息框prefab
	public MessagePrefabUI sendmsgprefab;
	//接收消息框prefab
	public MessagePrefabUI receivemsgprefab;
	//刷新控件
	public GameObject refreshObj;
	/// <summary>
	/// Every created message and time item; Sliding(float) moves each one and DeleteChatUI destroys
	/// them.
	/// </summary>
	private List<MessagePrefabUI> MessagePrefabUIs = new List<MessagePrefabUI>();
	//可刷新
	public bool refreshable = true;
	/// <summary>
	/// Accumulated scroll with inverse sign: Sliding(+10) moves items up 10 and lowers this by 10.
	/// Zero is the unscrolled layout, negative is pushed up, positive is pulled down.
	/// </summary>
	private float slideoffset = 0f;
	private float minuipos = 0;
	/// <summary>
	/// Content height measured from the bottom edge; each new item is placed at this value and then
	/// grows it.
	/// </summary>
	private float maxuipos = 0;
	//滑动列表的长度(发生滑动的最小长度)
	private float panlength;
	//滑动的最小起点长度
	private Vector2 distance;
	//判定滑动的条件
	private bool judged;
	//回弹甩动 标识
	private bool adjusting;
	//正在回弹标识
	private bool backing;
	//正在滑动标识
	private bool sliding;
	//拖动速度最小阀值 
	private float minspeed = 500f;
	//按下的位置
	private Vector2 pressedpos;
	//消息列表
    private List<LitJson.JsonData> datalist = new List<LitJson.JsonData>();

	/// <summary>
	/// 列表是否处于静止状态
	/// </summary>
	public bool Stop{
		get{
			return !sliding && !adjusting && !backing;
		}
	}

	private void Awake(){

		tran = (RectTransform)transform;
		ev = GetComponent<EventTrigger>();
	}
	// Use this for initialization
	void Start () {
	
		Init();
	}

	void OnEnable(){

		if (refreshObj != null)
		{
			refreshObj.SetActive(refreshable);
			// Sets the control's anchored y to its own height and moves it first among siblings,
			// so messages added later draw over it.
			refreshObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, refreshObj.GetComponent<RectTransform>().rect.height);
			refreshObj.transform.SetAsFirstSibling();
		}
	}
	/// <summary>
	/// 初始化界面
	/// </summary>
	public void Init(){

		// A drag counts as scrolling rather than a click after 3% of the smaller side; a 1080x1920
		// rect gives 32.4.
		panlength = Mathf.Min(tran.rect.width, tran.rect.height) * 0.03f;
		
		InitTriggers();
	}
	/// <summary>
	/// 初始化事件触发
	/// </summary>
	private void InitTriggers(){

		EventTrigger.Entry evdrag = new EventTrigger.Entry();
        evdrag.eventID =  EventTriggerType.Drag;
		evdrag.callback.AddListener(Sliding);
		ev.triggers.Add(evdrag);

		EventTrigger.Entry evenddrag = new EventTrigger.Entry();
		evenddrag.eventID = EventTriggerType.EndDrag;
		evenddrag.callback.AddListener(EndSlide);
		ev.triggers.Add(evenddrag);
		
		EventTrigger.Entry evpress = new EventTrigger.Entry();
		evpress.eventID = EventTriggerType.PointerDown;
		evpress.callback.AddListener(Press);
		ev.triggers.Add(evpress);

		EventTrigger.Entry evup = new EventTrigger.Entry();
		evup.eventID = EventTriggerType.PointerUp;
		evup.callback.AddListener(ReleasePress);
		ev.triggers.Add(evup);
	}
	/// <summary>
	/// 刷新控件信息
	/// </summary>
	/// <param name="mslist"></param>
	public void RefreshInfo(List<LitJson.JsonData> mslist){

		// A previous batch shorter than the viewport was shifted up to hang from the top; that
		// shift is undone first so new items use the unshifted origin.
		if(datalist.Count > 0){
			//实际最大像素点小于视口像素时调整
			if(maxuipos < tran.rect.height){
				float offset = Mathf.Max(tran.rect.height - maxuipos, 0);
				Sliding(-offset);
			}
			maxuipos += Global.dp2px(21);
		}else{
			maxuipos += Global.dp2px(19);
		}
		// mslist is read newest first: each later item goes higher, and the gap is item i's time
		// minus item i+1's.
		datalist.AddRange(mslist.ToArray());
		for (int i = 0; i < mslist.Count; i++){
		
			CreatNewMessageUI(mslist[i]);
			if(i < mslist.Count-1)
			{
				// If the older neighbour is at least 600000000 time units earlier, a label for
				// message i goes 13dp above it with 30dp after; otherwise a 23dp gap. The last
				// message of a batch always gets a label.
				if((long)mslist[i]["time"] - (long)mslist[i+1]["time"] >= 600000000){
					maxuipos += Global.dp2px(13);
					CreatNewTimeUI(mslist[i]);
					maxuipos += Global.dp2px(30);
				}
				else
				{
					maxuipos += Global.dp2px(23);
				}
			}
			else{
				maxuipos += Global.dp2px(13);
				CreatNewTimeUI(mslist[i]);
			}
		}
		//实际最大视口位置小于视口高度时，调整最大视口高度
		if(maxuipos < tran.rect.height){
			float offset = Mathf.Max(tran.rect.height - maxuipos, 0);
			Sliding(offset);
		}
	}

	private void CreatNewMessageUI(LitJson.JsonData data){

		MessagePrefabUI msg = null;
		if (data["username"].Equals( LoginManager.GetInstance().user.username)){

			msg = Instantiate(sendmsgprefab) as MessagePrefabUI;
		}else{

			msg = Instantiate(receivemsgprefab) as MessagePrefabUI;
		}

		RectTransform tran1 = msg.GetComponent<RectTransform>();
		tran1.SetParent(tran, false);

		int charlength = Global.CalculateStringLength(data["message"].ToString());
		float width = tran.rect.width - Global.dp2px(176);
		// One 15dp row per wrapped line plus 30dp padding, wrapping to the width minus 176dp; 3
		// lines give 75dp.
		int linecount = Global.CalculateStringLines(data["message"].ToString(), Global.dp2px(15),width);
		float everyheight = linecount * Global.dp2px(15) + Global.dp2px(30);

		tran1.pivot = new Vector2(0.5f, 0);
		tran1.anchorMax = new Vector2(1, 0);
		tran1.anchorMin = Vector2.zero;
		tran1.offsetMax = new Vector2(0, everyheight);
		tran1.offsetMin = Vector2.zero;
		// Subtracting slideoffset lines the item up with the already scrolled ones; SetOffset
		// keeps the unscrolled position.
		tran1.anchoredPosition = new Vector3(0, maxuipos - slideoffset, 0);
		msg.SetShow(data, linecount, charlength);
		msg.SetOffset(maxuipos);
		maxuipos += everyheight;
		MessagePrefabUIs.Add(msg);
	}
	private void CreatNewTimeUI(LitJson.JsonData data){
		
		MessagePrefabUI msg = Instantiate(msgtimeprefab) as MessagePrefabUI;

		RectTransform tran1 = msg.GetComponent<RectTransform>();
		tran1.SetParent(tran, false);

		tran1.pivot = new Vector2(0.5f, 0);
		tran1.anchorMax = new Vector2(1, 0);
		tran1.anchorMin = Vector2.zero;
		tran1.offsetMax = new Vector2(0, Global.dp2px(20));
		tran1.offsetMin = Vector2.zero;
		tran1.anchoredPosition = new Vector3(0, maxuipos - slideoffset, 0);
		msg.SetTime(Global.ConvertTime((long)data["time"]));
		msg.SetOffset(maxuipos);
		maxuipos += Global.dp2px(20);
		maxuipos += Global.dp2px(9);
		MessagePrefabUIs.Add(msg);
	}
	/// <summary>
	/// 获取新数据
	/// </summary>
	/// <param name="data"></param>
	public void AddNewMessage(LitJson.JsonData data){

		if(datalist.Count > 0){
			//实际最大像素点小于视口像素时调整
			if(maxuipos < tran.rect.height){
				float offset = Mathf.Max(tran.rect.height - maxuipos, 0);
				Sliding(-offset);
			}
		}
		//时间距离顶部距离
		float mytimeheight = Global.dp2px(19);
		
		//把原来的对象保存起来
		List<MessagePrefabUI> templist = new List<MessagePrefabUI>();
		templist.AddRange(MessagePrefabUIs.ToArray());
		List<JsonData> dataList = new List<JsonData>();
		dataList.AddRange(datalist.ToArray());
		//生成新消息
		MessagePrefabUI msg = null;
		if (data["username"].Equals(LoginManager.GetInstance().user.username)){

			msg = Instantiate(sendmsgprefab) as MessagePrefabUI;
		}else{

			msg = Instantiate(receivemsgprefab) as MessagePrefabUI;
		}


		RectTransform tran1 = msg.GetComponent<RectTransform>();
		tran1.SetParent(tran, false);
		tran1.pivot = new Vector2(0.5f, 0);
		int charlength = Global.CalculateStringLength(data["message"].ToString());
		float width =  tran.rect.width - Global.dp2px(176);
		int linecount = Global.CalculateStringLines(data["message"].ToString(), Global.dp2px(15), width);
		float everyheight = linecount * Global.dp2px(15) + Global.dp2px(30);

		tran1.anchorMax = new Vector2(1, 0);
		tran1.anchorMin = Vector2.zero;
		tran1.offsetMax = new Vector2(0, everyheight);
		tran1.offsetMin = Vector2.zero;
		// No slideoffset here because the whole list is reset to its unscrolled layout below.
		tran1.anchoredPosition = new Vector3(0, mytimeheight, 0);
		msg.SetShow(data, linecount, charlength);
		msg.SetOffset(mytimeheight);
		mytimeheight += everyheight;

		MessagePrefabUIs.Clear();
		MessagePrefabUIs.Add(msg);
		//没有消息或与上一条消息间隔较长时显示时间
		if (datalist.Count < 1 || (long)data["time"] - (long)datalist[0]["time"] >= 60000){
			mytimeheight += Global.dp2px(13);
			//msg time
			MessagePrefabUI msg1 = Instantiate(msgtimeprefab) as MessagePrefabUI;
			
			RectTransform tran2 = msg1.GetComponent<RectTransform>();
			tran2.SetParent(tran, false);
			tran2.pivot = new Vector2(0.5f, 0);
			tran2.anchorMax = new Vector2(1, 0);
			tran2.anchorMin = Vector2.zero;
			tran2.offsetMax = new Vector2(0, Global.dp2px(20));
			tran2.offsetMin = Vector2.zero;
			tran2.anchoredPosition = new Vector3(0, mytimeheight, 0);
			msg1.SetTime(Global.ConvertTime((long)data["time"]));
			msg1.SetOffset(mytimeheight);
			mytimeheight += Global.dp2px(20);
			MessagePrefabUIs.Add(msg1);
		
			mytimeheight += Global.dp2px(11);
		}else
		{
			mytimeheight += Global.dp2px(4);
		}

		//把原来的对象整体上移并更新位置
		for (int i = 0; i < templist.Count; i++){
			
			// AddOffset moves the stored layout position and SetPos applies it, discarding any
			// scroll; slideoffset is zeroed to match.
			templist[i].AddOffset(mytimeheight);
			templist[i].SetPos();
		}
		slideoffset = 0;
		
		
		MessagePrefabUIs.AddRange(templist.ToArray());
		maxuipos += mytimeheight;
		datalist.Clear();
        datalist.Add(data);
        datalist.AddRange(dataList);
		if(maxuipos < tran.rect.height){
			float offset = Mathf.Max(tran.rect.height - maxuipos, 0);
			Sliding(offset);
		}
	}
	/// <summary>
	/// 按下时停止甩动
	/// </summary>
	/// <param name="data"></param>
	public void Press(BaseEventData data){
		
		if (backing)
		{
			return;
		}
		//如果正在调整  立即停止并恢复拖动状态
		if (adjusting){
			
			// Catching a fling stops it and marks the gesture as judged, so the next drag delta
			// scrolls without the threshold.
			StopAllCoroutines();
			judged = true;
		}
	}
	/// <summary>
	/// 释放按下
	/// </summary>
	/// <param name="data"></param>
	public void ReleasePress(BaseEventData data){
	}
	/// <summary>
	/// 滑动控制整体界面
	/// </summary>
	public void Sliding(BaseEventData data){


		if (backing){
			
			return;
		}
		
		//判定进入拖动
		if (judged)
		{
			float axis = 0;
			axis = ((PointerEventData)data).delta.y;
			// Outside the bounds a drag moves at half rate, giving a rubber-band feel.
			float backValue = CheckListIndex();
			//拥有弹簧物理效果
			if (!backValue.Equals(0))
			{
				axis *= 0.5f;
			}
			
			Sliding (axis);
			sliding = true;
		}
		else{

			//判定阀值是否超过规定距离
			distance += ((PointerEventData)data).delta;
			//超过阀值距离则进入滑动 否则判定为点击事件
			if (Mathf.Abs(distance.y) > panlength)
			{
				judged = true;
			}
		}
	}
	/// <summary>
	/// 滑动结束时检查是否需要甩动 
	/// </summary>
	public void EndSlide(BaseEventData data){
	   
		float beginy = 0;
		//拖动结束判断拖动速度 
		if (judged){
			beginy = ((PointerEventData)data).delta.y;
			// The last delta over frame time estimates release speed: 12px in 0.02s is 600 px/s.
			ApplySpeed((beginy / Time.deltaTime));
		}
		
	   sliding = false;
	   judged = false;
	   distance = Vector2.zero;
	}
		
	/// <summary>
	/// 排列滑动
	/// </summary>
	public void Sliding(float value){

		for (int i=0;i<MessagePrefabUIs.Count;i++){
		
			MessagePrefabUIs[i].Sliding(value);
		}

		// Opposite signs keep maxuipos - slideoffset at the visible top of the content.
		slideoffset -= value;
	}
	public void DoLoadForeMessage(){
		if (loadForeMessage != null)
		{
			loadForeMessage();
		}
		if (loadOldMessage != null)
		{
			loadOldMessage();
		}
	}
	/// <summary>
	/// 清空聊天界面: removes every message and time label and starts the layout again
	/// </summary>
	public void DeleteChatUI(){
		for (int i = 0; i < MessagePrefabUIs.Count; i++){
			Destroy(MessagePrefabUIs[i].gameObject);
		}
		MessagePrefabUIs.Clear();
		datalist.Clear();
		// With both zeroed, the next RefreshInfo lays out from the bottom as a first batch.
		slideoffset = 0;
		maxuipos = 0;
	}
	public void DoClick(int index){
		if (OnClick != null)
		{
			OnClick(index);
		}
	}
	public void DoDelete(int index){
		if (OnDelete != null)
		{
			OnDelete(index);
		}
	}
	/// <summary>
	/// 触发甩动：按滚动列表速度开始甩动过程
	/// </summary>
	public void ApplySpeed(float value){
	   
		StartCoroutine( ExecuteSpeed(value));
	}
		
	/// <summary>
	/// 正常滚动动画过渡效果 (参数：value 甩动速度 )
	/// </summary>
	private IEnumerator ExecuteSpeed(float speed){
		
		adjusting = true;
		
		float backValue = CheckListIndex();
		//如果位置未超出边界 回弹的距离返回为0
		if (backValue.Equals(0))
		{		//衰减甩动 直到速度减为0
			while( Mathf.Abs(speed) > 0)
			{			
					float offset = 0;	
					backValue = CheckListIndex();
					// Hitting a bound ends the coast, and this backValue then drives the
					// spring-back.
					if (!backValue.Equals(0f))
					{
						speed = 0;
					}
					//速度大于60 按比例衰减 小于60 每帧减去10
					else if (Mathf.Abs(speed) > 60){
						offset = speed * Time.deltaTime;
						
						Sliding (offset);
						//速度根据上一帧速度按比例衰减
						speed = Mathf.Lerp(speed, 0, 0.1f);
					}else{
						offset = speed * Time.deltaTime;
						
						Sliding (offset);
						//速度线性衰减
						speed = Mathf.MoveTowards(speed, 0, 10);
						
					}

				yield return null;
			}
		}
		
		//再对最终位置进行校正回弹
		if (!backValue.Equals(0f))
		{		
			yield return StartCoroutine( ExecuteOffset(backValue));
		}
		
		adjusting = false;
	}

	/// <summary>
	/// 回弹甩动过渡效果 (参数：value 偏移量)
	/// </summary>
	private IEnumerator ExecuteOffset(float value)
	{	
		backing = true;
		
		float myvalue = 0;
		float offset = 0;

		//检测滑动是否达到了需要加载的位置
		if(slideoffset + tran.rect.height - maxuipos >= refreshObj.GetComponent<RectTransform>().rect.height)
		{
			DoLoadForeMessage();
		}
		else if(-slideoffset - Mathf.Max(tran.rect.height - maxuipos, 0) >= refreshObj.GetComponent<RectTransform>().rect.height && loadNewMessage != null)
		{
			loadNewMessage();
		}
		
		while (Mathf.Abs(myvalue) < Mathf.Abs(value))
		{
			//每一帧不一样的速度滚动到它应该滚动到的位置
			yield return null;
			
			// Each frame covers 40% of what remains and snaps once a step is under 1px; value 100
			// moves 40, 24, 14.4 and so on.
			float curvalue = Mathf.Lerp(myvalue, value, 0.4f);
			
			offset = curvalue - myvalue;
			
			if (Mathf.Abs(offset) < 1f)
			{
				offset = value - myvalue;
			}

			myvalue += offset;
			
			Sliding (offset);
		}

		Sliding (0);
		backing = false;
	}
	
	/// <summary>
	/// 检测列表是否超出上下边界 如果超出则返回需要回弹的距离
	/// </summary>
	private float CheckListIndex(){
	
	   //最大项低于单页高度  校正
		if (maxuipos < tran.rect.height){
			
			float backValue = tran.rect.height - maxuipos;
			
			return backValue + slideoffset;
		}else{
			//最小项在范围外 校正
			if (slideoffset < 0){

				// Bottom pushed above the bottom edge; the negative value slides content back
				// down.
				return slideoffset;
			}
			// 最大项在范围外 校正
			if (slideoffset > 0){
				
				// Top pulled below the viewport top: height 1000, maxuipos 1500 and slideoffset
				// 600 return 100, which slides up 100.
				if(slideoffset + tran.rect.height > maxuipos){
					// 最大项的相对坐标-(范围限制 + 本身高度)
					return - maxuipos +  slideoffset + tran.rect.height;
				}
			}
		}
		//缓冲距离为0
		return 0f;
	}
}
