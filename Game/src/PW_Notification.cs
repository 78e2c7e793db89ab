/*
 * Shows a notification popup with a message and a relative age, and closes it on its own after 2
 * seconds. A close, whether from the timer, a broadcast or Choose, writes the result index into
 * the popup data and passes that data to the stored callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using LitJson;

public class PW_Notification : PopWindow
{


	public GameObject Container;

	public Text messagetext;

	public Text timetext;

	private string keyword;
	private JsonData popdata;


	public override void SetShow (JsonData data,PopCallback callback)
	{
		this.keyword = data ["keyword"].ToString ();
		this.popdata = data;

		Container.SetActive (true);
		used = true;
		messagetext.text = data ["message"].ToString ();

		// The thresholds below treat times as seconds.
		long times=(long)data["spacetime"]/10000000;
		string timestr = string.Empty;
		if (times < 10) {
			timestr="刚刚";
		}else if(times>=10&&times<60) {
			timestr=times+"秒钟前";
		}else if(times>=60&&times<600) {
			timestr=(times/60)+"分钟前";
		}else if(times>=600&&times<3600) {
			// Ages between 10 minutes and an hour are rounded down to tens of minutes: 1500 gives
			// 1500/600 = 2 and the text "2" followed by "0分钟前".
			timestr=(times/600)+"0分钟前";
		}else if(times>=3600&&times<86400) {
			int t=(int)(times/3600);
			timestr=t+"小时前";
		}else if(times>=86400) {
			int t=(int)(times/86400);
			timestr=t+"天前";
		}

		timetext.text = timestr;

		// The auto close calls the parameterless SetHide, which reports -1.
		StartCoroutine (AutoClose (2f));

		SetPopCallback (callback);
	}
	
	public override void SetHide ()
	{
		SetHide (-1);
	}

	public override void SetHide (int index)
	{
		// The used flag makes repeated hides report only once. State is reset before onPop runs,
		// so a callback that shows the window again is not undone afterwards.
		if (used) {
			Container.SetActive (false);
			used = false;
			popdata ["result"] = index;
			JsonData d = popdata;
			keyword = String.Empty;
			popdata = new JsonData ();
			onPop (d);
		}
	}

	public override void Choose (int index)
	{
		// Stopping coroutines cancels the pending auto close, so the chosen index is not followed
		// by a second hide.
		StopAllCoroutines ();
		SetHide (index);
	}

}
