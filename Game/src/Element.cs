/*
 * Plain data holder for one UI element's transform, sprite, colour, rectangle, position, rotation,
 * scale and order value; HideInInspector keeps every field out of Unity's Inspector.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class Element
{
    [HideInInspector]
    public RectTransform tran;
    [HideInInspector]
    public Sprite picture;
    [HideInInspector]
    public Color color;
    [HideInInspector]
    public Rect rect;
    [HideInInspector]
    public Vector2 position;
    [HideInInspector]
    public Vector3 rotation;
    [HideInInspector]
    public Vector3 scale;
    [HideInInspector]
    public int order;
}
