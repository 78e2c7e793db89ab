/*
 * Drives one survey option row. SetPos lays out the check icon and label and resets the row to
 * unselected. SetShow binds the row to a SurveyTabel with its text and index. Click reports that
 * index to the table and flips the icon, so SetShow must run before Click.
 */
using UnityEngine;
using UnityEngine.UI;

/***************************************
 *
 * 16/09/02 问卷调查 组件 单选 控制
 * 
 */

public class SingleChoice : MonoBehaviour {

    public Text msgtext; //选项内容
    public RectTransform tran; //this tran
    public RectTransform toggleicon; //选项选中图标


    private SurveyTabel st;
    private int index; //选项下标
    private bool state; //选项选中状态

    /*
     * 16/09/02 设置初始位置
     * 
     */
    public void SetPos() {
        // Anchors make the icon a dp2px(20) box at the left, vertically centred; a 200x40 row with
        // dp2px(20)=20 gives x 0 to 0.1, y 0.25 to 0.75.
        toggleicon.anchorMax = new Vector2(Global.dp2px(20) / tran.rect.width,
            0.5f + Global.dp2px(20) / tran.rect.height / 2);
        toggleicon.anchorMin = new Vector2(0,
           0.5f - Global.dp2px(20) / tran.rect.height / 2);

        msgtext.GetComponent<RectTransform>().anchorMax = new Vector2(1, 1);
        // The label starts dp2px(29) from the left, past the icon.
        msgtext.GetComponent<RectTransform>().anchorMin = new Vector2(Global.dp2px(29) / tran.rect.width, 0);

        // State is forced false, so only the unselected sprite loads here.
        state = false;
        if (state) {
            toggleicon.GetComponent<Image>().sprite = Global.LoadSprite("Textures/toggletrue");
        } else {
            toggleicon.GetComponent<Image>().sprite = Global.LoadSprite("Textures/togglefalse");
        }
    }

    /*
     * 16/09/02 赋值 显示
     * 
     */
    public void SetShow(SurveyTabel s, string msg, int val) {
        st = s;
        msgtext.text = msg;
        msgtext.fontSize = (int)Global.dp2px(17);
        index = val;
    }

    /*
     * 16/09/02 选中
     * 
     */
    public void Click() {
        st.SelectChoice(index);

        SoundManager.GetInstance().Click();

        // The flip is local, so a second click shows unselected while SelectChoice still gets the
        // same index.
        state = !state;
        if (state) {
            toggleicon.GetComponent<Image>().sprite = Global.LoadSprite("Textures/toggletrue");
        } else {
            toggleicon.GetComponent<Image>().sprite = Global.LoadSprite("Textures/togglefalse");
        }
    }
}
