/*
 * Moves a login panel between a shown position and a hidden one below it, in response to
 * LoginPanelAnimation broadcasts received while the panel is enabled. The broadcast's result field
 * picks the position, and the move happens at once. The VersionAndTips element is shown when the
 * panel hides and hidden when it shows. A coroutine also holds a timed upward slide between the
 * same two positions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoginPanelAnimation : MonoBehaviour
{
    private RectTransform tran;
    private bool state = false;
    private float anitime = 0.4f;

    private float extralength = 60;

    void OnEnable()
    {
        tran = GetComponent<RectTransform>();
        BroadcastManager.GetInstance().register(name, "LoginPanelAnimation", DoSlideAnimation);
        // Becoming the first sibling makes it draw beneath the other children of its parent.
        transform.SetAsFirstSibling();
    }

    void OnDisable()
    {
        BroadcastManager.GetInstance().unregister(name, "LoginPanelAnimation");
    }

    public void DoSlideAnimation(LitJson.JsonData js)
    {
        if (!isActiveAndEnabled)
        {
            return;
        }
        // result must be a JSON boolean: true shows the panel, false hides it.
        SetShow((bool)js["result"]);
    }

    void SetShow(bool show)
    {
        if (tran == null)
        {
            tran = GetComponent<RectTransform>();
        }
        VersionAndTips vt = FindObjectOfType<VersionAndTips>();
        if (show)
        {
            tran.anchoredPosition = new Vector2(0, 0);
            if (vt != null)
            {
                vt.Hide();
            }
        }
        else
        {
            // Hidden position: the panel's own height plus extralength dp below the shown
            // position.
            tran.anchoredPosition = new Vector2(0, -tran.rect.height - Global.dp2px(extralength));
            if (vt != null)
            {
                vt.Show();
            }
        }
    }

    IEnumerator DoAnimation(bool b)
    {
        if (isActiveAndEnabled)
        {
            if (tran == null)
            {
                tran = GetComponent<RectTransform>();
            }
            if (b)
            {
                state = false;
                float t = 0;
                float offset = 0;
                // The speed covers the full travel in anitime seconds. For example, a panel 800
                // high with 120 extra pixels moves 920 / 0.4 = 2300 units per second.
                float speed = (1 / anitime * (tran.rect.height + Global.dp2px(extralength)));
                if (!b)
                {
                    speed *= -1;
                }
                // Stops after anitime seconds or once the panel reaches y = 0, where it snaps to
                // zero and state ends the loop. The lower clamp keeps the panel from passing the
                // hidden position.
                while (t < anitime && !state)
                {
                    yield return 0;
                    t += Time.deltaTime;
                    if (t > anitime)
                    {
                        t = anitime;
                    }
                    offset = speed * Time.deltaTime;
                    tran.anchoredPosition += new Vector2(0, offset);
                    if (tran.anchoredPosition.y >= 0)
                    {
                        tran.anchoredPosition = Vector2.zero;
                        state = true;
                    }
                    if (tran.anchoredPosition.y < -tran.rect.height - Global.dp2px(extralength))
                    {
                        tran.anchoredPosition = new Vector2(0, -tran.rect.height - Global.dp2px(extralength));
                    }
                }
            }
            else
            {
                tran.anchoredPosition = new Vector2(0, -tran.rect.height - Global.dp2px(extralength));
            }
        }
        yield return null;
    }
}
