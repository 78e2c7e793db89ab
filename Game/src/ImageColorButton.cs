/*
 * While pressed, every listed image takes presscolor and a click sound plays. On release, each
 * image returns to normalcolor.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ImageColorButton : MonoBehaviour
{
	public Image[] myImages;
	public Color presscolor;
	public Color normalcolor;


	public void pointdown ()
	{
		foreach (Image img in myImages) {
			img.color = presscolor;
		}

		SoundManager.GetInstance ().Click ();
	}

	public void pointup ()
	{
		foreach (Image img in myImages) {
			img.color = normalcolor;
		}
	}
}
