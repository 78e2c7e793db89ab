/*
 * Swipeable intro pages with a row of indicator dots. Pages sit side by side at multiples of this
 * component's width, shifted left by offset. Drags change offset directly, and on release
 * AdjustPos animates it to the chosen page. index is the page nearest the offset, and each change
 * of it resizes the dots through SelectPoint. Hide destroys the whole object.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using LitJson;

public class WhatisNew : MonoBehaviour
{
	public GameObject[] Pages;
	public RectTransform img1;
	public RectTransform img2;
	public RectTransform img3;
	public RectTransform btn1;

	/// <summary>
	/// Horizontal scroll in pixels, from 0 at the first page to (pages - 1) times the width at the
	/// last.
	/// </summary>
	private float offset;
	private RectTransform tran;
	private int index;
	private int oldindex;
	
	private Image[] points;
	
	public Image prefab;
	
	private void Start()
	{
		tran = GetComponent<RectTransform> ();
		Show ();
	}
	
	private void Update()
	{
		// Re-clamped and re-applied every frame, so the layout follows changes in width.
		offset = Mathf.Clamp (offset, 0, (Pages.Length - 1) * tran.rect.width);
		for (int i = 0; i < Pages.Length; i++) 
		{
			RectTransform rt = Pages[i].GetComponent<RectTransform>();
			rt.anchoredPosition = new Vector2(-offset + i * tran.rect.width,0);
			
		}
		
	}

	public void Hide()
	{
		DestroyImmediate (gameObject);
	}
	
	/// <summary>
	/// Stretches each page over its parent, lays out the images and the button with screen-relative
	/// anchors, then builds one dot per page and highlights the first.
	/// </summary>
	private void Show()
	{
		offset = 0;
		
		for (int i = 0; i < Pages.Length; i++) 
		{
			RectTransform rt = Pages[i].GetComponent<RectTransform>();
			rt.anchorMax = Vector3.one;
			rt.anchorMin = Vector3.zero;
			rt.anchoredPosition = new Vector2(-offset + i * tran.rect.width,0);
			
		}
	
		// Anchors are screen fractions: each image is 290 dp wide and centered, its top is at 90%
		// of the height, and it is 429 dp tall. Zeroed offsets let the anchors alone set the size.
		img1.anchorMax = new Vector2 (0.5f + Global.dp2px (145) / Screen.width, 0.9f);
		img1.anchorMin = new Vector2 (0.5f - Global.dp2px (145) / Screen.width, 0.9f - Global.dp2px (429) / Screen.height);
		img1.offsetMax = Vector2.zero;
		img1.offsetMin = Vector2.zero;
		
		img2.anchorMax = new Vector2 (0.5f + Global.dp2px (145) / Screen.width, 0.9f);
		img2.anchorMin = new Vector2 (0.5f - Global.dp2px (145) / Screen.width, 0.9f - Global.dp2px (429) / Screen.height);
		img2.offsetMax = Vector2.zero;
		img2.offsetMin = Vector2.zero;
		
		img3.anchorMax = new Vector2 (0.5f + Global.dp2px (145) / Screen.width, 0.9f);
		img3.anchorMin = new Vector2 (0.5f - Global.dp2px (145) / Screen.width, 0.9f - Global.dp2px (429) / Screen.height);
		img3.offsetMax = Vector2.zero;
		img3.offsetMin = Vector2.zero;
		
		// The button is 155 dp wide, centered, and spans from 97 to 136 dp above the bottom.
		btn1.anchorMax = new Vector2 (0.5f + Global.dp2px (77.5f) / Screen.width, Global.dp2px (136) / Screen.height );
		btn1.anchorMin = new Vector2 (0.5f - Global.dp2px (77.5f)/ Screen.width , Global.dp2px (97) / Screen.height );
		btn1.offsetMax = Vector2.zero;
		btn1.offsetMin = Vector2.zero;
		
		Init (Pages.Length);
		index = 0;
		oldindex = 0;

		SelectPoint (index);
	}
	
	public void StartSlide(BaseEventData e)
	{
		// Stops a running AdjustPos so the new drag takes over offset.
		StopAllCoroutines();
	}
	
	public void OnSlide(BaseEventData a)
	{
		// Multi-touch drags are ignored.
		if (Input.touchCount > 1)
		{
			return;
		}
		PointerEventData e = (PointerEventData)a;
		// A rightward drag has positive delta, lowers offset and moves toward earlier pages.
		offset -= e.delta.x;
		offset = Mathf.Clamp (offset, 0, (Pages.Length - 1) * tran.rect.width);
		for (int i = 0; i < Pages.Length; i++) 
		{
			RectTransform rt = Pages[i].GetComponent<RectTransform>();
			rt.anchoredPosition = new Vector2(-offset + i * tran.rect.width,0);
		}

		// Rounds to the nearest page. With width 400 and offset 250, 0.5 + 0.625 floors to 1.
		index = Mathf.FloorToInt( 0.5f + offset / tran.rect.width);
			

		if (oldindex != index) 
		{
			oldindex = index;
			SelectPoint (index);
		}
	}


	public void EndSlide(BaseEventData a)
	{
		if (Input.touchCount > 1)
		{
			return;
		}
		PointerEventData e = (PointerEventData)a;
		// A release whose last-frame move exceeds 10 pixels steps one page from the nearest page:
		// back for a rightward flick, forward for a leftward one. The clamp keeps the result on a
		// real page.
		if (Mathf.Abs (e.delta.x) > 10) 
		{
			index = index- (e.delta.x > 0 ? 1 : -1);
		}
		index = Mathf.Clamp (index, 0, Pages.Length - 1);
		StartCoroutine (AdjustPos ());
	}
	
	private IEnumerator AdjustPos()
	{
		// taroff is the distance left to the target page. offset moves at two widths per second,
		// and the last step is cut so it lands exactly. With width 400, offset 250 and index 1,
		// taroff is 150 and takes about 0.19 s.
		float taroff = index * tran.rect.width - offset;
		float sign = Mathf.Sign (taroff);
		float speed = tran.rect.width * 2;
		float oset = 0;
		while (Mathf.Abs(oset) < Mathf.Abs(taroff)) 
		{	
			if(Mathf.Abs(oset +sign * speed * Time.deltaTime) > Mathf.Abs(taroff))
			{
				offset += taroff - oset;
				oset = taroff;
			}
			else
			{
				offset += sign * speed * Time.deltaTime;	
				oset += sign * speed *Time.deltaTime;
			}

			for(int i = 0 ; i < Pages.Length ; i++)
			{
				RectTransform tr = Pages[i].GetComponent<RectTransform>();
				tr.anchoredPosition = new Vector2(-offset + i * tran.rect.width,0);
			}
			index = Mathf.FloorToInt( 0.5f + offset / tran.rect.width);
			
			
			if (oldindex != index) 
			{
				oldindex = index;
				SelectPoint (index);
			}
			
			yield return null;
		}
	}

	/// <summary>
	/// Creates num dots from prefab under this transform. They are anchored bottom-center, 21 dp
	/// up, at (i - (num - 1) / 2) times 23 dp; for three dots x is -23, 0 and 23 dp.
	/// </summary>
	public void Init(int num)
	{
		points = new Image[num];
		for (int i = 0; i < num; i++) 
		{
			points[i] = Instantiate (prefab);
			points[i].transform.SetParent(tran );
			points[i].rectTransform.anchorMin = new Vector2 (0.5f, 0 );
			points[i].rectTransform.anchorMax = new Vector2 (0.5f, 0 );
			points[i].rectTransform.offsetMax = new Vector2 (Global.dp2px(4),Global.dp2px(8));
			points[i].rectTransform.offsetMin = new Vector2 (-Global.dp2px(4), 0);
			points[i].preserveAspect = true;
			points[i].color = new Color32(255,255,255,153);
			points[i].rectTransform.anchoredPosition = new Vector2((i - (points.Length-1)*0.5f) * Global.dp2px(23), Global.dp2px(21));
			points[i].rectTransform.localScale = Vector3.one;
			points[i].sprite = Global.LoadSprite ("Textures/bgpot");
		}
		
		
	}
	
	public void SelectPoint(int index)
	{
		// The selected dot widens from 8 to 16 dp and the others go back to 8 dp. The clamp makes
		// out-of-range values pick an end dot.
		index = Mathf.Clamp (index,0,points.Length-1);
		for (int i = 0; i < points.Length; i++) 
		{
			if(i != index)
			{
				points[i].rectTransform.offsetMax = new Vector2 (Global.dp2px(4),Global.dp2px(8));
				points[i].rectTransform.offsetMin = new Vector2 (-Global.dp2px(4), 0);
				
			}
			else
			{
				points[index].rectTransform.offsetMax = new Vector2 (Global.dp2px(8),Global.dp2px(8));
				points[index].rectTransform.offsetMin = new Vector2 (-Global.dp2px(8), 0);
				
			}
			// Setting offsets moves the anchored position, so the position is set again
			// afterwards.
			points[i].rectTransform.anchoredPosition = new Vector2((i - (points.Length-1)*0.5f) * Global.dp2px(23), Global.dp2px(21));
		}
	}
}
