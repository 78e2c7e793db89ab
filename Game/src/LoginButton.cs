/*
 * Sets up a platform login button whose element property names wechat or qq. At Start it shows and
 * enables the button only if PlantformManager reports that platform. It hides the object named
 * OtherLoginPrefab when neither platform is reported, and it installs loaded sprites for the
 * disabled, pressed and highlighted states. Later broadcasts on the configured keyword can change
 * whether the button is clickable.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class LoginButton : MonoBehaviour
{
    private string keyword;
    private string element;

    public Button mybutton;

    void Start()
    {
        CustomerDefinedStyle style = GetComponent<CustomerDefinedStyle>();
        if (style.hasProperty("keyword"))
        {
            keyword = style.getProperty("keyword");
        }
        if (style.hasProperty("element"))
        {
            element = style.getProperty("element");
        }
        BroadcastManager.GetInstance().register(name, keyword, SetShow);
        SetState();
        // The button's disabled, pressed and highlighted sprites are replaced with the loaded
        // sprites.
        SpriteState state = mybutton.spriteState;
        state.disabledSprite = Global.LoadSprite("Textures/bgcirclerect");
        state.pressedSprite = Global.LoadSprite("Textures/bgcircleframer");
        state.highlightedSprite = Global.LoadSprite("Textures/bgcircleframer");
        mybutton.spriteState = state;
    }

    void OnDestroy()
    {
        BroadcastManager.GetInstance().unregister(name, keyword);
    }

    void SetState()
    {
        // element must already have been read from the style. Any value other than wechat or qq
        // leaves the button as it is.
        if (element.Equals("wechat"))
        {
            mybutton.interactable = PlantformManager.GetInstance().WechatPlantform;
            mybutton.gameObject.SetActive(PlantformManager.GetInstance().WechatPlantform);
        }
        else if (element.Equals("qq"))
        {
            mybutton.interactable = PlantformManager.GetInstance().QQPlantform;
            mybutton.gameObject.SetActive(PlantformManager.GetInstance().QQPlantform);
        }

        if (!PlantformManager.GetInstance().WechatPlantform &&
            !PlantformManager.GetInstance().QQPlantform)
        {
            // GameObject.Find returns only active objects, so the result is checked for null
            // before hiding it.
            if (GameObject.Find("OtherLoginPrefab") != null)
            {
                GameObject.Find("OtherLoginPrefab").SetActive(false);
            }
        }
    }

    void SetShow(JsonData data)
    {
        // Only a message containing this button's element key changes it, and that value must be a
        // JSON boolean for the cast.
        if (data.Keys.Contains(element))
        {
            mybutton.interactable = (bool)data[element];
        }
    }
}
