/*
 * Shows one named stat as a text label and an animated fill bar. SetPos lays the parts out
 * relative to trans[0] and should run first. Draw then sets the text and colour and starts a
 * coroutine that waits until MainPageAnimation stops animating before growing the fill.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class DrawSingleProperty : MonoBehaviour
{
	public RectTransform[] trans;
	public string propertystr;

	public Image propertybg;
	public Image propertyval;
	public Text label;

	public void SetPos ()
	{
		// trans[1] and trans[2] become a full-width strip 4dp tall along the bottom of trans[0],
		// and trans[3] takes the area above 6dp.
		trans[1].anchorMax = new Vector2 (1, Global.dp2px(4)/trans[0].rect.height);
		trans[1].anchorMin = Vector2.zero;

		trans[2].anchorMax = new Vector2 (1,Global.dp2px(4)/trans[0].rect.height);
		trans[2].anchorMin = Vector2.zero;

		trans[3].anchorMax = Vector2.one;
		trans[3].anchorMin = new Vector2(0, Global.dp2px(6)/trans[0].rect.height);

		propertyval.sprite = Global.LoadSprite ("Textures/bgprorect");

		label.fontSize = (int)Global.dp2px (13);
	}

	public void Draw (int val, int maxval)
	{
		// Unity cannot start a coroutine on an inactive object, so bars that are not active are
		// left as they are.
		if (!isActiveAndEnabled) {
			return;
		}
		label.text = propertystr+" : "+val;
		propertyval.color = Global.GetPropertyColor (propertystr);
		// The fill target is val/maxval, so 30 of 60 gives 0.5.
		StartCoroutine(DoAnimation(propertyval,val*1f/maxval));

	}
	
	private IEnumerator DoAnimation(Image img,float val){

		
		while (MainPageAnimation.GetInstance().Animating) {
			yield return null;
		}
		
		img.type=Image.Type.Filled;
		// The fill rises by 1 per second from zero and is capped at 1, so a target of 0.5 takes
		// about half a second.
		val = Mathf.Min(1,val);
		float ori = 0;
		while (ori<val) {
			yield return null;
			ori = ori + Time.deltaTime*1;
			if(ori>val){
				ori=val;
			}
			img.fillAmount = ori;
		}
		img.fillAmount = val;
	}
}
