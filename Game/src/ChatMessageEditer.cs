/*
 * Bridges the chat input to FeedBackMessageController: an edit stores the text, and Click sends it
 * and then clears the field.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatMessageEditer : MonoBehaviour {
    public InputField msgediter;

    public void endedit(string msg)
    {
        FeedBackMessageController.GetInstance().MsgEdit(msg);
    }

    public void Click()
    {
        FeedBackMessageController.GetInstance().SendMessage();
        msgediter.text = string.Empty;
    }
}
