/*
 * Switches a text between the press colour and the normal colour for press feedback.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class TextAnimate : MonoBehaviour {
	public Text mytext;
	public Color32 presscolor = new Color32(255, 105, 80, 255);
	public Color32 normalcolor = new Color32(227, 227, 227, 255);

	public void SetRealColor()
	{
		mytext.color = presscolor;
	}

	public void SetNormalColor()
	{
		mytext.color = normalcolor;
	}
}
