/*
 * Writes message into Text components: Prepare fills each object in actionobjs at once, and the
 * DoAnimation coroutine sets it immediately when t is zero, otherwise once t seconds of frames
 * have passed.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[System.Serializable]
public class Action_Message : AnimateAction{
	public string message;

	public void Prepare(){
		for(int i=0;i<actionobjs.Length;i++){
			actionobjs[i].GetComponent<Text>().text = message;
		}
	}
	
	public IEnumerator DoAnimation(Text tt, float t){
		if(t.Equals(0f)){
			tt.text = message;
		}else{
			float at = 0;
			float v = Global.StringToUTF32(message).Length*1.0f/t;
			while(at<t){
				at+=Time.deltaTime;
				if(at>t){
					at = t;
					tt.text = message;
				}
				yield return null;
			}
		}
		yield return null;
	}
}
