/*
 * Steps through seven stats, starting with experience. It shows the current label and broadcasts
 * the stat's key as "DrawProperty" with a "property" field. A "PropertyData" broadcast resets the
 * choice to experience.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class DrawPropertyLine : MonoBehaviour {
    private string[] states = new string[]{"exp","speed","memory","calc","psolving","flexi","focus"};
    private int stateindex;
    public Text statetext;
    void Awake()
    {
        BroadcastManager.GetInstance().register(name, "PropertyData", refreshstate);
    }
    void OnDestroy()
    {
        BroadcastManager.GetInstance().unregister(name, "PropertyData");
    }
    public void refreshstate(JsonData data)
    {
        stateindex = 0;
        BroadState();
    }
    
    public void Pressed()
    {
        SoundManager.GetInstance().Click();  
    }
    //切换属性/经验值 
    public void ChangeState(int o)
    {
        stateindex += o;
        // Wraps in both directions: from 0 with o = -1, (-1 + 7) % 7 gives 6, the last stat, and
        // from 6 with o = 1 it returns to 0.
        stateindex = (stateindex + states.Length) % states.Length;
        BroadState();
    }
    void BroadState()
    {
        string prop=string.Empty;
        // The case order mirrors the states array, so each label matches the key broadcast below.
        switch (stateindex)
        { 
            case 0:
                prop = "经验值";
                break;
            case 1:
                prop = "速度";
                break;
            case 2:
                prop = "记忆力";
                break;
            case 3:
                prop = "计算";
                break;
            case 4:
                prop = "解决问题";
                break;
            case 5:
                prop = "精准度";
                break;
            case 6:
                prop = "注意力";
                break;
        }
        statetext.text = prop;
        JsonData j = new JsonData();
        j["property"] = states[stateindex];
        BroadcastManager.GetInstance().BroadCast("DrawProperty", j);
    }

}
