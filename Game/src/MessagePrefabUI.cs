/*
 * Base for chat list items: uioffset holds an item's unscrolled layout y. SetPos restores the
 * position from it, while Sliding moves the current position and leaves it unchanged.
 */
using UnityEngine;
using LitJson;
/// <summary>
/// 聊天消息的Prefab的父类
/// </summary>
public class MessagePrefabUI : MonoBehaviour {

	public float uiwidth;
	public float uiheight;
	public float uioffset;

	public RectTransform tran;

	//该函数为显示信息
	public virtual void SetShow(JsonData data, int line, int length){}

	public virtual void SetTime(string val){}

	//点击后各个Prefab的响应
	public virtual void OnClick(){}
	
	public void SetOffset(float val){
		
		uioffset = val;
	}
	
	public void SetPos(){
		
		tran.anchoredPosition = new Vector2(0, uioffset);
	}
	
	public void AddOffset(float val){
		
		uioffset += val;
	}
	
	public void Sliding(float val){
		
		tran.anchoredPosition = new Vector2(0, tran.anchoredPosition.y + val);
	}
}
