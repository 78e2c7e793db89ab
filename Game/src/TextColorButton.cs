using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// While pressed, every listed text takes presscolor, and on release it takes normalcolor again. No
/// sound plays, unlike the image version.
/// </summary>
public class TextColorButton : MonoBehaviour
{
	public Text[] mytexts;
	public Color presscolor;
	public Color normalcolor;


	public void pointdown ()
	{
		foreach (Text t in mytexts) {
			t.color = presscolor;
		}
	}

	public void pointup ()
	{
		foreach (Text t in mytexts) {
			t.color = normalcolor;
		}
	}
}
