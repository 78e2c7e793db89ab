/*
 * Pressing the element moves it last among its siblings, so it draws above them.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ItemButtonPressed : MonoBehaviour , IPointerDownHandler
{
    public void OnPointerDown(PointerEventData eventData)
    {
        transform.SetAsLastSibling();
    }
}
