/*
 * Positions and fills value labels around a circle for a radar-style chart. SetPos puts label i at
 * 360/n·i+90 degrees on a circle whose radius is half the rect's smaller side, shifts it
 * vertically by offset, and writes the value. SetShow only rewrites the texts. target is fetched
 * in OnEnable, so SetPos works only after the component has been enabled. Both methods index
 * texttrans by the value count.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowSpiderValue : MonoBehaviour
{

    RectTransform target;
    public RectTransform[] texttrans;
    public float[] values;

    private void OnEnable()
    {
        target = GetComponent<RectTransform>();

    }

    private void SetPos(float[] valin, float offset)
    {
        var length = valin.Length;

        var r = Mathf.Min(target.rect.height, target.rect.width) * 0.5f;
        var i = 0;
        var j = 0;
        for (i = 0, j = length; i < j; i++)
        {
            var os = 0f;

            // Angles from 0 to 180 degrees shift up and the rest shift down, pushing labels away
            // from the centre. With 4 values, i=0 (90°) and i=1 (180°) get +offset, while i=2
            // (270°) gets -offset.
            if ((360f / length * i +90f) % 360f <= 180f)
            {
                os = offset;
            }
            else
            {
                os = -offset;
            }

            
            texttrans[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(r * Mathf.Cos((360f / length * i+90f) * Mathf.PI / 180),
                 r * Mathf.Sin((360f / length * i+90f) * Mathf.PI / 180)+os);
            texttrans[i].GetComponent<Text>().text = valin[i].ToString();
        }
    }

    private void SetShow(float[] valin)
    {
        var length = valin.Length;
        var i = 0;
        var j = 0;
        for (i = 0, j = length; i < j; i++)
        {
            texttrans[i].GetComponent<Text>().text = valin[i].ToString();
        }
    }
}
