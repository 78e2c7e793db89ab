/*
 * Binds a password InputField to broadcast messages configured through a CustomerDefinedStyle
 * component. On Start it reads a message keyword and a JSON field name from the style, or from
 * defaults, and masks the field as a password. When both values are non-empty it registers two
 * handlers under the GameObject's name: one fills the text from the named JSON field and the other
 * empties it. Both handlers then reset the parent InputLineAnimate colour, and OnDestroy removes
 * both registrations.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

/// <summary>
/// 文本输入框密码控件扩展
/// </summary>
public class LoginPasswordInputField : MonoBehaviour
{
    /// <summary>
    /// 属性名称
    /// </summary>
    public string[] PropertyNames;

    /// <summary>
    /// 属性默认值
    /// </summary>
    public string[] DefaultPropertyValues;
    public UnityEngine.UI.InputField mytext;

    //推送消息关键字
    private string keyword = string.Empty;
    //字段名
    private string elementname = string.Empty;


    //---------------------------------------------------
    void Start()
    {
        //初始化
        Init();
    }

    //---------------------------------------------------
    //初始化
    void Init()
    {
        //获取样式自定义组件
        CustomerDefinedStyle mystyle = this.GetComponent<CustomerDefinedStyle>();
        // Without a CustomerDefinedStyle nothing is configured: the content type is left unchanged
        // and no handler is registered.
        if (mystyle != null)
        {
            // Index 0 holds the keyword and index 1 the field name, so each array needs at least
            // two entries.
            string v = DefaultPropertyValues[0];
            //关键字(对AssetUI 样式中ResponseKeyword字段的值)
            if (mystyle.hasProperty(PropertyNames[0]))
            {
                v = mystyle.getProperty(PropertyNames[0]);
            }
            keyword = v;
            mytext.contentType = InputField.ContentType.Password;
            /**************************************************************/
            v = DefaultPropertyValues[1];
            //字段名(对AssetUI 样式中ResponseElementname字段的值)
            if (mystyle.hasProperty(PropertyNames[1]))
            {
                v = mystyle.getProperty(PropertyNames[1]);
            }
            elementname = v;
            //向BroadCast中心注册
            if (!string.IsNullOrEmpty(keyword)
                && !string.IsNullOrEmpty(elementname))
            {
                // Handlers are keyed by the GameObject name, so objects that share a name share a
                // registration key.
                BroadcastManager.GetInstance().register(this.name, keyword, SetShow);
                BroadcastManager.GetInstance().register(this.name, "ClearPassword", ClearPassword);
            }
        }
    }

    //------------------------------------------------------------------
    //响应接收到的广播消息
    void SetShow(JsonData j)
    {
        //将接到的消息数据与本控件绑定
        if (!string.IsNullOrEmpty(j[elementname].ToString()))
        {
            // An empty value leaves the current text unchanged.
            mytext.text = j[elementname].ToString();
        }
        //控制样式
        if (this.GetComponentInParent<InputLineAnimate>() != null)
            this.GetComponentInParent<InputLineAnimate>().SetNormalColor();
    }

    void ClearPassword(JsonData j)
    {
        mytext.text = string.Empty;
        if (this.GetComponentInParent<InputLineAnimate>() != null)
            this.GetComponentInParent<InputLineAnimate>().SetNormalColor();
    }

    //--------------------------------------------------------------
    //回收时，将本对象从BroadCast中心反注册
    void OnDestroy()
    {
        // This runs even when Init registered nothing, in which case keyword may still be empty.
        BroadcastManager.GetInstance().unregister(this.name, keyword);
        BroadcastManager.GetInstance().unregister(this.name, "ClearPassword");
    }
}
