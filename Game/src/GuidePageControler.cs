/*
 * Exposes the last-awakened instance statically, null before any Awake; Show and Hide toggle the
 * object and save "true" or "false" under ShowGuidePage in PlayerPrefs.
 */
using UnityEngine;

public class GuidePageControler : MonoBehaviour
{
    private static GuidePageControler _instance;

    public static GuidePageControler GetInstance()
    {
        return _instance;
    }

    void Awake()
    {
        _instance = this;
    }

    public void Show()
    {
        PlayerPrefs.SetString("ShowGuidePage", "true");
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        PlayerPrefs.SetString("ShowGuidePage", "false");
        gameObject.SetActive(false);
    }
}
