/*
 * Canvas raycast filter that accepts hits only strictly inside its rectangle, the inverse of
 * RaycastDontResponse. Clicks elsewhere fall through to what lies behind.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform), typeof(Image))]
public class RaycastMaskForTransparent : MonoBehaviour , ICanvasRaycastFilter
{
    /// <summary>
    /// Assigned in the inspector. RequireComponent guarantees a RectTransform exists but does not
    /// fill this field.
    /// </summary>
    public RectTransform rectTransform;

    public bool IsRaycastLocationValid(Vector2 screenposition, Camera eventCamera)
    {
        var maskRect = rectTransform.rect;
        Vector2 localPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenposition, eventCamera, out localPoint);

        var hitPositionInMask = localPoint;
        float minX = maskRect.width + maskRect.x;
        float minY = maskRect.height + maskRect.y;
        try
        {
            // Using the same edges as RaycastDontResponse, a rect with x -50 and width 100 accepts
            // x 0 but rejects x 50 and x -50.
            return (hitPositionInMask.x < minX) && (hitPositionInMask.x > maskRect.x) && (hitPositionInMask.y < minY) && (hitPositionInMask.y > maskRect.y);
        }
            //如果search后马上把页面切换(挂这个脚本的物体被删)，那么这里会有reference异常，因为是在OnGUI，所以要catch
        catch(UnityException e)
        {
            Debug.LogError(e);
            Destroy(this);
            return false;
        }
    }
}
