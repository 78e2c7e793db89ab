/*
 * Shows one info field from a broadcast in a text label, with the message and field chosen by the
 * keyword and element properties of its CustomerDefinedStyle. A click opens the RollingUIManager
 * selector for that field and label, and a press plays the click sound.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class ItemLabelTextButton : MonoBehaviour
{
    private string valuename;
    private string keyword;

    public Text mytext;

    void Start()
    {
        CustomerDefinedStyle style = GetComponent<CustomerDefinedStyle>();
        if (style.hasProperty("keyword"))
        {
            keyword = style.getProperty("keyword");
        }
        if (style.hasProperty("element"))
        {
            valuename = style.getProperty("element");
        }
        BroadcastManager.GetInstance().register(name, keyword, SetShow);
    }

    void SetShow(JsonData data)
    {
        mytext.text = data["info"][valuename].ToString();
    }

    public void Click()
    {
        FindObjectOfType<RollingUIManager>().ShowSelector(valuename, mytext);
    }

    public void Pressed()
    {
        SoundManager.GetInstance().Click();
    }

    void OnDestroy()
    {
        BroadcastManager.GetInstance().unregister(name, keyword);
    }
}
