/*
 * Bubble for messages from other users: SetShow writes the message text at a 15dp font and loads
 * the head image from the userinfo headimguri field.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
/// <summary>
/// 接受到的消息
/// </summary>
public class ReceiveMsgPrefab : MessagePrefabUI {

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
