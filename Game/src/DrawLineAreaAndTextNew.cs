/*
 * Drives a line chart: SetValues hands one value array and its maximum to both the area polygon
 * and the line, then places one text label per value along the bottom edge of targettran. Labels
 * stay in textcontainer and are rebuilt only when the label count changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class DrawLineAreaAndTextNew : MonoBehaviour
{



	public DrawLinePolygonNew polygon;
	public LineUIForLine line;

	public Text textprefabM;
	Text[] textcontainer;
	public RectTransform targettran;

	/// <summary>
	/// The area polygon is always given a 0.6 second reveal here.
	/// </summary>
	public void SetValues (float[] fvalin, int maxv, string[] texts)
	{
		polygon.DrawPolygon (fvalin, maxv, 0.6f);
		SetHTexts (texts, targettran);
		line.DrawLineUI (fvalin, maxv);
	}



	void SetHTexts (string[] values, RectTransform target)
	{
		if (textcontainer == null || textcontainer.Length != values.Length) {
			InitText (values);
		}

		float hplus = Global.dp2px (14f);
		// Labels are spread evenly from the left edge to the right edge: a width of 300 with four
		// labels gives xlen 100 and label positions of -150, -50, 50 and 150 from the centre, 14
		// dp below the bottom edge.
		float xlen = target.rect.width / (values.Length - 1f);
		for (int i = 0; i < values.Length; i++) {
			Vector2 hv = new Vector2 (xlen * i - target.rect.width * .5f, -target.rect.height * .5f - hplus);

			textcontainer [i].rectTransform.sizeDelta = new Vector2 (target.rect.width / (values.Length - 1f), Global.dp2px (15f));
			textcontainer [i].rectTransform.anchoredPosition = new Vector3 (hv.x, hv.y, 0);
			textcontainer [i].text = values [i];
		}
	}

	/// <summary>
	/// Destroys the earlier labels before creating the new set under targettran.
	/// </summary>
	void InitText (string[] values)
	{
		int i = 0;
		if (textcontainer != null) {
			for (i = 0; i < textcontainer.Length; i++) {
				Destroy (textcontainer [i].gameObject);
			}
		}
		textcontainer = new Text[values.Length];
		for (i = 0; i < values.Length; i++) {
			textcontainer [i] = Instantiate (textprefabM) as Text;
			textcontainer [i].transform.SetParent (targettran, false);
			textcontainer [i].rectTransform.localScale = Vector3.one;
			textcontainer [i].fontSize = (int)Global.dp2px (12);
			textcontainer [i].color = new Color32 (59, 59, 59, 255);

		}
	}
}
