/*
 * Slides the login holder vertically on broadcasts, like the head image but without scaling.
 * LoginPage resets it to the rest position. LoginAnimation with result true slides it down by its
 * height over 0.4 s, and false slides it back up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class LoginAnimationHolder : MonoBehaviour {



    public RectTransform tran;

    public string keyword = "LoginPage";
    public string keyword2 = "LoginAnimation";
    private float anitime = 0.4f;
    void Awake()
    {
        BroadcastManager.GetInstance().register(name, keyword, Init);
        BroadcastManager.GetInstance().register(name, keyword2, SetShow);
    }

    void Init(JsonData data)
    {
        tran.anchoredPosition = Vector2.zero;
    }

    void SetShow(JsonData data)
    {
        // Starting a coroutine on an inactive object fails, so requests are ignored while this
        // object is disabled.
        if (!isActiveAndEnabled)
            return;
        StopAllCoroutines();
        StartCoroutine(DoAnimation((bool)data["result"]));
    }

    IEnumerator DoAnimation(bool showing)
    {
        if (tran == null)
            tran = GetComponent<RectTransform>();
        float t = 0;
        float offset = 0;
        float speed = 1 / anitime * tran.rect.height;
        if (showing)
        {
            speed *= -1;
        }
        while (t < anitime)
        {
            yield return null;
            t += Time.deltaTime;
            if (t > anitime)
                t = anitime;
            offset = speed * Time.deltaTime;
            tran.anchoredPosition += new Vector2(0, offset);
            // Clamping keeps y within -height..0. This absorbs the final frame's overshoot and
            // lets a reversal start from any midway point.
            if (tran.anchoredPosition.y >= 0)
            {
                tran.anchoredPosition = Vector2.zero;
            }
            else if (tran.anchoredPosition.y <= -tran.rect.height)
            {
                tran.anchoredPosition = new Vector2(0, -tran.rect.height);
            }
        }
    }

    void OnDestroy()
    {
        BroadcastManager.GetInstance().unregister(name, keyword);
        BroadcastManager.GetInstance().unregister(name, keyword2);
    }


}
