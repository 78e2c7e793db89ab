/*
 * Draws a hexagonal radar shape from six rotated wedge images per set. Each value is divided by
 * its own maximum, and for every pair of neighbouring axes one wedge, scaled to the larger ratio,
 * is shown with a fill amount derived from the edge between them. Layout is skipped when the
 * values and maxima match the last call. A nonzero animation length grows the whole object from
 * zero to its original scale.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class DrawSpiderPolygonNew : MonoBehaviour
{

	public GameObject ImageA;
	public GameObject ImageB;
	GameObject[] Asuit = new GameObject[6];
	GameObject[] Bsuit = new GameObject[6];

	float[] lastvalues;
	float[] lastmaxvalues;

	/// <summary>
	/// DrawPolygon can arrive before Start, so setup runs on whichever comes first, and inited
	/// keeps it from running twice.
	/// </summary>
	bool inited;

	void CopyArray (float[] vals)
	{
		lastvalues = new float[vals.Length];
		for (int i = 0; i < lastvalues.Length; i++) {
			lastvalues [i] = vals [i];
		}
	}

	void CopyArrayM (float[] vals)
	{
		lastmaxvalues = new float[vals.Length];
		for (int i = 0; i < lastmaxvalues.Length; i++) {
			lastmaxvalues [i] = vals [i];
		}
	}

	// Use this for initialization
	void Start ()
	{
		if (!inited) {
			InitObjSuit ();


		}
	}

	Vector3 oriscale;

	void InitObjSuit ()
	{
		inited = true;
		for (int i = 0; i < 6; i++) {
			Asuit [i] = Instantiate (ImageA)as GameObject;
			Asuit [i].transform.SetParent (transform, false);
			// Asuit wedges point every 60 degrees clockwise, and each Bsuit sits 30 degrees
			// counterclockwise of its Asuit.
			Asuit [i].transform.eulerAngles = new Vector3 (0, 0, -60 * i);
			Bsuit [i] = Instantiate (ImageB)as GameObject;
			Bsuit [i].transform.SetParent (transform, false);
			Bsuit [i].transform.eulerAngles = new Vector3 (0, 0, -60 * i + 30);
			Asuit [i].GetComponent<Image> ().enabled = false;
			Bsuit [i].GetComponent<Image> ().enabled = false;
		}

		// Taken once here; DrawAnimation grows the object back to this scale.
		oriscale = GetComponent<RectTransform> ().localScale;
	}

	public void DrawPolygon (float[] vals, float[] maxvals, float anilength)
	{
		if (!inited) {
			InitObjSuit ();
		}
		bool recalculate = false;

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

		if (lastmaxvalues == null) {
			CopyArrayM (maxvals);
			recalculate = true;
		} else {
			if (lastmaxvalues.Length != maxvals.Length) {

				CopyArrayM (maxvals);
				recalculate = true;
			} else {
				for (int i = 0; i < lastmaxvalues.Length; i++) {
					if (!lastmaxvalues [i].Equals (maxvals [i])) {
						recalculate = true;
						CopyArrayM (maxvals);
						break;
					}
				}
			}
		}

		if (recalculate) {

			//置空

			for (int i = 0; i < 6; i++) {
				Asuit [i].GetComponent<Image> ().enabled = false;
				Bsuit [i].GetComponent<Image> ().enabled = false;

			}

			// The extra last slot repeats the first ratio, so the last axis pairs with the first
			// and closes the loop: six values give seven ratios and six edges. Ratios are capped
			// at 1, so a value above its maximum, or a positive value over a zero maximum, draws
			// at the rim.
			float[] calvals = new float[vals.Length + 1];
			for (int i = 0; i < vals.Length; i++) {
				calvals [i] = Mathf.Min (vals [i] / maxvals [i], 1);
			}
			calvals [calvals.Length - 1] = Mathf.Min (vals [0] / maxvals [0], 1);



			for (int i = 0; i < calvals.Length - 1; i++) {
				float angle = CalculateAngle (calvals [i], calvals [i + 1]);
				float fillscale = 1;
				// The larger endpoint picks the wedge: Asuit when the first ratio is greater or
				// equal, otherwise Bsuit, and that wedge is scaled uniformly to the larger ratio.
				if (calvals [i] >= calvals [i + 1]) {
					Asuit [i].GetComponent<Image> ().enabled = true;
					fillscale = calvals [i];
					Asuit [i].GetComponent<RectTransform> ().localScale = new Vector3 (fillscale, fillscale, fillscale);
					Asuit [i].GetComponent<Image> ().fillAmount = CalculateFillAmount (60 - angle);
				} else {
					Bsuit [i].GetComponent<Image> ().enabled = true;
					fillscale = calvals [i + 1];
					Bsuit [i].GetComponent<RectTransform> ().localScale = new Vector3 (fillscale, fillscale, fillscale);
					Bsuit [i].GetComponent<Image> ().fillAmount = CalculateFillAmount (60 - angle);
				}

			}
		}



		if (!anilength.Equals (0f) && this.isActiveAndEnabled) {
			StartCoroutine (DrawAnimation (anilength));
		}
	}


	IEnumerator DrawAnimation (float length)
	{

		// Scales the whole object from zero up to oriscale over length seconds; a length of 0 sets
		// oriscale at once.
		if (length.Equals (0f)) {
			GetComponent<RectTransform> ().localScale = oriscale;
		} else {
			float currenttime = 0f;
			float scale = 0;
			while (currenttime < length) {
				currenttime += Time.deltaTime;
				if (currenttime > length) {
					currenttime = length;
				}
				scale = currenttime / length;

				GetComponent<RectTransform> ().localScale = oriscale * scale;
				yield return null;
			}

		}

	}

	private float CalculateFillAmount (float angle)
	{
		return (-0.0000217629f * angle * angle + 0.0130763f * angle - 0.000672902f);
	}

	/// <summary>
	/// With A the larger and B the smaller, B lies 60 degrees from A, so the edge between their
	/// tips meets A's axis at atan((√3/2)B / (A − B/2)) at A's tip. The result is 60 minus that
	/// angle, in degrees: A = 1 and B = 0.5 give 60 − 30 = 30, and equal inputs give 0.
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
			ang = 60 - Mathf.Atan (Mathf.Sqrt (3) / 2 * B / (A - B / 2)) / Mathf.Deg2Rad;

		}
		return ang;
	}
}
