/*
 * Rescales the listed elements, laid out for a 640 × 1136 reference, to this panel's actual rect
 * once at Start.
 */
using UnityEngine;
using System.Collections.Generic;
//对于元素的大小和位置根据屏幕设备进行调整
public class FlowerPosition : MonoBehaviour {

    public List<RectTransform> recs = new List<RectTransform>();
    // Use this for initialization
	void Start () {
        Init();
	}

    void Init()
    {
        var p = GetComponent<RectTransform>();
        float x = p.rect.width / 640;
        float y = p.rect.height / 1136;

        for (int i = 0; i < recs.Count; i++)
        {
            // Size scales by width alone, keeping its proportions; position scales per axis.
            recs[i].sizeDelta *= x;
            recs[i].anchoredPosition = new Vector2(recs[i].anchoredPosition.x * x, recs[i].anchoredPosition.y * y);
        }
    }


}
