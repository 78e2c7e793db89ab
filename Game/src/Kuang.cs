/*
 * A selectable grid cell that reports its assigned index when its Button is clicked, and shows its
 * frame by changing the alpha of its Image: full, half for the enemy's selection, or none.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Kuang : MonoBehaviour
{
	private const float WAITTIME = 0.1f;
	private int number;
	private Button button;

	public delegate void PositionClickEventHandler (int pos);
	public event PositionClickEventHandler onPositionClick;

	void Awake()
	{
		button = GetComponent<Button> ();
		button.onClick.AddListener (onClick);
	}

	public void setIndex(int index)
	{
		// The index is 0 until this is called, so clicks before then report 0.
		number = index;
	}

	void onClick()
	{
		if (onPositionClick != null)
			onPositionClick (number);
	}

	public void showFrame()
	{
		Color32 c = new Color32 (255, 255, 255, 255);
		GetComponent<Image> ().color = c;
	}

	public void showEnemySelectFrame()
	{
		Color32 c = new Color32 (255, 255, 255, 128);
		GetComponent<Image> ().color = c;
	}

	public void hideFrame()
	{
		Color32 c = new Color32 (255, 255, 255, 0);
		GetComponent<Image> ().color = c;
	}

	public void flashFrame()
	{
		StartCoroutine (flash());
	}

	/// <summary>
	/// Toggles the frame every 0.1 seconds: on, off, on, off, on, off, on. That takes about 0.6
	/// seconds and leaves the frame shown.
	/// </summary>
	IEnumerator flash()
	{
		showFrame ();
		yield return new WaitForSeconds (WAITTIME);
		hideFrame ();
		yield return new WaitForSeconds (WAITTIME);
		showFrame ();
		yield return new WaitForSeconds (WAITTIME);
		hideFrame ();
		yield return new WaitForSeconds (WAITTIME);
		showFrame ();
		yield return new WaitForSeconds (WAITTIME);
		hideFrame ();
		yield return new WaitForSeconds (WAITTIME);
		showFrame ();
	}
}
