/*
 * Sets up a picker wheel on this object with the numbers 1 to 100. The same list object goes to
 * both groups, the rect is stretched along the chosen axis by 41/18 of the parent size on each
 * side, and each slot of this object's own RollingUIGroup is sized and given a zero angle
 * increment.
 */
using UnityEngine;
using System.Collections.Generic;

public class SetSizeAndPos : MonoBehaviour {

	private RectTransform parenttrans;
	private RectTransform trans;
	public RollingUIGroup group1;
	public RollingUIGroup group2;
	public bool horizontal;

	private List<string> showlist;
	// Use this for initialization
	void Start ()
	{
		showlist = new List<string>();
		// Runs from 1 to 100 inclusive.
		for (int i= 1; i < 101; i++) {
			showlist.Add(i.ToString());
		}
		group1.SetShowList (showlist);
		group2.SetShowList (showlist);
		parenttrans = transform.parent.GetComponent<RectTransform> ();
		trans = GetComponent<RectTransform> ();
		if (horizontal) {
			trans.offsetMin = new Vector2 (-parenttrans.rect.width / 18f * 41, 0);
			trans.offsetMax = new Vector2 (parenttrans.rect.width / 18f * 41, 0);
		} else {
			trans.offsetMin = new Vector2 (0, -parenttrans.rect.height / 18f * 41);
			trans.offsetMax = new Vector2 (0, parenttrans.rect.height / 18f * 41);
		}

		RollingUIGroup r = GetComponent<RollingUIGroup> ();;
		for (int i = 0; i < r.rolluis.Length; i++) {
			r.rolluis[i].SetSize();
			r.rolluis[i].SetAngle(0);
		}
	}

	/// <summary>
	/// Swaps the shared list for both groups; slots are not refilled until a group's Init runs.
	/// </summary>
	private void InitList(List<string> list)
	{
		showlist = list;
		group1.SetShowList (showlist);
		group2.SetShowList (showlist);
	}
}
