/*
 * Draws a line chart inside this RectTransform. DrawLineUI maps each value to a point spread
 * evenly across the width and scaled vertically against maxvalue. It then places one segment
 * object between each pair of neighbouring points and one PointButton marker on each point.
 * Segment and marker arrays are rebuilt only when the number of values changes; otherwise the
 * existing objects are repositioned. Placement works through anchors given as fractions of the
 * parent rect, with offsets zeroed. SetShow and SetHide toggle every object created so far.
 */
using UnityEngine;
using UnityEngine.UI;

public class LineUIForLine : MonoBehaviour
{

    private GameObject[] lines;
    private GameObject[] points;
    public GameObject LinePrefab,PointPrefab;

    public void SetShow()
    {
        var i = 0;
        // Returns early when no segments exist, so markers are only toggled once at least one
        // segment has been drawn.
        if (lines == null || lines.Length == 0) return;
        i = 0;
        for (; i < lines.Length; i++)
        {
            lines[i].SetActive(true);
        }
        if (points == null || points.Length == 0) return ;
        i = 0;
        for (; i < points.Length; i++)
        {
            points[i].SetActive(true);
        }
    }

    public void SetHide()
    {
        var i = 0;
        if (lines == null || lines.Length == 0) return;
        i = 0;
        for (; i < lines.Length; i++)
        {
            lines[i].SetActive(false);
        }
        if (points == null || points.Length == 0) return;
        i = 0;
        for (; i < points.Length; i++)
        {
            points[i].SetActive(false);
        }
    }

    public void DrawLineUI(float[] valin,int maxvalue)
    {
        var length = valin.Length;

        var temppos = new Vector2[length];

        var rectTransform = (RectTransform)transform;

        // Pixels per unit of value: with height 200 and maxvalue 100, a value of 50 sits at y 100
        // and maxvalue reaches the top.
        var ratio = rectTransform.rect.height / maxvalue;
        var i = 0;
        i = 0;
        for (; i < length; i++)
        {
            // The first point sits on the left edge and the last on the right: 5 values across
            // width 400 land at x 0, 100, 200, 300 and 400.
            temppos[i] = new Vector2(rectTransform.rect.width * i / (length-1),valin[i] * ratio);
        }
       
        // n values need n-1 segments; the old ones are destroyed only when that count differs.
        if (lines == null || lines.Length != length - 1)
        {
            if (lines != null)
            {
                i = 0;
                for (; i < lines.Length; i++)
                {
                    Destroy(lines[i]);
                }
            }
            lines = new GameObject[length - 1];
            i = 0;
            for (; i < lines.Length; i++)
            {
                lines[i] = Instantiate(LinePrefab);
                lines[i].transform.SetParent(transform, false);
            }
        }
       

        i = 0;
        for (; i < length - 1; i++)
        {
            CreatLines(lines[i], temppos[i], temppos[i + 1], rectTransform);
        }
        
        

       
        // Markers follow the same rebuild rule; the label text set at creation is overwritten in
        // the loop below.
        if (points==null||points.Length != length)
        {
            if (points!=null)
            {
                i = 0;
                for (; i <points.Length; i++)
                {
                    Destroy(points[i]);
                }
            }
            points = new GameObject[length];
            i = 0;
            for (; i < points.Length; i++)
            {
                points[i] = Instantiate(PointPrefab);
                points[i].name = "pb" + i;
                points[i].transform.SetParent(transform, false);
                points[i].GetComponent<PointButton>().labletext.text = valin[i].ToString();
            } 
       
        }
        
      

        i = 0;
        for (; i < length; i++)
        {
            
            CreatPoint(points[i], temppos[i], rectTransform);
            // Only the last marker gets initstate, which PointButton.Start reads to decide whether
            // its label starts visible.
            if(i == points.Length-1)
                points[i].GetComponent<PointButton>().initstate = true;
            // The label shows the value truncated to an integer, so 7.9 appears as "7".
            points[i].GetComponent<PointButton>().labletext.text = ((int)(valin[i])).ToString();
        }
        
       
    }

    private void CreatLines(GameObject obj, Vector2 from, Vector2 to,RectTransform parent)
    {
        var rectTransform = obj.GetComponent<RectTransform>();
        // A left-middle pivot makes the rotation swing the segment around its start point.
        rectTransform.pivot = new Vector2(0, 0.5f);
        // The segment is laid out horizontally with the full point-to-point distance as its
        // length. It is dp2px(4) thick, starting dp2px(2) below from.y so it is centred on the
        // point.
        var width = (int)Vector2.Distance(from, to);
        var startx = (int) from.x;
        var endx = startx + width;
        var starty = (int)(from.y -  Global.dp2px(2));
        var endy = starty +(int) Global.dp2px(4);
        // With offsets zeroed below, the rect fills exactly this anchor box.
        rectTransform.anchorMin = new Vector2(startx / parent.rect.width, starty / parent.rect.height);
        rectTransform.anchorMax = new Vector2(endx / parent.rect.width, endy / parent.rect.height);


        // Atan of the slope yields -90° to 90°, which covers every direction here because x grows
        // from left to right; a rise of 100 over a run of 100 gives 45°.
        var rotation = Mathf.Atan((to.y - from.y) / (to.x - from.x));
        

        rectTransform.eulerAngles = new Vector3(0, 0, rotation * Mathf.Rad2Deg);
        rectTransform.anchoredPosition3D = Vector3.zero;
        rectTransform.localScale = Vector3.one;
        rectTransform.offsetMax = Vector2.zero;
        rectTransform.offsetMin = Vector2.zero;
    }

    private void CreatPoint(GameObject obj, Vector2 pos, RectTransform parent)
    {
        var rectTransform = obj.GetComponent<RectTransform>();
        rectTransform.pivot = new Vector2(0.5f, 0.5f);
        // Marker size is the width divided by the segment count, then halved, using integer
        // division. A width of 400 with 4 segments gives 50, centred on pos.
        var rd = (int)GetComponent<RectTransform>().rect.width / lines.Length/2;

        var startx = (int) (pos.x - rd*0.5f);
        var endx= startx + rd;
        var starty = (int)(pos.y - rd * 0.5f);
        var endy = starty + rd;
        rectTransform.anchorMin = new Vector2(startx / parent.rect.width, starty / parent.rect.height);
        rectTransform.anchorMax = new Vector2(endx / parent.rect.width, endy / parent.rect.height);
        rectTransform.anchoredPosition3D = Vector3.zero;
        rectTransform.localScale = Vector3.one;
        rectTransform.offsetMax = Vector2.zero;
        rectTransform.offsetMin = Vector2.zero;
    }
}
