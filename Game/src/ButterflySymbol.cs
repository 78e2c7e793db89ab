/*
 * Shows a short-lived mark above a butterfly. It sizes itself from the screen width, follows
 * butterRec each frame and removes itself after disappearTime seconds. As it is destroyed it
 * broadcasts "symbolfinish", which CatchButterfly counts.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButterflySymbol : MonoBehaviour
{
    private Image img;
    private RectTransform rec;

    public RectTransform butterRec { get; set; }

    private float y;
    private float disappearTime = 1f;

    private float size = 0.109375f;

    public Sprite Sp
    {
        set
        {
            img.sprite = value;
        }
    }

    void Awake()
    {
        // Running Init in Awake lets Sp be set right after Instantiate.
        Init();
    }

    void Start()
    {
        Destroy(this.gameObject, disappearTime);
    }

    void Init()
    {
        rec = GetComponent<RectTransform>();
        img = GetComponent<Image>();

        // A 640-wide screen gives 70 units per side.
        size = Screen.width * size;
        rec.sizeDelta = new Vector2(size, size);
    }

    void OnDestroy()
    {
        BroadcastManager.GetInstance().BroadCast("symbolfinish");
    }

    void Update()
    {
        if (butterRec != null)
        {
            y = (butterRec.rect.height + rec.rect.height) / 2;
            Vector2 pos = butterRec.anchoredPosition + new Vector2(0, y);
            rec.anchoredPosition = pos;
        }
    }


}
