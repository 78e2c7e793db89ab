/*
 * Drives a masked loading bar built from three UI rects, where A is the background and B and C are
 * overlays set one A-width apart. Start calls Init, which lays out the rects and turns the mask
 * 90° about Y so it is seen edge-on. A true "AutoLoginAnimation" broadcast sets the shared waiting
 * flag and starts two coroutines: one scrolls B and C left, and the other varies their horizontal
 * scale at random. A false broadcast clears waiting, which ends both loops, and turns the mask
 * back. ProgressAnimationScale instead pins B and C in place and scales them from a progress
 * value.
 */
using System.Collections;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class ProgressAnimation : MonoBehaviour {
	#region 变量

	public RectTransform mask;
	public RectTransform tranA;
	public RectTransform tranB;
	public RectTransform tranC;
	public Color colorA;
	public Color colorB;
	private bool waiting;
	public float movespeed = 50f;
	public float scalespeed = 0.3f;

	#endregion

	#region  生命周期

	// Use this for initialization
	private void Awake() {
		BroadcastManager.GetInstance().register(name, "AutoLoginAnimation", DoWaitingAnimation);
		// Moving to first sibling makes this bar render behind the other children of its parent.
		transform.SetAsFirstSibling();
	}


	private void OnDestroy() {
		BroadcastManager.GetInstance().unregister(name, "AutoLoginAnimation");
	}

	private void Start() {
		Init();
	}

	#endregion

	#region 方法

	private void Init() {
		tranA.anchoredPosition = Vector2.zero;
		tranB.anchoredPosition = Vector2.zero;
		// C starts one A-width to the right of B, so the two overlays tile a strip two widths long
		// as they scroll.
		tranC.anchoredPosition = new Vector2(tranA.rect.width, 0);
		tranB.anchorMax = new Vector2(0.5f, 1);
		tranB.anchorMin = new Vector2(0, 0);
		tranC.anchorMax = new Vector2(0.5f, 1);
		tranC.anchorMin = new Vector2(0, 0);
		tranA.pivot = Vector2.zero;
		tranB.pivot = Vector2.zero;
		tranC.pivot = Vector2.zero;
		tranA.GetComponent<Image>().color = colorA;
		tranB.GetComponent<Image>().color = colorB;
		tranC.GetComponent<Image>().color = colorB;
		mask.eulerAngles = new Vector3(0, 90, 0);
	}

	private void DoWaitingAnimation(JsonData js)
	{
		// Unity's null check also catches a destroyed mask, so a late broadcast does nothing.
		if (mask == null)
		{
			return;
		}
		// The version and tips texts are shown only while the waiting animation runs, and are
		// hidden when it stops.
		VersionAndTips tips = FindObjectOfType<VersionAndTips>();
		if ((bool)js["result"])
		{
			waiting = true;
			StartCoroutine(WaitingAnimationMove());
			StartCoroutine(WaitingAnimationScale());
			if (tips != null)
				tips.Show();
		}
		else
		{
			waiting = false;
			mask.eulerAngles = new Vector3(0, 90, 0);
			if (tips != null)
				tips.Hide();
		}
	}


	private IEnumerator WaitingAnimationMove() {
		while (waiting) {
			// The rotation is reset every frame so the mask stays facing the camera for as long as
			// waiting holds.
			mask.eulerAngles = new Vector3(0, 0, 0);
			tranB.anchoredPosition -= new Vector2(movespeed*Time.deltaTime, 0);
			tranC.anchoredPosition -= new Vector2(movespeed * Time.deltaTime, 0);
			// Wrap-around: with a width of 200, B at x = -201 jumps to 199, which keeps B and C
			// one width apart in an endless loop.
			if (tranB.anchoredPosition.x <= -tranA.rect.width) {
				tranB.anchoredPosition = new Vector2(tranA.rect.width*2, 0) + tranB.anchoredPosition;
			}

			if (tranC.anchoredPosition.x <= -tranA.rect.width) {
				tranC.anchoredPosition = new Vector2(tranA.rect.width*2, 0) + tranC.anchoredPosition;
			}

			yield return null;
		}
	}

	private IEnumerator WaitingAnimationScale() {
		bool scale = true;
		float myscale = 0;
		float offscale = 0;
		while (waiting) {
			mask.eulerAngles = new Vector3(0, 0, 0);
			if (scale) {
				// Picks a new random target scale in [0.2, 1.6] each time the previous target has
				// been reached.
				myscale = Random.Range(0.2f, 1.6f);
				scale = false;
			}
			offscale = Mathf.MoveTowards(offscale, myscale, scalespeed * Time.deltaTime);
			// Exact equality is reachable because MoveTowards returns the target itself once it is
			// within one step.
			if (offscale.Equals(myscale)) {
				scale = true;
			}
			tranB.localScale = new Vector3(offscale, 1, 1);
			tranC.localScale = new Vector3(offscale, 1, 1);
			yield return null;
		}
	}

	public void ProgressAnimationScale(float progress) {
		// The bar is full at progress 0.45: 0.45 gives scale 1, and 0.9 gives scale 2.
		progress /= 0.45f;
		mask.eulerAngles = new Vector3(0, 0, 0);
		tranB.anchoredPosition = Vector2.zero;
		tranC.anchoredPosition = new Vector2(tranA.rect.width, 0);
		tranB.localScale = new Vector3(progress, 1, 1);
		tranC.localScale = new Vector3(progress, 1, 1);
	}

	#endregion
}
