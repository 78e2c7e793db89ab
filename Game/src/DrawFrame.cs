/*
 * Once Start runs, draws six thin vertical lines evenly across its own width by cloning prefab.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
public class DrawFrame : MonoBehaviour {
    public GameObject prefab;

    void Start()
    {
        Init();
    }
    void Init()
    {
        for (int i = 1; i < 7; i++)
        {
            var g = GameObject.Instantiate(prefab);
            RectTransform gt = g.GetComponent<RectTransform>();
            gt.SetParent(transform, false);
            gt.anchorMax = new Vector2(0, 1);
            gt.anchorMin = Vector2.zero;
            gt.offsetMin = new Vector2(-Global.dp2px(1) / 2, 0);
            gt.offsetMax = new Vector2(Global.dp2px(1) / 2, 0);
            // Each line spans the full height and is 1dp wide. With a 600-wide rect, i runs from 1
            // to 6, giving x = 100, 200 … 600, so the last line sits on the right edge.
            gt.anchoredPosition = new Vector2(GetComponent<RectTransform>().rect.width * i / 6f, 0);
        }
    }
}
