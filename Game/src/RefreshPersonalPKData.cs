/*
 * Listens for "PKData" and shows the win percentage and the win and loss counts from "summary". It
 * then animates a clock pointer and fill in proportion to the win ratio. Click goes to the
 * challenger page.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class RefreshPersonalPKData : MonoBehaviour 
{
	public Text winpercentage;
	public Text losetext;
	public Text wintext;
	public GameObject MarkObj;
	public Image clockimg;
	public RectTransform pointer;

	string keyword = "PKData";

	void Awake()
	{
		BroadcastManager.GetInstance ().register (gameObject.name, keyword, SetData);
	}

	void OnDestroy()
	{
		BroadcastManager.GetInstance ().unregister (gameObject.name, keyword);
	}

	void SetData(JsonData data) 
	{
		float perofwin = 0;
		// A total of zero shows 0% and leaves the win ratio at 0, so the clock does not move.
		if ((int)data ["summary"] ["total"] == 0) {
			winpercentage.text = "0%";
		} else {
			// Integer division truncates: 2 wins out of 3 shows 66%, while the clock uses the
			// unrounded ratio 0.667.
			int per = ((int)data ["summary"] ["win"]) * 100 / (int)data ["summary"] ["total"];
			winpercentage.text = per + "%";
			perofwin = (int)data ["summary"] ["win"] * 1.0f / (int)data ["summary"] ["total"];
		}
		wintext.text = "胜利次数：" + data ["summary"] ["win"];
		losetext.text = "失败次数：" + data ["summary"] ["lose"];
		StartCoroutine (SetClockAnimation (perofwin));
	}

	public void Click()
	{
		SceneManager.GetInstance().ToChallengerPage();
	}

	IEnumerator SetClockAnimation(float perofwin)
	{
		// Each run restarts from 135° and a fill at angle 45, so repeated data resets the clock
		// rather than adding to it.
		pointer.eulerAngles = new Vector3 (0, 0, 135);
		clockimg.fillAmount = CalculateFillAmount (45);
		// The ratio becomes whole 5° steps, one per frame, up to 54 steps (270°). For example, a
		// ratio of 0.5 gives 27 steps of 135°, leaving the pointer at 0°.
		int target = Mathf.RoundToInt (perofwin * 54);
		int angle = target * 5;
		int offset = 0;
		while (offset < angle) {
			offset += 5;
			pointer.eulerAngles += new Vector3 (0, 0, -5);
			clockimg.fillAmount = CalculateFillAmount (45 + offset);
			yield return null;
		}
		yield return null;
	}

	float CalculateFillAmount(float angle)
	{
		// A quadratic in the angle: an angle of 45 gives about 0.098.
		return  2.35e-8f*angle*angle + 2.996e-3f*angle - 0.0372857f;
	}
}
