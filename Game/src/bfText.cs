/*
 * Frame subclass that sets its type to bfText and holds text styling strings.
 */
using UnityEngine;
using LitJson;

public class bfText : BaseFrame {
	public string text;
	public string textColor;
	public string textSize;
	public string textAlignment;
	public string textFontStyle;
	public string textFont;
	public bfText() {
		type = BaseFrameType.bfText;
	}
}
