/*
 * Shows a short text popup that moves its font size toward 18 dp, rises 20 dp and fades to 0.2
 * alpha over half a second, then destroys its own GameObject. Awake caches the RectTransform, so
 * Init must run after Awake; Init then sets size, font and text and starts the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class Add1Text : MonoBehaviour
{
    public Text t;
    private RectTransform rec;
    /// <summary>
    /// Duration in seconds for the fade and the basis of the per-second size and movement rates.
    /// </summary>
    private float ANITIME=0.5f;

    void Awake()
    {
        rec = GetComponent<RectTransform>();
    }
    public void Init(string tex, float fonsize)
    {
        rec.sizeDelta = new Vector2(Global.dp2px(40f), Global.dp2px(40f));
        t.fontSize = (int)Global.dp2px(fonsize);
        t.text = tex;
        StartCoroutine(animDisapper());
    }
    private IEnumerator animDisapper()
    {
        bool finish = false;
        int initSize = t.fontSize;
        Vector2 initPos = rec.anchoredPosition;

        int targetSize = (int)Global.dp2px(18f);
        Vector2 targetPos = new Vector2(initPos.x, initPos.y + Global.dp2px(20f));
        // Rate per second; for example, a start of 30 and a target of 18 gives -24 per second,
        // reaching 18 at 0.5 seconds.
        float deltaSize = (targetSize - initSize) / ANITIME;
        Vector2 deltaPos = (targetPos - initPos) / ANITIME;

        float pastTime = 0;
        float sizeDelta = 0;
        float pos_xDelta = 0;
        float pos_yDelta = 0;
        t.CrossFadeAlpha(0.2f, ANITIME, false);
        while (!finish)
        {
            pastTime += Time.deltaTime;
            sizeDelta += deltaSize * Time.deltaTime;
            pos_xDelta += deltaPos.x * Time.deltaTime;
            pos_yDelta += deltaPos.y * Time.deltaTime;
            if (pastTime < ANITIME)
            {
                // The accumulated float delta is truncated to an int font size on each frame.
                t.fontSize = (int)(initSize + sizeDelta);
                rec.anchoredPosition = new Vector2(initPos.x + pos_xDelta, initPos.y + pos_yDelta);
            }
            else
            {
                // Once time runs out, size and position snap to their exact targets before the
                // object is destroyed.
                finish = true;
                t.fontSize = targetSize;
                rec.anchoredPosition = new Vector2(initPos.x , initPos.y + Global.dp2px(20f));
                Destroy(gameObject);
            }
            yield return null;
        }
    }
}
