/*
 * Wheel-style picker. A list of strings gets an empty entry at each end and is shown through the
 * choices labels as a window around curindex. SetShow fills the list and places the window, and
 * Slide moves it from drag events. choosedtext gets the centered entry whenever the index changes.
 * Each entry spans a third of ListArea's height in slideoffset.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class TextChoice : MonoBehaviour {

	private static TextChoice _instance;
	public List<Text> choices;
	public List<string> textstore;
	public RectTransform ListArea;
	public GameObject BGArea;
	private float slidespeed;
	[HideInInspector]
	public  int curindex;
	public int oldindex;
	public float slideoffset;
	[HideInInspector]
	public string choosedtext;

	public static TextChoice GetInstance()
	{
		return _instance;
	}
	
	void Awake()
	{
		_instance = this;	
	}

	public void SetShow(Text t)
	{
		//num
		textstore = new List<string> ();
		// Number mode puts 1 to 99 between two empty entries, so indexes 1 to 99 hold their own
		// values.
		textstore.Add (string.Empty);
		for (int i = 1; i < 100; i++) 
		{
			textstore.Add (i + "");
		}
		textstore.Add (string.Empty);
		
		int index = 0;
		if (!string.IsNullOrEmpty (t.text) && textstore.Contains (t.text)) 
		{
			index = textstore.IndexOf(t.text);
		}
		curindex = index;
		// The clamp keeps the window off the empty entries. Text "7" gives index 7, while empty or
		// unknown text gives 0, clamped to 1.
		curindex = Mathf.Clamp (curindex, 1, textstore.Count - 2);
		oldindex = curindex;
		slideoffset = curindex * (1f/3) *ListArea.rect.height;
		
		
		for (int i = 0; i < choices.Count; i++) 
		{
			// With three labels the middle one shows the current entry and the outer ones its
			// neighbors, or blanks at the ends.
			choices[i].text = textstore[curindex + i - 1];
		}
		BGArea.SetActive (true);
		
	}
	
	public void SetShow(List<string> textlist,string val)
	{
		int index = 0;
		textstore = new List<string> ();
		textstore.Add (string.Empty);
		textstore.AddRange (textlist);
		textstore.Add (string.Empty);

		if (!string.IsNullOrEmpty (val) && textstore.Contains (val)) 
		{
			index = textstore.IndexOf(val);
		}
		curindex = index;
		curindex = Mathf.Clamp (curindex, 1, textstore.Count - 2);
		oldindex = curindex;
		slideoffset = curindex * (1f/3) *ListArea.rect.height;
		
		
		for (int i = 0; i < choices.Count; i++) 
		{
			choices[i].text = textstore[curindex + i - 1];
		}
		BGArea.SetActive (true);
	}
	
	public void SetHide()
	{
		BGArea.SetActive (false);
	}

	public void Slide(BaseEventData e)
	{
		PointerEventData ee = (PointerEventData)e;
		// Speed is drag pixels per second. The offset change grows with its square but keeps its
		// sign, so fast flicks travel further. The index is the offset in thirds, truncated: 2.4
		// thirds gives 2.
		slidespeed = ee.delta.y * 1f / Time.deltaTime;
		slideoffset += Mathf.Abs(slidespeed / 10) * slidespeed * Time.deltaTime;
		curindex = (int)(slideoffset/ListArea.rect.height * 3);
		curindex = Mathf.Clamp (curindex, 1, textstore.Count - 2);
		slideoffset = Mathf.Clamp (slideoffset, 1f/3 * ListArea.rect.height, (float)(textstore.Count - 2)/3 * ListArea.rect.height);
		
		if (curindex != oldindex) 
		{
			for (int i = 0; i < choices.Count; i++) 
			{
				choices[i].text = textstore[curindex + i - 1];
			}
			oldindex = curindex;
			
			choosedtext = textstore[curindex];
		}
	}
}
