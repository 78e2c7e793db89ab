/*
 * A bubble image with a random size of 16–24 dp rises and sways sideways on a cosine once Bubble
 * is called. After a random lifetime of 1–5 seconds it destroys its own GameObject.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BubbleController:MonoBehaviour
{
	private RectTransform rec;
	private float cosDelta;
	private float cosRange;
	private void Awake ()
	{
		rec = GetComponent<RectTransform> ();
		GetComponent<Image> ().sprite = Global.LoadSprite ("Images/1023/bubble");
	}

	private void Start ()
	{
		Init ();
	}
	//初始化
	private void Init ()
	{
		float r = UnityEngine.Random.Range (16.0f, 24.0f) * Global.dp2px (1);
		rec.sizeDelta = new Vector2 (r, r);
	}
	//气泡动画
	public void Bubble ()
	{
		StartCoroutine (bubbleMove ());	
	}
	private IEnumerator bubbleMove ()
	{
		bool finish = false;
		float time = UnityEngine.Random.Range (1.0f, 5.0f);
		// The rise is added once per frame, not scaled by time, so climb speed depends on frame
		// rate.
		float pos = UnityEngine.Random.Range (1.0f, 5.0f) * Global.dp2px (1);
		// The cosine phase grows 0.03–0.07 radians each frame, with a sideways swing of 30–60
		// units.
		cosDelta = UnityEngine.Random.Range (0.03f, 0.07f);
		cosRange = UnityEngine.Random.Range (30f, 60f);
		float pastPos = 0;
		float pastTime = 0;
		float pastCos = 0;
		Vector2 initPos = rec.anchoredPosition;
		while (!finish) {
			pastTime += Time.deltaTime;
			pastCos += cosDelta;
			pastPos += pos;
			if (pastTime < time) {
				rec.anchoredPosition = new Vector2 (initPos.x + Mathf.Cos (pastCos) * cosRange, initPos.y + pastPos);
			} else {
				finish = true;
				Destroy (gameObject);
			}
			yield return null;
		}
	}
}
