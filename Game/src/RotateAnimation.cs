/*
 * Spins rt clockwise by 24° every frame between Play and Stop, pinning it at the anchor.
 */
using UnityEngine;
using System.Collections;

public class RotateAnimation : MonoBehaviour {
	public RectTransform rt;

	public void Play()
	{
		StartCoroutine (Rotate ());	
	}

	public void Stop()
	{
		// Stops every coroutine on this behaviour, not only the one started by Play.
		StopAllCoroutines ();
	}

	IEnumerator Rotate()
	{
		while (true) {
			rt.eulerAngles += new Vector3 (0, 0, -24);
			// The position is reset each frame so the spin stays centred on the anchor.
			rt.anchoredPosition = Vector2.zero;
			yield return null;
		}
	}
}
