/*
 * Canvas raycast filter that accepts hits only outside its rectangle. Clicks strictly inside the
 * rect are rejected, while the surrounding area still blocks input.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image), typeof(RectTransform))]
public class RaycastDontResponse : MonoBehaviour , ICanvasRaycastFilter
{
    public RectTransform rectTransform;


    public bool IsRaycastLocationValid(Vector2 screenposition, Camera eventCamera)
    {
        var maskRect = this.rectTransform.rect;
        Vector2 localPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(this.rectTransform, screenposition, eventCamera, out localPoint);

        var hitPositionInMask = localPoint;
        // Although named minX and minY, these are the right and top edges. For example, x -50 and
        // width 100 give edges -50 and 50.
        float minX = maskRect.width + maskRect.x;
        float minY = maskRect.height + maskRect.y;
        try
        {
            // The comparisons are strict, so a point exactly on an edge counts as outside and is
            // accepted. A point at (0,0) in that example is rejected.
            return !((hitPositionInMask.x < minX) && (hitPositionInMask.x > maskRect.x) && (hitPositionInMask.y < minY) && (hitPositionInMask.y > maskRect.y));
        }
        //如果search后马上把页面切换(挂这个脚本的物体被删)，那么这里会有reference异常，因为是在OnGUI，所以要catch
        catch (UnityException e)
        {
            Debug.LogError(e);
            // After the error, this filter component is removed and the hit is rejected.
            Destroy(this);
            return false;
        }
    }
}
