/*
 * Shows a blinking label while a match is being sought and hides it again. Broadcast messages
 * drive it rather than direct calls. The two handlers registered in Awake are removed in OnDestroy
 * under the same owner and message names.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using LitJson;

public class ConnectTextController : MonoBehaviour
{
    private Text text;
    void Awake()
    {
        text = GetComponent<Text>();
        BroadcastManager.GetInstance().register("ConnectTextController", "showConnect", showConnectText);
        BroadcastManager.GetInstance().register("ConnectTextController", "hideConnect", hideConnectText);
    }

    void OnDestroy()
    {
        BroadcastManager.GetInstance().unregister("ConnectTextController", "showConnect");
        BroadcastManager.GetInstance().unregister("ConnectTextController", "hideConnect");
    }

    /// <summary>
    /// Blinks by toggling the Text every 0.3 s until the object is deactivated, which stops its
    /// coroutines.
    /// </summary>
    IEnumerator changeText()
    {
        bool Done = false;
        while (!Done)
        {
            text.text = "正在匹配";
            yield return new WaitForSeconds(0.3f);
            text.enabled = false;
            yield return new WaitForSeconds(0.3f);
            text.enabled = true;
        }
    }

    void showConnectText(JsonData data)
    {
        if (data != null)
        {
            gameObject.SetActive(true);
            StartCoroutine(changeText());
        }
    }

    void hideConnectText(JsonData data)
    {
        if (data != null)
        {
            gameObject.SetActive(false);
        }
    }
}
