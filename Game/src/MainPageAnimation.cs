/*
 * Acts as a scene-wide singleton that slides and shrinks the main page to reveal a sidebar, and
 * reverses the move to hide it. Other components read Animating so that their own animations wait
 * for the slide to finish. At the end of each move, a full-screen mask is enabled and brought to
 * the front while the page is shrunk, and is disabled and sent to the back when the page is full
 * size.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public class MainPageAnimation : MonoBehaviour
{
	private static MainPageAnimation _instance;

	private Vector2 hidepos;

	private float scaleratio;

	private bool isshow = false;
	private bool animating = false;

	public GameObject maskobj;

	private RectTransform tran;

	public static MainPageAnimation GetInstance ()
	{
		return _instance;
	}


	public bool ShowState {
		get { return isshow; }
	}

	public bool Animating {
		get { return animating; }
	}

	void Awake ()
	{
		_instance = this; 

		// The shrunk page is 127dp shorter than the screen. If dp2px(127) were 384 on a
		// 1920-pixel-high screen, the ratio would be 0.8.
		scaleratio = (Screen.height - Global.dp2px (127)) / (Screen.height);
		// The slide target x is the screen width, minus half the width lost to shrinking, minus
		// 104dp. With a width of 1080 and a ratio of 0.8, that is 1080 - 108 - dp2px(104).
		hidepos = new Vector2 (Screen.width - (1f - scaleratio) * Screen.width / 2 - Global.dp2px (104), 0);
		tran = GetComponent<RectTransform> ();
	}

	public void Pressed (BaseEventData e)
	{
		SoundManager.GetInstance ().Click ();
	}

	public void HideSidebar ()
	{
		StartCoroutine (animate (hidepos, Vector2.zero, new Vector3 (scaleratio, scaleratio, scaleratio), Vector3.one, 0.2f));
	}

	private void ShowSidebar (BaseEventData e)
	{
		ShowSidebar ();
	}

	private void ShowSidebar ()
	{
		StartCoroutine (animate (Vector2.zero, hidepos, Vector3.one, new Vector3 (scaleratio, scaleratio, scaleratio), 0.2f));
	}

	private IEnumerator animate (Vector2 posa, Vector2 posb, Vector3 scalea, Vector3 scaleb, float l)
	{
		animating = true;
		float t = 0;
		Vector2 pos = posa;
		Vector3 sc = scalea;
		// The speed is chosen so the position covers the whole 0 to hidepos.x distance in l
		// seconds.
		float s = hidepos.x / l;
		// The scale moves at 2(1-scaleratio)/l per second, so it reaches its target before l has
		// passed. The assignments after the loop snap both position and scale to their exact end
		// values.
		float b = (1 - scaleratio) / l * 2;
		while (t <= l) {
			pos = Vector2.MoveTowards (pos, posb, s * Time.deltaTime);
			sc = Vector3.MoveTowards (sc, scaleb, b * Time.deltaTime);
			t = t + Time.deltaTime;
			tran.anchoredPosition = pos;
			tran.localScale = sc;
			yield return null;
		}
		tran.anchoredPosition = posb;
		tran.localScale = scaleb;
		
		// Full size means the sidebar is hidden: the mask is turned off and isshow is false. Any
		// other scale means the sidebar is shown.
		if (tran.localScale == Vector3.one) {
			maskobj.SetActive (false);
			maskobj.transform.SetAsFirstSibling ();
			isshow = false;
		} else {
			maskobj.SetActive (true);
			maskobj.transform.SetAsLastSibling ();
			isshow = true;
		}
		animating = false;
	}
}
