/*
 * Drives one recycled row of a list owned by a SlidePanelForFreeList. The group scrolls rows
 * through SetOffset. A row that passes the group's TopPos or BottomPos jumps to the far end and
 * calls group.ChangeText to rebind it one item forward or back. Across the scroll axis, an inner
 * slidepanel is dragged (OperateUI), clamped, and then snapped shut or open (RecoverPos,
 * RecoverAnimation). While that panel is away from rest, dealing blocks scrolling and
 * group.CanOperate stays false.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using LitJson;

public class FreeItemUI : MonoBehaviour 
{
	/// <summary>
	/// Index of the data item the row shows; subclasses set it in SetData.
	/// </summary>
	public int textindex = 0;

	protected bool ishorizontal;
	public GameObject slidepanel;
	public GameObject datapanel;
	private RectTransform tran;
	private RectTransform slidetran;

	public SlidePanelForFreeList group;

	/// <summary>
	/// True while the slide panel is dragged, animating or left open; SetOffset does nothing while
	/// it is set.
	/// </summary>
	protected bool dealing;

	/// <summary>
	/// Lets only one RecoverAnimation loop run at a time; any later call exits at once and its
	/// target is dropped.
	/// </summary>
	private bool recovering = false;

	/// <summary>
	/// Last scroll delta that SetOffset accepted; subclasses read it to wait until scrolling slows.
	/// </summary>
	public float slidespeed;

	public int ListIndex
	{
		get
		{
			return textindex;
		}
		set
		{
			textindex = value;
		}
	}
	public bool Horizontal
	{
		get
		{
			return ishorizontal;
		}
		set
		{
			ishorizontal = value;
		}
	}
	public SlidePanelForFreeList Group
	{
		set
		{
			group = value;
		}
	}

	public bool Dealing
	{
		set
		{
			dealing = value;
		}
		get
		{
			return dealing;
		}
	}

	void Awake()
	{
		tran = GetComponent<RectTransform>();
		slidetran = slidepanel.GetComponent<RectTransform>();
	}

	/// <summary>
	/// Shows datapanel for a record and hides it for null, which marks an empty slot.
	/// </summary>
	public virtual void SetData(JsonData value, int index)
	{
		if(value != null)
		{
			if(!datapanel.activeSelf)
			{
				datapanel.SetActive(true);
			}
		}
		else
		{
			if(datapanel.activeSelf)
			{
				datapanel.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Horizontal example: TopPos.x 0, BottomPos.x 1000, width 200. A row reaching 850 passes 800,
	/// so it shifts by 0 - 1000 + 200 = -800 to 50 and calls ChangeText with -1. Vertically, a row
	/// rising past TopPos.y wraps down and gets +1. The bounds come from group, which must be
	/// assigned.
	/// </summary>
	public void SetOffset(float value)
	{
		if(dealing) return;

		slidespeed = value;
		
		if(tran == null) tran = GetComponent<RectTransform>();
		if(ishorizontal)
		{
			tran.anchoredPosition = tran.anchoredPosition + new Vector2(value, 0);
			
			if(tran.anchoredPosition.x > group.BottomPos.x - tran.rect.width)
			{
				tran.anchoredPosition += new Vector2(group.TopPos.x - group.BottomPos.x + tran.rect.width, 0);
				
				if(group != null) group.ChangeText(this, -1);
			}
			else if(tran.anchoredPosition.x < group.TopPos.x)
			{
				tran.anchoredPosition += new Vector2(group.BottomPos.x - group.TopPos.x - tran.rect.width, 0);
				
				if(group != null) group.ChangeText(this, 1);
			}
		}
		else
		{
			tran.anchoredPosition = tran.anchoredPosition + new Vector2(0, value);
			
			if(tran.anchoredPosition.y > group.TopPos.y)
			{
				tran.anchoredPosition += new Vector2(0, group.BottomPos.y - group.TopPos.y + tran.rect.height);
				
				if(group != null) group.ChangeText(this, 1);
			}
			else if(tran.anchoredPosition.y < group.BottomPos.y + tran.rect.height)
			{
				tran.anchoredPosition += new Vector2(0, group.TopPos.y - group.BottomPos.y - tran.rect.height);
				
				if(group != null) group.ChangeText(this, -1);
			}
		}
	}

	/// <summary>
	/// Empty rows ignore drags. The panel moves in y for horizontal lists and in x for vertical
	/// ones, so it always moves across the scroll direction.
	/// </summary>
	public void OperateUI(float value)
	{
		if(!datapanel.activeSelf) return;

		dealing = true;
		group.Catch = true;
		if(ishorizontal)
		{
			slidetran.anchoredPosition += new Vector2(0, value);
		}
		else
		{
			slidetran.anchoredPosition += new Vector2(value, 0);
		}
		ClampPos();
	}

	/// <summary>
	/// Vertical example: height 100, x at -60, speed -5. Since -60 is at most -50, the target is
	/// -100 (open). Any positive speed closes the panel to 0.
	/// </summary>
	public void RecoverPos(float speed)
	{
		group.CanOperate = false;
		dealing = true;
		float target = 0;
		if(ishorizontal)
		{
			if(speed > 0)
			{
				if(slidetran.anchoredPosition.y > tran.rect.width / 2)
				{
					target = tran.rect.width * 1;
				}
				else
				{
					target = 0;
				}
			}
			else
			{
				target = 0;
			}
		}
		else
		{
			if(speed <= 0)
			{
				if(slidetran.anchoredPosition.x <= - tran.rect.height / 2)
				{
					target = -tran.rect.height * 1;
				}
				else
				{
					target = 0;
				}
			}
			else
			{
				target = 0;
			}
		}
		
		StartCoroutine(RecoverAnimation(target));
	}

	/// <summary>
	/// Each frame moves 40% of the remaining distance. The loop tests that step, so it stops once a
	/// step is 10 or less and then jumps the rest. From -60 to -100 the steps are -16 and -9.6,
	/// followed by a jump of -14.4.
	/// </summary>
	public IEnumerator RecoverAnimation(float target)
	{
		if(recovering) yield break;
		float startpos = 0;
		if(ishorizontal) startpos = slidetran.anchoredPosition.y;
		else startpos = slidetran.anchoredPosition.x;

		float curpos = startpos;
		float offset = target - startpos;

		while(Mathf.Abs(offset) > 10)
		{
			recovering = true;
			yield return null;

			curpos = Mathf.Lerp(startpos, target, 0.4f);
			offset = curpos - startpos;
			if(ishorizontal)
			{
				slidetran.anchoredPosition += new Vector2(0, offset);
				startpos = slidetran.anchoredPosition.y;
			}
			else
			{
				slidetran.anchoredPosition += new Vector2(offset, 0);
				startpos = slidetran.anchoredPosition.x;
			}
		}
		offset = target - startpos;
		if(ishorizontal)
		{
			slidetran.anchoredPosition += new Vector2(0, offset);
		}
		else
		{
			slidetran.anchoredPosition += new Vector2(offset, 0);
		}
		// Only the closed position frees the row and the group. An open panel stays frozen until
		// it is animated or set back to 0.
		if((ishorizontal && slidetran.anchoredPosition.y.Equals(0)) 
		   || (!ishorizontal && slidetran.anchoredPosition.x.Equals(0)))
		{
			dealing = false;
			group.CanOperate = true;
		}
		else dealing = true;

		recovering = false;
	}

	/// <summary>
	/// The overshoot margin is Global.dp2px(20). Horizontal y spans -20dp up to the panel width;
	/// vertical x spans minus the row height minus 20dp up to 20dp.
	/// </summary>
	public void ClampPos()
	{
		float hight = Global.dp2px(20);
		if(ishorizontal)
		{
			slidetran.anchoredPosition = new Vector2(slidetran.anchoredPosition.x, Mathf.Clamp(slidetran.anchoredPosition.y, -(hight), slidetran.rect.width * 1));
		}
		else
		{
			slidetran.anchoredPosition = new Vector2(Mathf.Clamp(slidetran.anchoredPosition.x, -tran.rect.height * 1 - (hight), hight), slidetran.anchoredPosition.y);
		}
	}

	public void BackToOriginalPos()
	{
		StartCoroutine(RecoverAnimation(0));
	}

	public void BackToOriginalPosImmediately()
	{
		// Stops any running recover animation and clears its flag, so later recover animations
		// can still start.
		StopAllCoroutines();
		recovering = false;
		if(ishorizontal)
		{
			slidetran.anchoredPosition = new Vector2(slidetran.anchoredPosition.x, 0);
		}
		else
		{
			slidetran.anchoredPosition = new Vector2(0, slidetran.anchoredPosition.y);
		}
		// These are reset here because the stopped coroutine never reaches its own reset.
		dealing = false;
		group.CanOperate = true;
	}
}
