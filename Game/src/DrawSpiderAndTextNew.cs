/*
 * Wraps two radar polygons drawn over the same area and, at Start, rings them with one label per
 * entry of Global.PropertyList.
 */
using UnityEngine;
using UnityEngine.UI;

public class DrawSpiderAndTextNew : MonoBehaviour
{
	public DrawSpiderPolygonNew polygon;
	public DrawSpiderPolygonNew polygon2;
	public Text textprefab;
	public RectTransform targettran;

	Text[] textcontainer;

	// Use this for initialization
	void Start ()
	{
		SetTexts (Global.PropertyList, targettran);
	}

	public void DrawPolygon (float[] fvalin, float[] fmaxvalin, float anitime)
	{
		polygon.DrawPolygon (fvalin, fmaxvalin, anitime);
	}

	public void DrawAnotherPolygon (float[] fvalin, float[] fmaxvalin, float anitime)
	{
		polygon2.DrawPolygon (fvalin, fmaxvalin, anitime);
	}

	void SetTexts (string[] values, RectTransform target)
	{
		textcontainer = new Text[values.Length];
		for (int i = 0; i < values.Length; i++) {
			// The first label sits straight up at 90 degrees, and later ones step counterclockwise
			// by 360/n degrees on a circle whose radius is 0.3 times the smaller side.
			float ang = 360f / values.Length * i + 90;
			float width = Mathf.Min (target.rect.width, target.rect.height);
			float xplus = width * .1f;
			float yplus = width * .08f;

			// The extra push moves each label away from the centre: left or right by 0.1 and up or
			// down by 0.08 of the smaller side. Labels exactly at the top or bottom get no
			// sideways push and 1.4 times the vertical one; with six labels, i = 0 lands at 90 and
			// i = 3 at 270.
			ang = (ang + 360f) % 360f;
			if (ang >= 0 && ang <= 180) {
				//y++
			} else {
				yplus *= -1;
			}

			if (ang > 90 && ang < 270) {
				xplus *= -1;
			} else if (ang.Equals (90f) || ang.Equals (270f)) {
				yplus *= 1.4f;
				xplus *= 0;
			}

			Vector2 hv = new Vector2 (Mathf.Cos (((360f / values.Length * i) + 90) * Mathf.PI / 180f) * width * .3f + xplus,
				             Mathf.Sin (((360f / values.Length * i) + 90) * Mathf.PI / 180f) * width * .3f + yplus);

			textcontainer [i] = Instantiate (textprefab) as Text;
			textcontainer [i].transform.SetParent (transform, false);
			textcontainer [i].rectTransform.localScale = Vector3.one;
			textcontainer [i].rectTransform.sizeDelta = new Vector2 (Global.dp2px (80f), Global.dp2px (20f));
			textcontainer [i].rectTransform.anchoredPosition = new Vector3 (hv.x, hv.y, 0);
			textcontainer [i].text = values [i];
			textcontainer [i].fontSize = (int)Global.dp2px (14f);
		}
	}
}
