/*
 * Slides and scales the login head image in response to broadcasts. LoginPage snaps it back to
 * rest, and LoginAnimation with a boolean result animates it over 0.4 s. Showing moves the image
 * down by its own height while growing it to double size, and hiding reverses both.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class LoginAnimationHeadImage : MonoBehaviour {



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
        tran.localScale = Vector3.one;
    }

    void SetShow(JsonData data)
    {
        // Coroutines cannot start on an inactive object, so the request is dropped while this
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
        float scaleoffset = 0;
        // Speed covers the full height in anitime. A 200 px rect at 0.4 s gives 500 px/s, and
        // scale changes by 2.5 per second, which takes it from 1 to 2.
        float speed = 1 / anitime * tran.rect.height;
        float scalspeed = -1 / anitime;
        if (showing)
        {
            speed *= -1;
            scalspeed *= -1;
        }
        while (t < anitime)
        {
            yield return null;
            t += Time.deltaTime;
            if (t > anitime)
                t = anitime;
            offset = speed * Time.deltaTime;
            scaleoffset = scalspeed * Time.deltaTime;
            tran.anchoredPosition += new Vector2(0, offset);
            tran.localScale += new Vector3(scaleoffset, scaleoffset, scaleoffset);
            // The last frame adds a full deltaTime even after t is capped. Position is therefore
            // clamped to -height..0 and scale to 1..2 to absorb the overshoot.
            if (tran.anchoredPosition.y >= 0)
            {
                tran.anchoredPosition = Vector2.zero;
            }
            else if (tran.anchoredPosition.y <= -tran.rect.height)
            {
                tran.anchoredPosition = new Vector2(0, -tran.rect.height);
            }
            tran.localScale = new Vector3(Mathf.Clamp(tran.localScale.x, 1, 2), Mathf.Clamp(tran.localScale.y, 1, 2), Mathf.Clamp(tran.localScale.z, 1, 2));
        }
    }
    void OnDestroy()
    {
        BroadcastManager.GetInstance().unregister(name, keyword);
        BroadcastManager.GetInstance().unregister(name, keyword2);
    }
}
