/*
 * Shows the conversation title: each ChatTitle broadcast writes the payload's title field into
 * mytext, and the handler is unregistered on destroy.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class ChatTitle : MonoBehaviour 
{

	public Text mytext;
	
	void OnDestroy()
	{
		BroadcastManager.GetInstance ().unregister ("ChatTitle", "ChatTitle");
	}

	void Awake()
	{
		BroadcastManager.GetInstance ().register ("ChatTitle", "ChatTitle", ChangeTitle);
	}
	
	private void ChangeTitle(JsonData data)
	{
		mytext.text = data ["title"].ToString ();
	}
	
}
