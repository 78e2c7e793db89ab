/*
 * Draws the area under a line chart from six column-wide image pairs, one pair per gap between
 * neighbouring points, and sweeps a cover across it. DrawPolygon skips layout when the values and
 * maximum match the previous call. Otherwise it hides every pair and re-anchors the ones it needs,
 * and each call with a nonzero length then starts DrawAnimation. Start must run first, since it
 * sets tran and creates the pairs that DrawPolygon uses.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class DrawLinePolygonNew : MonoBehaviour
{

	public GameObject ImageA;
	public GameObject ImageB;
	public RectTransform animatetran;
	/// <summary>
	/// One segment per column, so vals can describe at most seven points.
	/// </summary>
	GameObject[] Asuit = new GameObject[6];
	GameObject[] Bsuit = new GameObject[6];

	/// <summary>
	/// lastvalues and lastmaxvalue cache the previous input; lastmaxvalue starts at 0, so the first
	/// nonzero maximum always forces a layout.
	/// </summary>
	float[] lastvalues;
	int lastmaxvalue;


	RectTransform tran;

	void CopyArray (float[] vals)
	{
		lastvalues = new float[vals.Length];
		for (int i = 0; i < lastvalues.Length; i++) {
			lastvalues [i] = vals [i];
		}
	}

	// Use this for initialization
	void Start ()
	{

		tran = GetComponent<RectTransform> ();
		InitObjSuit ();
	}



	/// <summary>
	/// Pair i spans the column from i/6 to (i+1)/6 of the width and starts hidden; Bsuit is also 2
	/// dp wider and 1 dp taller than its anchors.
	/// </summary>
	void InitObjSuit ()
	{
		for (int i = 0; i < 6; i++) {
			Asuit [i] = Instantiate (ImageA)as GameObject;
			Asuit [i].transform.SetParent (transform, false);
			Asuit [i].GetComponent<RectTransform> ().anchorMin = new Vector2 (i * 1f / 6, 0);
			Asuit [i].GetComponent<RectTransform> ().anchorMax = new Vector2 ((i + 1) * 1f / 6, 1);
			Bsuit [i] = Instantiate (ImageB)as GameObject;
			Bsuit [i].transform.SetParent (transform, false);
			Bsuit [i].GetComponent<RectTransform> ().anchorMin = new Vector2 (i * 1f / 6, 0);
			Bsuit [i].GetComponent<RectTransform> ().anchorMax = new Vector2 ((i + 1) * 1f / 6, 1);
			Asuit [i].GetComponent<Image> ().enabled = false;
			Bsuit [i].GetComponent<Image> ().enabled = false;
			Bsuit [i].GetComponent<RectTransform> ().sizeDelta = new Vector2 (Global.dp2px (2f), Global.dp2px (1f));
		}
	}

	public void DrawPolygon (float[] vals, int maxvalue, float anilength)
	{
		if (!this.isActiveAndEnabled) {
			return;
		}

		bool recalculate = false;

		// A copy of vals is stored rather than the array itself, so a caller who edits its array
		// in place and passes it again still gets a recalculation.
		if (lastvalues == null) {
			CopyArray (vals);
			recalculate = true;
		} else {
			if (lastvalues.Length != vals.Length) {

				CopyArray (vals);
				recalculate = true;
			} else {
				for (int i = 0; i < lastvalues.Length; i++) {
					if (!lastvalues [i].Equals (vals [i])) {
						recalculate = true;
						CopyArray (vals);
						break;
					}
				}
			}
		}

		if (lastmaxvalue != maxvalue) {
			lastmaxvalue = maxvalue;
			recalculate = true;
		}

		if (recalculate) {

			//置空

			for (int i = 0; i < 6; i++) {
				Asuit [i].GetComponent<Image> ().enabled = false;
				Bsuit [i].GetComponent<Image> ().enabled = false;

			}

			int length = vals.Length;
			float[] hArr = new float[length];
			float movelen = tran.rect.height;
			float pers = movelen / maxvalue;
			for (int i = 0; i < length; i++) {
				hArr [i] = vals [i] * pers;
			}





			// For each neighbouring pair, Asuit covers from the higher point up to the top and is
			// shown only when that point is below the maximum. Bsuit covers the band between the
			// two points and is mirrored with a -1 x scale when the line falls. Example with
			// maximum 10 and values 8 then 4: Asuit spans 0.8 to 1, and Bsuit spans 0.4 to 0.8,
			// mirrored.
			for (int i = 0; i < length - 1; i++) {
				float fillscale = 1;
				// Equal neighbours have no sloped band, so only Asuit is used.
				if (vals [i] .Equals( vals [i + 1])) {
					if (vals [i] < maxvalue) {
						Asuit [i].GetComponent<Image> ().enabled = true;
						fillscale = vals [i] * 1f / maxvalue;
						Asuit [i].GetComponent<RectTransform> ().anchorMin = new Vector2 (Bsuit [i].GetComponent<RectTransform> ().anchorMin.x, fillscale);
					}
				} else if (vals [i] > vals [i + 1]) {
					if (vals [i] < maxvalue) {
						Asuit [i].GetComponent<Image> ().enabled = true;
						fillscale = vals [i] * 1f / maxvalue;
						Asuit [i].GetComponent<RectTransform> ().anchorMin = new Vector2 (Bsuit [i].GetComponent<RectTransform> ().anchorMin.x, fillscale);
					}
					Bsuit [i].GetComponent<Image> ().enabled = true;
					Bsuit [i].GetComponent<RectTransform> ().anchorMin = new Vector2 (Bsuit [i].GetComponent<RectTransform> ().anchorMin.x, vals [i + 1] * 1f / maxvalue);
					Bsuit [i].GetComponent<RectTransform> ().anchorMax = new Vector2 (Bsuit [i].GetComponent<RectTransform> ().anchorMax.x, vals [i] * 1f / maxvalue);
					Bsuit [i].GetComponent<RectTransform> ().localScale = new Vector3 (-1, 1, 1);
				} else {
					if (vals [i + 1] < maxvalue) {
						Asuit [i].GetComponent<Image> ().enabled = true;
						fillscale = vals [i + 1] * 1f / maxvalue;
						Asuit [i].GetComponent<RectTransform> ().anchorMin = new Vector2 (Bsuit [i].GetComponent<RectTransform> ().anchorMin.x, fillscale);
					}
					Bsuit [i].GetComponent<Image> ().enabled = true;
					Bsuit [i].GetComponent<RectTransform> ().anchorMin = new Vector2 (Bsuit [i].GetComponent<RectTransform> ().anchorMin.x, vals [i] * 1f / maxvalue);
					Bsuit [i].GetComponent<RectTransform> ().anchorMax = new Vector2 (Bsuit [i].GetComponent<RectTransform> ().anchorMax.x, vals [i + 1] * 1f / maxvalue);
					Bsuit [i].GetComponent<RectTransform> ().localScale = new Vector3 (1, 1, 1);
				}



			}
		}



		// Runs even when nothing was recalculated, so each call replays the sweep.
		if (!anilength.Equals (0f)) {
			StartCoroutine (DrawAnimation (anilength));
		}
	}

	//board animation
	IEnumerator DrawAnimation (float length)
	{
		// Slides animatetran from x = 0 to its own width over length seconds, one step per frame,
		// then hides it. With length 0.6 at 60 frames per second that is about 36 steps, and the
		// last step is clamped to exactly the full width.
		animatetran.gameObject.SetActive (true);
		if (length.Equals (0f)) {
			animatetran.anchoredPosition = new Vector2 (animatetran.rect.width, 0);
			//set scale to 1
			GetComponent<RectTransform> ().localScale = Vector3.one;
		} else {
			float currenttime = 0f;
			float scale = 0;
			while (currenttime < length) {
				currenttime += Time.deltaTime;
				if (currenttime > length) {
					currenttime = length;
				}
				scale = currenttime / length;

				animatetran.anchoredPosition = new Vector2 (animatetran.rect.width * scale, 0);
				yield return null;
			}

		}
		animatetran.gameObject.SetActive(false);

	}




	private float CalculateFillAmount (float angle)
	{
		return (-0.0000217629f * angle * angle + 0.0130763f * angle - 0.000672902f);
	}

	/// <summary>
	/// Orders its arguments so A is the larger, then returns, in degrees, the angle whose tangent
	/// is the column width (from lastvalues.Length) over their difference; equal inputs give 0.
	/// </summary>
	private float CalculateAngle (float A, float B)
	{
		float ang = 0;

		if (A.Equals (B)) {
			ang = 0;
		} else {
			if (A < B) {
				float helper = 0;
				helper = A;
				A = B;
				B = helper;
			}
			ang = Mathf.Atan (tran.rect.width / (lastvalues.Length - 1f) / (A - B)) * Mathf.Rad2Deg;

		}
		return ang;
	}
}
