/*
 * Shows a rotating image and a text after a 0.4 s delay when LoginAnimation reports true. Both are
 * hidden when it reports false or when LoginPage arrives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class LoginAnimationTextAnimation : MonoBehaviour {

    public GameObject imageobj;
    public GameObject textobj;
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
        imageobj.SetActive(false);
        textobj.SetActive(false);
    }

    void SetShow(JsonData data)
    {
        StopAllCoroutines();
        if ((bool)data["result"])
        {
            StartCoroutine(DoAnimation());
        }
        else
        {
            imageobj.SetActive(false);
            textobj.SetActive(false);
        }
    }

    /// <summary>
    /// Runs until the next SetShow stops it. Time is counted until it passes anitime, then both
    /// objects are activated once. From the first frame the image turns 6 degrees per frame, which
    /// is 360 degrees per second at 60 fps, even while it is hidden.
    /// </summary>
    IEnumerator DoAnimation()
    {
        float t = 0;
        bool state = false;
        while (true)
        {
            if (t <= anitime)
            {
                t += Time.deltaTime;
            }
            else if (!state)
            {
                imageobj.SetActive(true);
                textobj.SetActive(true);
                state = true;
            }
            yield return null;

            imageobj.transform.eulerAngles += new Vector3(0, 0, -6f);
        }
    }
    void OnDestroy()
    {
        BroadcastManager.GetInstance().unregister(name, keyword);
        BroadcastManager.GetInstance().unregister(name, keyword2);
    }
}
