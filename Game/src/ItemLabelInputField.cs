/*
 * Fills an input field from broadcast data. The keyword and element properties of its
 * CustomerDefinedStyle choose which message to listen for and which info field to show, converted
 * through Global.StringToUTF32. Registering and unregistering both use this object's name and that
 * keyword.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class ItemLabelInputField : MonoBehaviour
{
    private string valuename;
    private string keyword;

    public InputField inputfield;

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

    void OnDestroy()
    {
        BroadcastManager.GetInstance().unregister(name, keyword);
    }

    void SetShow(JsonData data)
    {
        inputfield.text = Global.StringToUTF32(data["info"][valuename].ToString());
    }
}
