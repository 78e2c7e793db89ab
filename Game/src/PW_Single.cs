/*
 * Popup with a message and a single button. Every close reports result 1 to the callback, whether
 * it comes from the button or from a HidePopWin broadcast.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using LitJson;

public class PW_Single : PopWindow
{
	
	public GameObject Container;
	
	public Text messagetext;

	public Text positive;
	
	private string keyword;
	private JsonData popdata;
	
	
	public override void SetShow (JsonData data,PopCallback callback)
	{
		this.keyword = data ["keyword"].ToString ();
		this.popdata = data;
		
		Container.SetActive (true);
		used = true;
		messagetext.text = data ["message"].ToString ();
		positive.text = data ["positive"].ToString ();
		
		SetPopCallback (callback);
	}
	
	public override void SetHide ()
	{
		// The used flag stops a second hide from calling back twice. State is cleared before
		// onPop, so the callback may show the window again.
		if (used) {
			Container.SetActive (false);
			used = false;
			popdata ["result"] = 1;
			JsonData d = popdata;
			keyword = String.Empty;
			popdata = new JsonData ();
			onPop (d);
		}
	}

	public override void Choose ()
	{
		StopAllCoroutines ();
		SetHide ();
	}
	
}
