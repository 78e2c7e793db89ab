/*
 * Fills one message row from a JSON record: a sender label and icon chosen by type, a content
 * preview, and the local creation date and time. Rows start in dark text. They turn grey when
 * status is 1, or when the parent SlidePanelForFreeList reports a click on this row's ListIndex.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class FreeItemUIForMessage:FreeItemUI {
    public Image MessageImage;
    public PictureFromUrl portrait;
    public Text MessageType;
    public Text About;
    public Text Date;
    public Text Time;

    private void Start()
    {
        // Start assumes a SlidePanelForFreeList exists on a parent object.
        GetComponentInParent<SlidePanelForFreeList>().OnClick += OnClick;
    }

    void OnClick(int i) 
    {
        if (i == ListIndex) 
        {
            SetReadedMessageColor();
        }
    }

    public override void SetData (JsonData value, int index) {
        if (value != null) {
            if (!datapanel.activeSelf) {
                datapanel.SetActive (true);
            }
            string messagetype = string.Empty;
            if (value ["type"].ToString ().StartsWith ("system")) {
                messagetype = "系统消息：";
                MessageImage.sprite = Global.LoadSprite("Textures/iconsystemmsg");
                MessageImage.color = new Color32(72,198,164,255);
            } else if (value ["type"].ToString ().StartsWith ("user")) {
                messagetype = "用户消息：";
            }
            // Colours are reset to dark before the status check, so a grey state left from earlier
            // data does not carry over.
            MessageType.color = new Color32(59,59,59,255);
            About.color = new Color32(59, 59, 59, 255);
            Date.color = new Color32(59, 59, 59, 255);
            Time.color = new Color32(59, 59, 59, 255);
            if (value["format"] != null && value["format"].ToString().Equals("json")) {
                // In json format the message field is itself a JSON string, and it is parsed again
                // to reach content and ext.info.
                string s = value["message"].ToString();
                JsonData json = JsonMapper.ToObject(s);
                About.text = Global.CutString(json["content"].ToString(), 20);
                if (value ["type"].ToString ().StartsWith ("user")&&json["ext"]["info"].Keys.Contains("headimguri")) {
                    portrait.SetPicture(json["ext"]["info"]["headimguri"].ToString());
                    MessageImage.color = new Color32(255, 255, 255, 255);
                }
                // For user messages the type label is replaced by the sender's nickname, cut to
                // 16.
                if (messagetype.Equals("用户消息：")) {
                    messagetype = Global.CutString(json["ext"]["info"]["nickname"].ToString(),16); 
                }
            } else if (value["format"] != null && value["format"].ToString().Equals("string")) {
                About.text = Global.CutString(value["message"].ToString(), 20);
            }
            // This must run before SetReadedMessageColor, which tests this text for the system
            // label.
            MessageType.text = messagetype;
            if ((int)value["status"] == 1) {
                SetReadedMessageColor();
            }
            DateTime m = new DateTime(1970, 1, 1, 0, 0, 0);
            m = m.ToLocalTime();
            // createAt is in milliseconds. It is added as seconds to the epoch converted to local
            // time.
            m = m.AddSeconds((long)value["createAt"] / 1000);
            Date.text = string.Format("{0:yy-MM-dd}", m);
            // The c format gives hh:mm:ss for a time of day, and Remove(5) keeps hh:mm, so
            // 09:05:30 shows as 09:05.
            Time.text = string.Format("{0:c}", m.TimeOfDay).Remove(5);
        } else {
            if (datapanel.activeSelf) {
                datapanel.SetActive (false);
            }
        }
        textindex = index;
    }

    /// <summary>
    /// Greys all four texts, and lightens the icon tint only for system messages.
    /// </summary>
    private void SetReadedMessageColor() {
        if (MessageType.text.Equals("系统消息：")) {
            MessageImage.color = new Color32(224, 224,224, 255);
        }
        MessageType.color = new Color32(154,154,154,255);
        About.color = new Color32(154, 154, 154, 255);
        Date.color = new Color32(154, 154, 154, 255);
        Time.color = new Color32(154, 154, 154, 255);
    }
}
