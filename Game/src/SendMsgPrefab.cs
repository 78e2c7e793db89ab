/*
 * Bubble for the logged-in user's own messages, filled the same way as the received one: message
 * text at 15dp and head image from userinfo headimguri.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
/// <summary>
/// 发送信息
/// </summary>
public class SendMsgPrefab : MessagePrefabUI {

	public Text msg;
	public PictureFromUrl headpic;
	public RectTransform textboxtr;
	public RectTransform textholdertr;
	public RectTransform textholdertr2;
	public RectTransform texttr;
	
	
	public override void SetShow(JsonData data, int line, int length)
	{	
		msg.fontSize = (int)Global.dp2px(15);
		msg.text = data["message"].ToString();
		headpic.SetPicture(data["userinfo"]["headimguri"].ToString());
	}
	public override void SetTime(string val)
	{
	}
	public override void OnClick(){
	}
}
