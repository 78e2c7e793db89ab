/*
 * Keeps an InputField's text in step with broadcasts. Init takes a keyword and a JSON field name
 * from the attached style component and registers SetShow under the object's name for that
 * keyword. OnDestroy unregisters it.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class AutoRefreshInputField : MonoBehaviour {

    public string[] PropertyNames;
    public string[] DefaultPropertyValues;
    public InputField mytext;
    string keyword=string.Empty;
    string elementname = string.Empty;
    void Start()
    {
        Init();
    }
    /// <summary>
    /// Index 0 of both arrays gives the keyword and index 1 gives the field name, with the style's
    /// value taking priority over the default. With no style component, or with either value empty,
    /// nothing is registered.
    /// </summary>
    void Init()
    {
        var styler = GetComponent<CustomerDefinedStyle>();
        if (styler != null)
        {
            string x = DefaultPropertyValues[0];
            if (styler.hasProperty(PropertyNames[0]))
            {
                x = styler.getProperty(PropertyNames[0]);
            }
            keyword = x;
            x = DefaultPropertyValues[1];
            if (styler.hasProperty(PropertyNames[1]))
            {
                x = styler.getProperty(PropertyNames[1]);
            }
            elementname = x;
            if (!string.IsNullOrEmpty(keyword) && !string.IsNullOrEmpty(elementname))
            {
                BroadcastManager.GetInstance().register(name, keyword, SetShow);
            }
        }
    }

    void SetShow(JsonData j)
    {
        // The name "clean" empties the text on every broadcast, whatever the broadcast carries.
        if (elementname == "clean")
        {
            mytext.text = string.Empty;
            return; 
        }

        // An empty value leaves the earlier text in place.
        if (!string.IsNullOrEmpty(j[elementname].ToString()))
        {
            mytext.text = j[elementname].ToString();
        }
        return;
    }

    void OnDestroy()
    {
        BroadcastManager.GetInstance().unregister(name, keyword);
    }
}
