/*
 * Drives a drum-style picker wheel made of RollingUI slots spaced 20 degrees apart, with slot 4 at
 * angle 0, where each slot shows one entry of a string list. Init fills the slots around a chosen
 * index. Pointer drags go through Rolling, which turns pixels into degrees and pushes the same
 * increment to every slot. EndRoll turns the last drag delta into a fling for ExecuteSpeed, which
 * decays it and then snaps to a 20-degree step, while clicks call ExecuteAngle to turn a whole
 * number of steps. The isrolling, isbacking and isflying flags record which motion is running, and
 * Stop is true only when none of them is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class RollingUIGroup :MonoBehaviour
{
	/// <summary>
	/// Slots in wheel order: Init puts slot i at 80 - 20*i degrees and shows list entry index + i -
	/// 4 in it, so slot 4 holds the selected entry.
	/// </summary>
	public RollingUI[] rolluis;
	/// <summary>
	/// Chooses which pointer axis (x or y) and which rect dimension drive the turn.
	/// </summary>
	public bool bHorizontalOperation;
	public bool bHorizontalLayout;
	/// <summary>
	/// When true the list wraps from end to start; Init forces it false for lists shorter than nine
	/// entries.
	/// </summary>
	public bool bCycle;
	private RectTransform tran;

	private bool isrolling;
	private bool isbacking;
	private bool isflying;

	// for update
	private List<string> UIList = new List<string> ();
	private string selectedstr;
    private int selectedindex;
    /// <summary>
    /// Fraction of the rect size taken as the wheel's diameter when pixels are converted to degrees
    /// in Rolling and ExecuteSpeed.
    /// </summary>
    private float filledrate = 0.9f;
	/// <summary>
	/// Speed floor in pointer units per second: flings are raised to at least this, the decay phase
	/// stops at it, and the snap phase runs at it.
	/// </summary>
	private float minspeed = 200;

	public void SetShowList(List<string> list)
	{
		// Keeps the caller's list object itself; the slots are not refilled until Init runs.
		UIList = list;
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
		get{return !isrolling && !isbacking && !isflying;}
    }

	void Start()
	{
		tran = (RectTransform)transform;
	}

	public void Init(List<string> list, int index, bool iscycle)
	{
		// Cancels any running snap or fling so its per-frame increments cannot land on the freshly
		// reset angles.
		StopAllCoroutines ();

        // Keeps Stop false while the slots are being rebuilt.
        isbacking = true;
		// The previously held list object is emptied in place before it is replaced, so any other
		// holder of that same object sees it cleared.
		if (UIList != list)
			UIList.Clear();
        UIList = list;
        bCycle = iscycle;

        if (UIList.Count >= 9)
        {
			// use 4 to absolutely cover all sit values
            for (int i = 0; i < rolluis.Length; i++)
			{
                // Adding Count keeps the dividend non-negative for index >= 0; e.g. Count 10,
                // index 0 and slot 0 give (0-4+10+0)%10 = 6, so slot 0 shows entry 6.
                rolluis[i].SetText(UIList[(i - 4 + UIList.Count + index) % UIList.Count], (i - 4 + UIList.Count + index) % UIList.Count);
                // When not cycling, slots that would wrap past either end of the list are blanked so
                // the wheel shows empty space beyond the first and last items.
                if (!bCycle && (i - 4 + index < 0 || i - 4 + index > UIList.Count - 1))
                {
                    rolluis[i].SetText(string.Empty, i - 4 + index);
                }
            }
        }
        else
        {
            // Short lists never wrap, whatever iscycle says; slots outside 0..Count-1 are blank
            // but still carry their out-of-range index.
            bCycle = false;
            for (int i = 0; i < rolluis.Length; i++)
            {
                int index2 = i + index - 4;
                if(index2 >= 0 && index2 < UIList.Count)
                {
                    rolluis[i].SetText(UIList[index2], index2);
                }
                else
                {
                    rolluis[i].SetText(string.Empty, index2);
                }
            }
        }

        for (int i = 0; i < rolluis.Length; i++)
        {
            // Slot 4 sits at 0 degrees, slot 0 at 80, and each further slot 20 lower; SetAngle(0)
            // then applies these without any turn.
            rolluis[i].Angel = 20 * 4 - 20 * i;
            rolluis[i].Group = this;
            rolluis[i].Operation = bHorizontalOperation;
            rolluis[i].Layout = bHorizontalLayout;
            rolluis[i].SetSize();
            rolluis[i].SetAngle(0);
        }

        // index must lie inside the list, or this lookup throws.
        selectedstr = UIList[index];
        selectedindex = index;
        isbacking = false;
    }

	/// <summary>
	/// Drag handler: marks a live drag, cancels any animation so only the pointer moves the wheel,
	/// and forwards this frame's pointer delta.
	/// </summary>
	public void Rolling(BaseEventData data)
	{
		isrolling = true;
		isbacking = false;
		isflying = false;
		
		StopAllCoroutines ();

		float value = 0;
		if (bHorizontalOperation) {
			value = (data as PointerEventData).delta.x;
		} else {
			value = (data as PointerEventData).delta.y;
		}

		Rolling (value);
	}

	/// <summary>
	/// The last frame's delta divided by that frame's time approximates release speed; e.g. 12
	/// units over 0.016 s gives 750 per second for ApplySpeed.
	/// </summary>
	public void EndRoll(BaseEventData data)
	{
		isrolling = false;

		float value = 0;
		if (bHorizontalOperation) {
			value = (data as PointerEventData).delta.x;
		} else {
			value = (data as PointerEventData).delta.y;
		}

		ApplySpeed (value / Time.deltaTime);
	}

	/// <summary>
	/// Ignored while any motion runs; otherwise turns the wheel up to three 20-degree steps
	/// depending on where along the operation axis the click lands.
	/// </summary>
	public void ClickSelect(BaseEventData data)
	{
		if (!Stop)
			return;
		float pos = 0;
		Vector2 mousepos = (data as PointerEventData).position;
		Vector2 curpos;
		// The result is relative to tran's pivot, which is why xMin or yMin is subtracted below to
		// measure from the rect's edge.
		RectTransformUtility.ScreenPointToLocalPointInRectangle(tran, mousepos, (data as PointerEventData).pressEventCamera, out curpos);

		if (bHorizontalOperation) {
			// The pointer position within the rect is divided by the rect size, so bands are fractions of the
			// size: above 0.59 turns one way by 1-3 steps and below 0.41 turns the other, and the
			// middle band does nothing.
			pos = (curpos.x - tran.rect.xMin) / tran.rect.width;
		} else {
			pos = (curpos.y - tran.rect.yMin) / tran.rect.height;
		}

		// Starts from the selected index only to test the non-cycling bounds; each branch replaces
		// it with a signed step count.
		int targetoffset = selectedindex;
		if (pos > 0.85f) {
			// Without wrapping, the count is cut to the entries left before index 0: selectedindex
			// 1 gives 1-3 = -2, restored to 1 and negated to -1, so one step instead of three.
			targetoffset -= 3;
			if(!bCycle && targetoffset < 0)
				targetoffset += 3;
			else
				targetoffset = 3;
			targetoffset *= -1;

		} else if (pos > 0.72f) {
			targetoffset -= 2;
			if(!bCycle && targetoffset < 0)
				targetoffset += 2;
			else
				targetoffset = 2;
			targetoffset *= -1;

		} else if (pos > 0.59f) {
			targetoffset -= 1;
			if(!bCycle && targetoffset < 0)
				targetoffset += 1;
			else
				targetoffset = 1;
			targetoffset *= -1;

		} else if (pos < 0.15f) {
			// Mirror case toward the end: Count 10 and selectedindex 8 give 11, past 9, so 2-11+10
			// = 1, which equals Count-1-selectedindex.
			targetoffset += 3;
			if(!bCycle && targetoffset > UIList.Count - 1)
				targetoffset = 2 - targetoffset + UIList.Count;
			else
				targetoffset = 3;
		
		} else if (pos < 0.28f) {
			targetoffset += 2;
			if(!bCycle && targetoffset > UIList.Count - 1)
				targetoffset = 1 - targetoffset + UIList.Count;
			else
				targetoffset = 2;

		} else if (pos < 0.41f) {
			targetoffset += 1;
			if(!bCycle && targetoffset > UIList.Count - 1)
				targetoffset = 0 - targetoffset + UIList.Count;
			else
				targetoffset = 1;
		} else {
			// The middle band, 0.41 to 0.59, leaves the wheel where it is.
			targetoffset = 0;
		}

		if (targetoffset != 0) {
			// Each step is one slot spacing of 20 degrees.
			StartCoroutine(ExecuteAngle(20 * targetoffset));
		}
	}

	/// <summary>
	/// rate treats filledrate of the rect size as a circle's diameter, so one circumference of
	/// pointer travel equals 360 degrees; e.g. height 300 gives 360/(π*270) ≈ 0.42 degrees per
	/// unit. Every slot gets the same increment, which keeps the 20-degree spacing.
	/// </summary>
	public void Rolling(float value)
	{
		float rate = 0f;
        if (bHorizontalOperation)
        {
            rate = (360f / (Mathf.PI * tran.rect.width * filledrate));
        }
        else
        {
            rate = (360f / (Mathf.PI * tran.rect.height * filledrate));
        }

        float angel = value * rate;

        for (int i = 0; i < rolluis.Length; i++)
        {
			rolluis[i].SetAngle(angel);
        }
	}

	/// <summary>
	/// Speeds at or below minspeed, zero included, are raised to minspeed with their sign kept
	/// (Mathf.Sign returns 1 for 0), so even a slow release moves on to snap.
	/// </summary>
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

	// speed is angle/s
	IEnumerator ExecuteSpeed(float speed)
	{
        // The value passed in is in pointer units per second: each offset goes through Rolling,
        // which multiplies it by rate.
        isflying = true;

        // Recorded before the decay: a real fling carries on to the next step, while a slow
        // release may reverse to the nearer one.
        bool largespeed = false;
		if (Mathf.Abs (speed) > minspeed)
			largespeed = true;
		
		float sign = Mathf.Sign (speed);

		// Each frame rolls by speed*deltaTime and keeps 90% of the speed; e.g. 1000 falls under
		// 200 after 16 frames.
		while (Mathf.Abs(speed) > minspeed)
		{
			yield return null;
			
			float offset = speed * Time.deltaTime;
            Rolling(offset);

            speed = Mathf.Lerp(speed, 0, 0.1f);
        }

		
		// The snap phase runs at constant minspeed in the original direction.
		speed = sign * minspeed;
		
		float targetangle = 0;
		// All slots share one increment, so one slot's angle fixes the snap distance for all; the
		// first slot whose Index is not 4 is measured.
		for (int i = 0; i < rolluis.Length; i++)
		{
			if (rolluis[i].Index != 4)
			{
				float startvalue = rolluis[i].Angel;
				// Adding 10 before truncating rounds to a 20-degree step: 33 gives (int)(43/20)*20
				// = 40, leaving 7 degrees; 27 gives 20, leaving -7.
				float endvalue = ((int)((startvalue + 10) / 20f)) * 20f;
				targetangle = endvalue - startvalue;
				break;
			}
		}

		// A fast fling whose snap would point backwards goes on for the rest of the step instead,
		// e.g. -7 while moving positively becomes 13; a slow one reverses speed and takes the
		// short way.
		if (largespeed) {
			if(targetangle != 0 && Mathf.Sign(targetangle) != sign)
				targetangle = (20 - Mathf.Abs(targetangle)) * sign;
		} else {
			if (targetangle != 0 && Mathf.Sign(targetangle) != sign) {
				speed = -1f * sign * minspeed;
			}
		}

		float currentangle = 0;
		float rate = 0;
        if (bHorizontalOperation)
        {
            rate = (360f / (Mathf.PI * tran.rect.width * filledrate));
        }
        else
        {
            rate = (360f / (Mathf.PI * tran.rect.height * filledrate));
        }

		// The loop counts degrees while offset stays in pointer units; the last frame is trimmed
		// so the total lands exactly on targetangle, and a zero target skips the loop.
		while (Mathf.Abs(currentangle) < Mathf.Abs(targetangle)) {
			yield return null;

			float offset = speed * Time.deltaTime;
			
			if(Mathf.Abs(offset * rate + currentangle) > Mathf.Abs(targetangle))
			{
				offset = (targetangle - currentangle) / rate;
			}
			currentangle += offset * rate;
			
			Rolling (offset);
		}

		isflying = false;
	}

	// angel is degree
	IEnumerator ExecuteAngle(float angle)
	{
		// Eases by a fifth of the remaining angle per frame, capped at 180; once a step would be
		// under 1 degree the rest is applied at once, which is what ends the loop. For 40 the
		// steps run 8, 6.4, 5.12 and so on until under 5 remain.
		isbacking = true;
		
		float myangle = 0;
		float offset = 0;
		while (Mathf.Abs(myangle) < Mathf.Abs(angle)) {
			yield return null;

			float curangle = Mathf.Lerp (myangle, angle, 0.2f);
			offset = curangle - myangle;
			if(Mathf.Abs(offset) > 180f)
			{
				offset = Mathf.Sign(offset) * 180f;
			}
			else if(Mathf.Abs(offset) < 1f)
			{
				offset = angle - myangle;
			}
			myangle += offset;
			for (int i = 0; i < rolluis.Length; i++) {
				rolluis[i].SetAngle (offset);
			}
		}

		isbacking = false;
	}
	
	/// <summary>
	/// Shifts a slot's entry by dir times the slot count. When cycling, the index wraps modulo
	/// Count; otherwise entries past either end are blank but keep the out-of-range index, so later
	/// shifts can count back into range.
	/// </summary>
	public void ChangeText(RollingUI ui, int dir)
	{
		if (bCycle) {
			int index = (ui.ListIndex + dir * rolluis.Length + UIList.Count) % UIList.Count;
			ui.SetText (UIList [index], index);
		} else {
			int index = ui.ListIndex + dir * rolluis.Length;
			if(index > UIList.Count - 1)
			{
				ui.SetText(string.Empty, index);
			}
			else if(index < 0)
			{
				ui.SetText(string.Empty, index);
			}
			else
			{
				ui.SetText(UIList [index], index);
			}
		}
	}

	/// <summary>
	/// An out-of-range value, when no drag or ease is running, cancels any fling and turns the
	/// wheel back by 20 degrees per entry of overshoot plus the distance to the nearest step.
	/// </summary>
	public void SetIndex(int value)
	{
        float offset = 0;
		if(value > UIList.Count - 1 && !isrolling && !isbacking)
		{
            for (int i = 0; i < rolluis.Length; i++)
            {
                if (rolluis[i].Index != 4)
                {
                    float startvalue = rolluis[i].Angel;
                    float endvalue = ((int)((startvalue + 10) / 20f)) * 20f;
                    offset = endvalue - startvalue;
                    break;
                }
            }

            StopAllCoroutines();
            isbacking = true;
            isflying = false;
            // e.g. Count 10 and value 11 give 20*(9-11) = -40 degrees plus the snap remainder.
            StartCoroutine(ExecuteAngle(20 * (UIList.Count - 1 - value) + offset));
            return;
		}
        else if(value < 0 && !isrolling && !isbacking)
		{
            for (int i = 0; i < rolluis.Length; i++)
            {
                if (rolluis[i].Index != 4)
                {
                    float startvalue = rolluis[i].Angel;
                    float endvalue = ((int)((startvalue + 10) / 20f)) * 20f;
                    offset = endvalue - startvalue;
                    break;
                }
            }

            StopAllCoroutines();
            isbacking = true;
            isflying = false;
            // e.g. value -2 gives +40 degrees plus the snap remainder.
            StartCoroutine(ExecuteAngle(-20 * value + offset));
            return;
		}

		// Reached for in-range values, or for out-of-range ones while a drag or ease runs, where
		// the clamp pins them to the first or last entry.
		value = Mathf.Clamp (value, 0, UIList.Count - 1);
		selectedindex = value;
		selectedstr = UIList [selectedindex];
	}
}
