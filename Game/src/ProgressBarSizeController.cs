/*
 * At start, offsets the two bar images by half the screen width: on a 1080-pixel screen panel1's
 * left offset becomes -540 and panel2's right offset 540.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBarSizeController : MonoBehaviour
{
    public Image panel1;                                    //前景
    public Image panel2;                                    //背景

    private void Start()
    {
        panel1.rectTransform.offsetMin = new Vector2(-Screen.width / 2, 0);
        panel2.rectTransform.offsetMax = new Vector2(Screen.width / 2, 0);
    }
}
