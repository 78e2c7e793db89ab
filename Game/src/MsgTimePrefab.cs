/*
 * Time label item: only SetTime does work, writing the time text at a 12dp font size.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
/// <summary>
/// 消息时间篇
/// </summary>
public class MsgTimePrefab : MessagePrefabUI {

	public Text msgtime;

	public override void SetShow(JsonData data, int line, int length)
	{
	}
	public override void SetTime(string val)
	{
		
		msgtime.fontSize = (int)Global.dp2px(12);
		msgtime.text = val;
	}
	public override void OnClick(){
	}
}
