/*
 * Shows a UI arrow sized from its parent's height, tinted blue or orange, placed just above or
 * below the parent, and slid to the parent's center by a coroutine. Trigger hits on it are passed
 * to subscribers of OnTriggerEnter. setParrec must be called before Start, because sizing and
 * every position are computed from the parent rect.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ArrowController:MonoBehaviour
{
	public delegate void TriggerEnter (Collider2D other);
	public event TriggerEnter OnTriggerEnter;
	private Image img;
	private RectTransform rec;
	private RectTransform parrentRec;
	private BoxCollider2D colli;
	public Sprite arrowBlue;
	public Sprite arrowOrange;
	private void Awake ()
	{
		img = GetComponent<Image> ();
		rec = GetComponent<RectTransform> ();
		colli = GetComponent<BoxCollider2D> ();

		arrowBlue = Global.LoadSprite ("GameGuide/bgbluearrow");
		arrowOrange = Global.LoadSprite ("GameGuide/bgredarrow");
	}

	private void Start ()
	{
		// Width is 4% and height 8% of the parent height; a 500-tall parent gives 20x40. The
		// collider copies this size so hits match the visible arrow.
		rec.sizeDelta = new Vector2 (parrentRec.rect.height * 0.04f, parrentRec.rect.height * 0.08f);
		colli.size = rec.sizeDelta;
	}

	//获取父节点
	public void setParrec (RectTransform parRec)
	{
		parrentRec = parRec;
	}

	private void OnTriggerEnter2D (Collider2D other)
	{
		OnTriggerEnter (other);
	}
	//设置初始信息
	public void setInitInfo (int color, int dirction)
	{
		// Stops any running move so an old animation does not keep shifting the re-initialised
		// arrow.
		StopAllCoroutines ();
		switch (color) {
		case 0:
			img.sprite = arrowBlue;
			break;
		case 1:
			img.sprite = arrowOrange;
			break;
		default:
			break;
		}
		switch (dirction) {
		case 0:
			rec.eulerAngles = new Vector3 (0, 0, 180);
			// Direction 0 flips the arrow and parks it above the parent: (500 + 40) / 2 = 270 for
			// the sizes above.
			rec.anchoredPosition = new Vector2 (0, (parrentRec.rect.height + rec.rect.height) / 2);
			break;
		case 1:
			rec.eulerAngles = new Vector3 (0, 0, 0);
			// Direction 1 is the mirror case, parked below the parent.
			rec.anchoredPosition = new Vector2 (0, -(parrentRec.rect.height + rec.rect.height) / 2);
			break;
		default:
			break;
		}
	}
	//重置
	public void reset ()
	{
		StopAllCoroutines ();
		// Returns to the position above the parent whatever direction was set.
		rec.anchoredPosition = new Vector2 (0, (parrentRec.rect.height + rec.rect.height) / 2);
	}
	public void Move (float time, int dir)
	{
		StartCoroutine (moveAnimation (time, dir));
	}
	private IEnumerator moveAnimation (float time, int dirc)
	{
		bool finish = false;
		float pastPos = 0;
		// Speed covers half the parent height in time seconds, so the 270 start takes about 1.08 ×
		// time to reach the center.
		float vel = parrentRec.rect.height / 2 / time;
		Vector2 initPos = rec.anchoredPosition;
		switch (dirc) {
		case 0:
			while (!finish) {
				pastPos += Time.deltaTime * vel;
				// Tests the position set on the previous frame, so the arrow may pass zero for one
				// frame before snapping to the center.
				if (rec.anchoredPosition.y > 0) {
					rec.anchoredPosition = new Vector2 (0, initPos.y - pastPos);
				} else {
					finish = true;
					rec.anchoredPosition = Vector2.zero;
				}
				yield return null;
			}
			break;
		case 1:
			while (!finish) {
				pastPos += Time.deltaTime * vel;
				if (rec.anchoredPosition.y < 0) {
					rec.anchoredPosition = new Vector2 (0, initPos.y + pastPos);
				} else {
					finish = true;
					rec.anchoredPosition = Vector2.zero;
				}
				yield return null;
			}
			break;
		}
	}
}
