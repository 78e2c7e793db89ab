/*
 * Runs a sliding carousel of ItemForSelecter items placed along one axis by a normalised Value,
 * where 0 and 1 are the ends of the rect and each slot spans one third. Drags go through Sliding,
 * which moves every item by the same fraction, moves items that leave past either end to the other
 * side with a new list entry, and places each one through ApplyOffset. Release flings run in
 * ExecuteSpeed and end by snapping to a slot centre. Clicks and Init move by whole slots through
 * ExecuteOffset, which broadcasts "GameSelecter" when it finishes. The list comes from the keys of
 * Global.GameList and is reloaded whenever it is empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class Selecter : MonoBehaviour
{
	public ItemForSelecter[] itemuis;

	private bool horizontal = true;
	private string selectedstr;
    private int selectedindex;
	private RectTransform trans;
	/// <summary>
	/// Length along the sliding axis, set in Start, used to turn pixel deltas into Value fractions.
	/// </summary>
	private float fulllength;
	private float otherlength;

	private bool issliding;
	private bool isbacking;
	private bool isflying;
	/// <summary>
	/// In pointer units per second: the floor for release flings, the end of the decay phase, and
	/// the speed of the snap.
	/// </summary>
	private float minspeed = 500f;

	public List<string> UIList = new List<string> ();

	public bool Horizontal
	{
		get { return horizontal; }
		set { horizontal = value; }
	}
	
	public string Text
	{
		get { return selectedstr; }
		set { selectedstr = value; }
	}
	
	public int Index
	{
		get { return selectedindex; }
	}
	
	public bool Stop
	{
		get
		{
			return (!issliding && !isbacking && !isflying);
		}
	}

	void Awake()
	{
		InitList ();
	}

	void Start()
	{
		trans = GetComponent<RectTransform> ();
		if (horizontal) {
			fulllength = trans.rect.width;
			otherlength = trans.rect.height;
		} else {
			otherlength = trans.rect.width;
			fulllength = trans.rect.height;
		}
	}

	private void InitList()
	{
		UIList = new List<string> ();
		UIList.AddRange (Global.GameList.Keys);
	}

	/// <summary>
	/// Does nothing while the object is inactive.
	/// </summary>
	public void Init(int index)
	{
        if(!isActiveAndEnabled)
        {
            return;
        }

		if (UIList.Count < 1) {
			InitList();
		}

        for (int i = 0; i < itemuis.Length; i++)
        {
			// Item i shows entry i-1 wrapped, so item 1, placed at the centre, shows entry 0 and
			// item 0 shows the last entry.
			itemuis[i].SetText(UIList[(i - 1 + UIList.Count) % UIList.Count], ((i - 1 + UIList.Count) % UIList.Count));
			itemuis[i].Group = this;
			itemuis[i].Horizontal = horizontal;
			if(horizontal)
			{
				// Item anchors span the middle half of the rect along the sliding axis and its
				// full extent across it.
				itemuis[i].GetComponent<RectTransform>().anchorMax = new Vector2(0.75f, 1f);
				itemuis[i].GetComponent<RectTransform>().anchorMin = new Vector2(0.25f, 0f);
			}
			else
			{
				itemuis[i].GetComponent<RectTransform>().anchorMax = new Vector2(1, 0.75f);
				itemuis[i].GetComponent<RectTransform>().anchorMin = new Vector2(0, 0.25f);
			}
			// Centres at 1/6, 1/2, 5/6 and so on, one third apart.
			itemuis[i].Value = 1f / 3f / 2f + (i * 1f / 3f);
			itemuis[i].SetPos(ApplyOffset(itemuis[i].Value), fulllength, otherlength, false);
        }

		if (index != 0) {
			index = Mathf.Clamp(index, 0, UIList.Count - 1);
			int value = 0;
			// Takes the shorter way round: Count 10 and index 8 give -2, so the strip moves +2/3
			// of fulllength.
			if(index > UIList.Count / 2)
			{
				value = index - UIList.Count;
			}
			else
			{
				value = index;
			}

			StartCoroutine(ExecuteOffset (- value * 1f / 3f * fulllength));
			// Set after the coroutine has run to its first yield; ExecuteOffset clears it when it
			// finishes.
			isbacking = true;
			return;
		} else {
			// With index 0 the layout above already puts entry 0 at the centre, so the selection
			// is recorded directly.
			selectedstr = UIList[0];
		    selectedindex = 0;
		}
	}

	public void SelectPortrait(string val)
	{
		int tempindex = 0;
		if (UIList.Count < 1) {
			InitList();
		}

		// A value not in the list falls back to index 0.
		if (UIList.Contains (val)) {
			for(int i = 0; i < UIList.Count; i++)
			{
				if(UIList[i] == val)
				{
					tempindex = i;
					break;
				}
			}
		}

		Init (tempindex);
	}

	public void Sliding(BaseEventData data)
	{
		issliding = true;
		isbacking = false;

		StopAllCoroutines();

		float value = 0;
		if (horizontal) {
			value = (data as PointerEventData).delta.x;
		} else {
			value = (data as PointerEventData).delta.y;
		}

		Sliding (value);
    }

    public void Sliding(float value)
    {
		if (UIList.Count < 1) {
			InitList();
		}

		// Converts pixels to a fraction of the strip.
		value /= fulllength;
		for (int i = 0; i < itemuis.Length; i++) {
			itemuis[i].Value += value;

			// An item more than half a slot past either end jumps 4/3 to the other side and its
			// entry moves by 4; both equal four slots of one third, so the content stays in
			// sequence.
			if(itemuis[i].Value < -1f / 6f)
			{
				itemuis[i].Value += 2f / 1.5f;
				int index = itemuis[i].ListIndex;
				index = (index + 4 + UIList.Count) % UIList.Count;
				itemuis[i].SetText(UIList[index], index);
			}
			else if(itemuis[i].Value > 6f / 6f + 1f / 6f)
			{
				int index = itemuis[i].ListIndex;
				index = (index - 4 + UIList.Count) % UIList.Count;
				itemuis[i].SetText(UIList[index], index);
				itemuis[i].Value -= 2f / 1.5f;
			}

			itemuis[i].SetPos(ApplyOffset(itemuis[i].Value), fulllength, otherlength, false);
		}
    }

	/// <summary>
	/// Piecewise linear remap that compresses the outer sixths (slope 3/4) and stretches the middle
	/// (slope 9/8), joining at 1/6→1/8 and 5/6→7/8; e.g. 1/2 stays 1/2.
	/// </summary>
	private float ApplyOffset(float value)
	{
		float newvalue = 0;
		newvalue = value;

		if(newvalue <= 2f / 12f)
		{
			newvalue = newvalue * 6f / 8f;
		}
		else if(newvalue <= 2f / 12f + 8f / 12f)
		{
			newvalue = (newvalue - 2f / 12f) * 9f / 8f + 1f / 8f;
		}
		else
		{
			newvalue = (newvalue - 10f / 12f) * 6f / 8f + 7f / 8f;
		}
		return newvalue;
	}

	/// <summary>
	/// Eases by a fifth of the remaining pixels per frame, at most 180 per frame, and finishes in
	/// one move once a step would be under 1; it clears both flags and broadcasts even for a zero
	/// move.
	/// </summary>
	IEnumerator ExecuteOffset(float value)
	{
		isflying = true;

		float myoffset = 0;
		float offset = 0;
		while (Mathf.Abs(myoffset) < Mathf.Abs(value)) {
			yield return null;
			
			float curvalue = Mathf.Lerp (myoffset, value, 0.2f);
			offset = curvalue - myoffset;
			if(Mathf.Abs(offset) > 180f)
			{
				offset = Mathf.Sign(offset) * 180f;
			}
			else if(Mathf.Abs(offset) < 1f)
			{
				offset = value - myoffset;
			}
			myoffset += offset;
		
			Sliding (offset);
		}

		isflying = false;
		isbacking = false;

        BroadcastManager.GetInstance().BroadCast("GameSelecter");
	}

	/// <summary>
	/// Release speed is the last delta over the last frame time, as in the wheel group.
	/// </summary>
	public void EndSlide(BaseEventData data)
	{
		issliding = false;
		isbacking = false;
		
		float value = 0;
		if (horizontal) {
			value = (data as PointerEventData).delta.x;
		} else {
			value = (data as PointerEventData).delta.y;
		}
		
		ApplySpeed (value / Time.deltaTime);
	}

	public void ApplySpeed(float value)
	{
		float applyValue = 0;
		
		if (Mathf.Abs(value) <= minspeed)
		{
			value = Mathf.Sign(value) * minspeed;
		}
        applyValue = value;
        StartCoroutine(ExecuteSpeed(applyValue));
	}

	IEnumerator ExecuteSpeed(float speed)
	{
        isflying = true;

        bool largespeed = false;
		if (Mathf.Abs (speed) > minspeed)
			largespeed = true;

		float sign = Mathf.Sign (speed);
		
		while (Mathf.Abs(speed) > minspeed)
		{
			yield return null;
			
			float offset = speed * Time.deltaTime;
            Sliding(offset);

			// Keeps 85% of the speed per frame until it reaches minspeed.
			speed = Mathf.Lerp(speed, 0, 0.15f);
		}

		speed = sign * minspeed;
		
		float targeoffset = 0;
		for (int i = 0; i < itemuis.Length; i++)
		{
			// Measures the first item whose Value lies inside the strip.
			if (itemuis[i].Value > 0 && itemuis[i].Value < 1)
			{
				float startvalue = itemuis[i].Value;
				// Centre of its third: 0.6 gives (int)1.8 = 1, so 1/3+1/6 = 0.5 and the offset is
				// -0.1 of fulllength.
				float endvalue = ((int)(startvalue * 3f)) * 1f / 3f + 1f / 6f;
				targeoffset = endvalue - startvalue;
				targeoffset *= fulllength;
				break;
			}
		}

		// An opposing snap is replaced by the rest of the slot for a fast fling and by a reversed
		// speed for a slow one.
		if (!targeoffset.Equals (0)) {
			if (!Mathf.Sign (targeoffset).Equals (sign)) {
				if (largespeed) {
					targeoffset = (1f / 3f * fulllength - Mathf.Abs (targeoffset)) * sign;
				} else {
					speed = -1f * sign * minspeed;
				}
			}
		}

		
		float currenoffset = 0;

		// The last frame is trimmed so the total lands exactly on targeoffset.
		while (Mathf.Abs (currenoffset) < Mathf.Abs (targeoffset)) {
			yield return null;

			float offset = speed * Time.deltaTime;
			
			if(Mathf.Abs(offset + currenoffset) > Mathf.Abs(targeoffset))
			{
				offset = targeoffset - currenoffset;
			}
			currenoffset += offset;
			
			Sliding (offset);
		}

		isflying = false;
	}

	/// <summary>
	/// Ignored during a drag or fling, but a running Init or click move is cancelled and replaced.
	/// </summary>
	public void ClickSelect(BaseEventData data)
	{
		if (issliding || isflying)
			return;

		isbacking = false;
		StopAllCoroutines();

		float value = 0;

		Vector2 mousepos = (data as PointerEventData).position;
		Vector2 curpos;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(trans, mousepos, (data as PointerEventData).pressEventCamera, out curpos);
		// Shifts from pivot-relative to corner-relative coordinates so the division below yields
		// 0..1.
		curpos -= trans.rect.min;
		if (horizontal) {
			value = curpos.x / trans.rect.width;
		} else {
			value = curpos.y / trans.rect.height;
		}

		int index = 0;
		// Clicks in the outer quarters move one slot, a third of fulllength: the far end gives -1
		// and the near end +1.
		if (value > 0.75f) {
			index = -1;
		} else if (value < 0.25f) {
			index = 1;
		} else {
			index = 0;
		}

		if (index != 0) {
			StartCoroutine (ExecuteOffset (1f / 3f * index * fulllength));
			isbacking = true;
		}
	}

	/// <summary>
	/// The list must not be empty, or the lookup throws.
	/// </summary>
	public void SetIndex(int value)
	{
		value = Mathf.Clamp (value, 0, UIList.Count - 1);
		selectedindex = value;
		selectedstr = UIList [selectedindex];
	}
}
