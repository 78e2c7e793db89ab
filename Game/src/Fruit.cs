/*
 * Wraps one stacked image, exposing its local position and sprite. Awake caches the RectTransform,
 * so Position works from then on, and Start sizes the image to a square half the screen width
 * wide.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 1028图片类型
/// </summary>
public class Fruit : MonoBehaviour
{
    private RectTransform rec;
    private Animation anim;

    public Vector3 Position
    {
        get
        {
            return rec.localPosition;
        }
        set
        {
            rec.localPosition = value;
        }
    }

    public Image img;
    public Sprite Sprite
    {
        get
        {
            return img.sprite;
        }
        set
        {
            img.sprite = value;
        }
    }

    void Awake()
    {
        rec = GetComponent<RectTransform>();
        anim = GetComponent<Animation>();
    }

    // Use this for initialization
    void Start()
    {
        rec.sizeDelta = new Vector2(Screen.width * 0.5f, Screen.width * 0.5f);
    }
}
