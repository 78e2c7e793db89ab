/*
 * Animates a toggle switch built from four images. A knob slides between pos_off on the left and
 * pos_on on the right, a back capsule changes between two colours, and a middle capsule scales.
 * Start sizes the children from the button's own rect and applies the initial state. SetState
 * jumps straight to a state, while Click flips it and animates over time seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SlideButton : MonoBehaviour 
{
	public Image circleicon;
	public Image midcapsule;
	public Image backcapsule;
	public Image shadowimage;

	/// <summary>
	/// Never assigned, so it stays 0 and the on state shrinks the middle capsule to nothing.
	/// </summary>
	float scale_on;
	float scale_off = 1;

	Vector2 pos_on;
	Vector2 pos_off;

	Color32 color_on = new Color32(255, 105, 80, 255);
	Color32 color_off = new Color32(220, 220, 224, 255);

	RectTransform tran;

	/// <summary>
	/// Length of the toggle animation in seconds; each part runs for two thirds of it.
	/// </summary>
	float time = 0.2f;

	float offset = 4;

	public bool state;

	void Start()
	{
		// Inset of the middle capsule; three of these are also added to the knob size.
		offset = Global.dp2px(2);

		tran = GetComponent<RectTransform>();
		float mini = Mathf.Min(tran.rect.width, tran.rect.height);

		RectTransform iconrt = circleicon.GetComponent<RectTransform>();
		iconrt.anchorMax = new Vector2(0.5f, 0.5f);
		iconrt.anchorMin = new Vector2(0.5f, 0.5f);
		iconrt.pivot = new Vector2(0.5f, 0.5f);
		iconrt.sizeDelta = new Vector2(mini + offset * 3, mini + offset * 3);

		// Example: a 100 by 40 button gives mini 40, pos_on x 30 and pos_off x -30. The knob's
		// centre therefore sits half the height in from each end.
		pos_on = new Vector2(tran.rect.width / 2 - mini / 2, 0);
		pos_off = new Vector2(-tran.rect.width / 2 + mini / 2, 0);

		RectTransform midrt = midcapsule.GetComponent<RectTransform>();
		midrt.anchorMax = new Vector2(1, 1);
		midrt.anchorMin = new Vector2(0, 0);
		midrt.pivot = new Vector2(0.5f, 0.5f);
		midrt.offsetMax = new Vector2(- offset, - offset);
		midrt.offsetMin = new Vector2(offset, offset);
		RectTransform backrt = backcapsule.GetComponent<RectTransform>();
		backrt.anchorMax = new Vector2(1, 1);
		backrt.anchorMin = new Vector2(0, 0);
		backrt.pivot = new Vector2(0.5f, 0.5f);
		backrt.offsetMax = Vector2.zero;
		backrt.offsetMin = Vector2.zero;
		RectTransform shadowrt = shadowimage.GetComponent<RectTransform>();
		float dp = Global.dp2px(1);
		// The shadow is 2dp larger on each side and shifted 1dp down.
		shadowrt.offsetMin = new Vector2(-2 * dp, -2 * dp);
		shadowrt.offsetMax = new Vector2(2 * dp, 2 * dp);
		shadowrt.anchoredPosition = new Vector2(0, -1 * dp);

		if(state)
		{
			iconrt.anchoredPosition = pos_on;
			midrt.localScale = Vector3.one * scale_on;
			backcapsule.color = color_on;
		}
		else
		{
			iconrt.anchoredPosition = pos_off;
			midrt.localScale = Vector3.one * scale_off;
			backcapsule.color = color_off;
		}
	}
	
	/// <summary>
	/// Applies a state at once. pos_on and pos_off are computed in Start, so a call before Start
	/// puts the knob at position zero.
	/// </summary>
	public void SetState(bool b)
	{
		state = b;
		RectTransform iconrt = circleicon.GetComponent<RectTransform>();
		RectTransform midrt = midcapsule.GetComponent<RectTransform>();
		if(state)
		{
			iconrt.anchoredPosition = pos_on;
			midrt.localScale = Vector3.one * scale_on;
			backcapsule.color = color_on;
		}
		else
		{
			iconrt.anchoredPosition = pos_off;
			midrt.localScale = Vector3.one * scale_off;
			backcapsule.color = color_off;
		}
	}

	public void Click()
	{
		state = !state;
		// Stops unfinished animations. The new ones compute their speeds from current values, so a
		// quick second click reverses from wherever things are.
		StopAllCoroutines();
		// A true state runs TurnOff, which animates toward the on position, colour and scale.
		if(state)
		{
			StartCoroutine(TurnOff());
		}
		else
		{
			StartCoroutine(TurnOn());
		}
	}

	/// <summary>
	/// Scales first, then after time/3 starts the move and colour change, so everything ends by
	/// time.
	/// </summary>
	IEnumerator TurnOff()
	{
		StartCoroutine(Scale(Vector3.one * scale_on));
		yield return new WaitForSeconds(time / 3);
		StartCoroutine(Move(pos_on));
		StartCoroutine(ChangeColor(color_on));
	}

	/// <summary>
	/// Reverse order: move and colour first, then the scale after time/3.
	/// </summary>
	IEnumerator TurnOn()
	{
		StartCoroutine(Move(pos_off));
		StartCoroutine(ChangeColor(color_off));

		yield return new WaitForSeconds(time / 3);
		StartCoroutine(Scale(Vector3.one * scale_off));
	}

	/// <summary>
	/// Speed is the distance divided by two thirds of time, and the last frame snaps to pos. With
	/// time 0.2 and a 60-unit travel, that is 450 units per second for about 0.133 seconds.
	/// </summary>
	IEnumerator Move(Vector2 pos)
	{
		RectTransform crt = circleicon.GetComponent<RectTransform>();

		bool finish = false;
		float xs = (pos.x - crt.anchoredPosition.x) / time / 2 * 3;
		float ys = (pos.y - crt.anchoredPosition.y) / time / 2 * 3;
		float pasttime = 0;
		Vector2 newpos = crt.anchoredPosition;
		while(!finish)
		{
			yield return null;
			pasttime += Time.deltaTime;
			if(pasttime < time * 2 / 3)
			{
				newpos = new Vector2(crt.anchoredPosition.x + xs * Time.deltaTime, crt.anchoredPosition.y + ys * Time.deltaTime);
			}
			else
			{
				newpos = pos;
				finish = true;
			}
			crt.anchoredPosition = newpos;
		}
	}

	/// <summary>
	/// Uses the same linear scheme per channel, in 0 to 1 colour units. From color_off red 220/255
	/// to color_on red 1, it runs at about 1.03 per second.
	/// </summary>
	IEnumerator ChangeColor(Color32 col)
	{
		bool finish = false;
		float rs = (col.r * 1f / 255 - backcapsule.color.r) / time * 3 / 2;
		float gs = (col.g * 1f / 255 - backcapsule.color.g) / time * 3 / 2;
		float bs = (col.b * 1f / 255 - backcapsule.color.b) / time * 3 / 2;
		float qs = (col.a * 1f / 255 - backcapsule.color.a) / time * 3 / 2;
		float pasttime = 0;
		Color newcol = backcapsule.color;
		while(!finish)
		{
			yield return null;
			pasttime += Time.deltaTime;
			if(pasttime < time * 2 / 3)
			{
				newcol = new Color(backcapsule.color.r + rs * Time.deltaTime, 
				                   backcapsule.color.g + gs * Time.deltaTime,
				                   backcapsule.color.b + bs * Time.deltaTime,
				                   backcapsule.color.a + qs * Time.deltaTime);
			}
			else
			{
				newcol = new Color(col.r * 1f / 255, 
				                    col.g * 1f / 255,
				                    col.b * 1f / 255,
				                    col.a * 1f / 255);
				finish = true;
			}
			backcapsule.color = newcol;
		}
	}

	/// <summary>
	/// Uses the same scheme on localScale and ends exactly at val.
	/// </summary>
	IEnumerator Scale(Vector3 val)
	{
		RectTransform mrt = midcapsule.GetComponent<RectTransform>();

		bool finish = false;
		float xs = (val.x - mrt.localScale.x) / time / 2 * 3;
		float ys = (val.y - mrt.localScale.y) / time / 2 * 3;
		float zs = (val.z - mrt.localScale.z) / time / 2 * 3;
		float pasttime = 0;
		Vector3 newscale = mrt.localScale;
		while(!finish)
		{
			yield return null;
			pasttime += Time.deltaTime;
			if(pasttime < time * 2 / 3)
			{
				newscale = new Vector3(mrt.localScale.x + xs * Time.deltaTime, mrt.localScale.y + ys * Time.deltaTime, mrt.localScale.z + zs * Time.deltaTime);
			}
			else
			{
				newscale = val;
				finish = true;
			}
			mrt.localScale = newscale;
		}
	}
}
