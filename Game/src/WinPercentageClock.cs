/*
 * Shows a win-rate gauge. Awake subscribes to two broadcast keys: "PKData" fills in the win and
 * loss counts and animates a pointer and a fill image to the win rate. "PKChallengeCount" shows or
 * hides a marker depending on whether the count differs from the one stored in PlayerPrefs. Start
 * fits the object into a centred square and lays out each child with anchors measured against a
 * 304-unit design square.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using LitJson;

public class WinPercentageClock : MonoBehaviour
{

	private float alength;

	private RectTransform tran;
	private RectTransform partran;

	public RectTransform clockbg;
	public RectTransform clocklight;
	public RectTransform clockpointer;
	public RectTransform winper;
	public RectTransform weektext;
	public RectTransform winnumtext;
	public RectTransform losenumtext;
	public RectTransform button;

	public Text buttontext;


	public Image clockimg;
	public Text winpercentage;
	public Text losetext;
	public Text wintext;
	public RectTransform line;
	public GameObject MarkObj;
	/// <summary>
	/// Last count received by SetPoint; Click saves it.
	/// </summary>
	int challengercount;
	string keyword = "PKData";
	string keyword2 = "PKChallengeCount";

	void Awake ()
	{
		BroadcastManager.GetInstance ().register (this.name, keyword, SetData);
		BroadcastManager.GetInstance ().register (this.name, keyword2, SetPoint);
	}

	void OnDestroy ()
	{
		BroadcastManager.GetInstance ().unregister (this.name, keyword);
		BroadcastManager.GetInstance ().unregister (this.name, keyword2);
	}

	// Use this for initialization
	void Start ()
	{
		partran = transform.parent.GetComponent<RectTransform> ();
		alength = Mathf.Min (partran.rect.width, partran.rect.height);
		tran = GetComponent<RectTransform> ();
		alength = alength * .9f;
		// These anchors place a square of side alength in the middle of the parent: a 400 × 300
		// parent gives alength 270 and anchors from (0.1625, 0.05) to (0.8375, 0.95). A zero
		// sizeDelta makes the rect match the anchors exactly.
		tran.anchorMin = new Vector2 ((partran.rect.width / 2 - alength / 2) / partran.rect.width, (partran.rect.height / 2 - alength / 2) / partran.rect.height);
		tran.anchorMax = new Vector2 ((partran.rect.width / 2 + alength / 2) / partran.rect.width, (partran.rect.height / 2 + alength / 2) / partran.rect.height);
		tran.anchoredPosition = Vector2.zero;
		tran.localScale = Vector3.one;
		tran.sizeDelta = Vector2.zero;

		DrawMyClock ();
	}

	void DrawMyClock ()
	{
		// adjust scales font sizes to the actual gauge: a side equal to 304 dp gives 1, and half
		// that gives 0.5.
		float adjust = alength / Global.dp2px (304f);

		int smalltextsize = (int)(Global.dp2px (14f) * adjust);
		clockpointer.anchorMax = Vector2.one;
		clockpointer.anchorMin = Vector2.zero;
		clockpointer.anchoredPosition = Vector2.zero;
		clockpointer.localScale = Vector3.one;
		clockpointer.sizeDelta = Vector2.zero;
		clockpointer.GetComponent<Image> ().sprite = Global.LoadSprite ("Textures/bgpointer");

		// The background and the light both cover the central 271/304 of the square.
		float allanchor = 271f / 304;
		clockbg.anchorMax = new Vector2 (.5f + allanchor / 2, .5f + allanchor / 2);
		clockbg.anchorMin = new Vector2 (.5f - allanchor / 2, .5f - allanchor / 2);
		clockbg.anchoredPosition = Vector2.zero;
		clockbg.localScale = Vector3.one;
		clockbg.sizeDelta = Vector2.zero;
		clockbg.GetComponent<Image> ().sprite = Global.LoadSprite ("Textures/bgclock");

		clocklight.anchorMax = new Vector2 (.5f + allanchor / 2, .5f + allanchor / 2);
		clocklight.anchorMin = new Vector2 (.5f - allanchor / 2, .5f - allanchor / 2);
		clocklight.anchoredPosition = Vector2.zero;
		clocklight.localScale = Vector3.one;
		clocklight.sizeDelta = Vector2.zero;
		clocklight.GetComponent<Image> ().sprite = Global.LoadSprite ("Textures/bgclock");

		float smallanchor = 17f / 304;
		winper.anchorMax = new Vector2 (1f, smallanchor + .7f);
		winper.anchorMin = new Vector2 (0f, smallanchor + .3f);
		winper.anchoredPosition = Vector2.zero;
		winper.localScale = Vector3.one;
		winper.sizeDelta = Vector2.zero;
		winper.GetComponent<Text> ().fontSize = (int)(Global.dp2px (45f) * adjust);

		float smallanchor2 = 58f / 304;
		weektext.anchorMax = new Vector2 (1f, smallanchor2 + .7f);
		weektext.anchorMin = new Vector2 (0f, smallanchor2 + .3f);
		weektext.anchoredPosition = Vector2.zero;
		weektext.localScale = Vector3.one;
		weektext.sizeDelta = Vector2.zero;
		weektext.GetComponent<Text> ().fontSize = smalltextsize;

		float smallanchor3 = 47f / 304;
		float hlen = 100f / 304;
		// The win count takes the left box and the loss count the right one, each 100/304 wide and
		// centred 47/304 below the middle, with a 1 dp line between them.
		winnumtext.anchorMax = new Vector2 (.5f, .6f - smallanchor3);
		winnumtext.anchorMin = new Vector2 (.5f - hlen, .4f - smallanchor3);
		winnumtext.anchoredPosition = Vector2.zero;
		winnumtext.localScale = Vector3.one;
		winnumtext.sizeDelta = Vector2.zero;
		winnumtext.GetComponent<Text> ().fontSize = smalltextsize;

		losenumtext.anchorMax = new Vector2 (.5f + hlen, .6f - smallanchor3);
		losenumtext.anchorMin = new Vector2 (.5f, .4f - smallanchor3);
		losenumtext.anchoredPosition = Vector2.zero;
		losenumtext.localScale = Vector3.one;
		losenumtext.sizeDelta = Vector2.zero;
		losenumtext.GetComponent<Text> ().fontSize = smalltextsize;

		line.anchorMax = new Vector2 (.5f, .5f - smallanchor3 + smallanchor / 2);
		line.anchorMin = new Vector2 (.5f, .5f - smallanchor3 - smallanchor / 2);
		line.anchoredPosition = Vector2.zero;
		line.localScale = Vector3.one;
		line.sizeDelta = new Vector2 (Global.dp2px (1f), 0);

		float smallanchor4 = 105f / 304;
		float vl = 61.5f / 304;
		float vl2 = 32f / 304;
		button.anchorMax = new Vector2 (.5f + vl, .5f - smallanchor4);
		button.anchorMin = new Vector2 (.5f - vl, .5f - smallanchor4 - vl2);
		button.anchoredPosition = Vector2.zero;
		button.localScale = Vector3.one;
		button.sizeDelta = Vector2.zero;
		button.GetComponent<Image> ().sprite = Global.LoadSprite ("Textures/bgbuttonframecircle");
		button.GetComponent<Image> ().color = new Color32 (216, 216, 216, 255);
		buttontext.fontSize = smalltextsize;

		// The marker is a zero-area anchor in the right part of the button, level with its
		// vertical centre, and gets a fixed 6 × 6 dp size.
		RectTransform mark = MarkObj.GetComponent<RectTransform> ();
		mark.anchorMax = new Vector2 (.5f + 43f / 304, .5f - smallanchor4 - vl2 / 2);
		mark.anchorMin = new Vector2 (.5f + 43f / 304, .5f - smallanchor4 - vl2 / 2);
		mark.sizeDelta = new Vector2 (Global.dp2px (6), Global.dp2px (6));
	}

	void SetData (JsonData data)
	{
		float per = 0f;
		// A zero total shows 0% and leaves per at 0, which avoids dividing by zero. Otherwise the
		// text uses integer division, so 2 wins out of 3 show 66% while per is 0.667.
		if ((int)data ["summary"] ["total"] == 0) {
			winpercentage.text = "0%";
		} else {
			int idata = (int)data ["summary"] ["win"] * 100 / (int)data ["summary"] ["total"];
			winpercentage.text = idata + "%";
			per = (int)data ["summary"] ["win"] * 1.0f / (int)data ["summary"] ["total"];
		}
		wintext.text = "胜：" + data ["summary"] ["win"].ToString ();
		losetext.text = "负：" + data ["summary"] ["lose"].ToString ();

		// Stopping the running sweep and resetting the pointer to 135 degrees keeps two sweeps
		// from turning it at once.
		StopAllCoroutines ();
		clockpointer.eulerAngles = new Vector3 (0, 0, 135);
		clockimg.fillAmount = CalculateFillAmount (45f);
		StartCoroutine (SetClockAnimation (per));
	}

	void SetPoint (JsonData data)
	{
		challengercount = (int)data ["count"];
		// The marker stays hidden when there are no challenges or when this count was already
		// stored by Click.
		if (challengercount == 0 || PlayerPrefs.GetInt ("ChallengeCount") == challengercount) {
			MarkObj.SetActive (false);
		} else {
			MarkObj.SetActive (true);
		}
	}

	public void Click ()
	{
		SceneManager.GetInstance ().ToChallengerPage ();
		// Storing the count here makes the next SetPoint with the same count hide the marker.
		PlayerPrefs.SetInt ("ChallengeCount", challengercount);
	}

	public void Press ()
	{
		SoundManager.GetInstance ().Click ();
	}

	IEnumerator SetClockAnimation (float perofwin)
	{
		// The sweep waits until the main page animation has finished.
		while (MainPageAnimation.GetInstance ().Animating) {
			yield return null;
		}

		clockpointer.eulerAngles = new Vector3 (0, 0, 135);
		clockimg.fillAmount = CalculateFillAmount (45f);


		// A win rate of 1 gives 54 steps of 5 degrees, 270 in all, turning the pointer clockwise
		// from 135 to -135 at one step per frame while the fill input rises from 45. A rate of 0.5
		// gives 27 steps and ends at 0 degrees with a fill input of 180.
		int target = Mathf.RoundToInt (perofwin * 54);
		int angle = target * 5;
		int offset = 0;
		while (offset < angle) {
			offset += 5;
			clockpointer.eulerAngles += new Vector3 (0, 0, -5);
			clockimg.fillAmount = CalculateFillAmount (45f + offset);
			yield return null;

		}
		yield return null;
	}


	private float CalculateFillAmount (float angle)
	{
		return (0.0000000235f * angle * angle + 0.002996f * angle - 0.0372857f);
	}
}
