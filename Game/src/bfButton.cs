/*
 * Button frame that holds its text and text styling as strings; the constructor sets its frame
 * type.
 */
using UnityEngine;

public class bfButton : BaseFrame {
	public string text;
	public string textColor;
	public string textSize;
	public string textAlignment;
	public string textFontStyle;
	public string textFont;
	public bfButton ()
	{
		type = BaseFrameType.bfButton;
	}
}
