/*
 * Switches an input underline image between a press color and a normal color; both colors can be
 * set in the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputLineAnimate : MonoBehaviour
{
    public Image lineimage;
    public Color32 presscolor = new Color32(255, 105, 80, 255);
    public Color32 normalcolor = new Color32(227, 227, 227, 255);

    public void SetRealColor()
    {
        lineimage.color = presscolor;
    }

    public void SetNormalColor()
    {
        lineimage.color = normalcolor;
    }
}
