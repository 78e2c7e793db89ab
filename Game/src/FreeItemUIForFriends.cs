/*
 * Fills one friend row from a JSON record: the portrait, a nickname cut to 15, the level followed
 * by a coarse time-since-last-login label, and a region. Null data, or data whose JSON is empty,
 * hides the data panel instead. The row's index is stored in either case.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class FreeItemUIForFriends:FreeItemUI {
    public PictureFromUrl IPortrait;
    public Text TNickName;
    public Text TLevel;
    public Text TLastLoginInfo;
    public Text TAddress;

    public override void SetData (JsonData data, int index) {
        // An empty serialisation counts as no data, the same as null.
        if (data != null && data.ToJson () != string.Empty) {
            if (!datapanel.activeSelf) {
                datapanel.SetActive (true);
            }
            if (IPortrait != null && IPortrait.enabled && IPortrait.gameObject.activeSelf) {
                IPortrait.SetPicture (data ["info"] ["headimguri"].ToString ());
            }
            string nickname = data ["info"] ["nickname"].ToString ();
            TNickName.text = Global.CutString(nickname,15);
            TLevel.text = data ["levelname"] + " | ";
            // Both fields are millisecond stamps. The difference is turned into seconds before
            // bucketing, and any value under 300 seconds, including a negative one, gets the
            // just-logged-in label.
            long timedifference = (long)data ["timestamp"] - (long)data ["info"] ["lastLoginAt"];
            string lastlogintime = string.Empty;
            timedifference = timedifference / 1000L;
            if (timedifference < 300L) {
                lastlogintime = "刚刚登陆";
            } else if (timedifference>=300L&&timedifference<600L) {
                lastlogintime = (int)(timedifference / 60) + "分钟前";
            } else if (timedifference>=600L&&timedifference<3600L) {
                // Whole tens of minutes: 1500 seconds gives 1500/600 = 2, which is shown as 20
                // minutes ago.
                lastlogintime = timedifference / 600 + "0分钟前";
            } else if (timedifference>=3600L&&timedifference<3600*24) {
                lastlogintime = (int)(timedifference / 3600L) + "小时前";
            }else if (timedifference>=3600*24) {
                int time = (int)(timedifference / (3600L*24));
                lastlogintime = time + "天前";
            }
            TLastLoginInfo.gameObject.SetActive (false);
            TLevel.text+=lastlogintime;
            // Province falls back to country, then to the unknown label.
            string province = data["info"]["province"].ToString();
            if (string.IsNullOrEmpty(province)) {
                province = data["info"]["country"].ToString();
            }
            if (string.IsNullOrEmpty(province)) {
                province = "未知";
            }
            TAddress.text = province;
        } else {
            if (datapanel.activeSelf) {
                datapanel.SetActive (false);
            }
        }
        textindex = index;
    }
}
