/*
 * Copies an Element's sprite, colour, scale, anchors, position and rotation onto this object's
 * Image and RectTransform, and stores that RectTransform in element.tran.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PanelPB : MonoBehaviour
{
	public Element element;
	public void SetShow(Element ele)
	{
		element = ele;
		Image img = GetComponent<Image>();
		img.sprite = element.picture;
		img.color = element.color;
		RectTransform rct =  GetComponent<RectTransform>();
		element.tran = rct;
		rct.localScale = element.scale;
		// rect holds the anchor minimum in x,y and the maximum in width,height. A reversed pair is
		// swapped and that axis mirrored, so x 0.8 with width 0.2 gives anchors 0.2 to 0.8 and a
		// negative x scale.
		if (element.rect.x > element.rect.width) 
		{
			float x;
			x = element.rect.x;
			element.rect.x = element.rect.width;
			element.rect.width = x;
			rct.localScale = new Vector3 (-rct.localScale.x, rct.localScale.y, rct.localScale.z);
		}
		if (element.rect.y > element.rect.height) 
		{
			float y;
			y = element.rect.y;
			element.rect.y = element.rect.height;
			element.rect.height = y;
			rct.localScale = new Vector3 (rct.localScale.x, -rct.localScale.y, rct.localScale.z);
		}
		rct.anchorMin = new Vector2 (element.rect.x, element.rect.y);
		rct.anchorMax = new Vector2 (element.rect.width, element.rect.height);
		rct.anchoredPosition = element.position;
		rct.eulerAngles = element.rotation;
	}
}
