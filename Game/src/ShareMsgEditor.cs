/*
 * Copies edited text into the ShotSharePicture share message, if one exists.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class ShareMsgEditor : MonoBehaviour {
	
	public void EditorMessage(string msg)
	{
		if (FindObjectOfType<ShotSharePicture>()!=null)
		{
			FindObjectOfType<ShotSharePicture>().ShareMessage=msg;
		}
	}
}
