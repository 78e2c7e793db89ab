/*
 * Pages the friend list into a SlidePanelForFreeList. Sliding to the top reloads from the first
 * page, sliding to the bottom asks for 10 more starting at offset, and each "FriendData" broadcast
 * appends the returned friends to saveddata. The rows are redrawn only after the main-page
 * animation and a 0.5 s timer have both finished. A row delete first asks for confirmation in a
 * popup; the "DeleteFriend" reply then removes the friend at operateindex, rewrites the
 * "FriendData" cache in PlayerPrefs and steps offset back. "FriendPage" clears the panel and
 * reloads from the start.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System;
using System.Collections.Generic;

public class FriendInfoController : MonoBehaviour {
    private SlidePanelForFreeList listmanager;
    private bool refresh;
    private bool getting = false;
    /// <summary>
    /// Number of friends loaded so far, which is also the start position of the next page request.
    /// </summary>
    private int offset = 0;
    private List<JsonData> saveddata = new List<JsonData>();//上次拉取下来的数据
    private bool timeout = true;
    private int operateindex = -1;
    public GameObject BG;

    void Awake() {
        listmanager = GetComponent<SlidePanelForFreeList>();
        listmanager.judgetodelete = true;
        listmanager.OnSlideTop += GetInfoUp;
        listmanager.OnSlideBottom += GetInfoDown;
        listmanager.OnClick += Click;
        listmanager.OnDelete += DoDelete;
        BroadcastManager.GetInstance().register(this.name, "FriendData", RefreshInfo);
        BroadcastManager.GetInstance().register(this.name, "DeleteFriend", DeleteFriend);
        BroadcastManager.GetInstance().register(this.name, "FriendPage", RefreshPage);
    }

    void OnDestroy() {
        BroadcastManager.GetInstance().unregister(this.name, "FriendData");
        BroadcastManager.GetInstance().unregister(this.name, "DeleteFriend");
        BroadcastManager.GetInstance().unregister(this.name, "FriendPage");
    }

    private void GetInfoDown() {
        // The getting flag blocks a second request until RefreshInfo handles a reply.
        if (getting) {
            return;
        }
        getting = true;
        LoginManager.GetInstance().GetFriendData(offset, 10);
        timeout = false;
        // timeout stays false for 0.5 s, and RefreshPageInfo waits for it, so a fast reply is not
        // drawn before then.
        StartCoroutine(DoTimer(0.5f));
        refresh = false;
    }

    private void GetInfoUp() {
        if (getting) {
            return;
        }
        getting = true;
        LoginManager.GetInstance().GetFriendData();
        // Resetting offset and saveddata makes the next reply replace the list instead of
        // appending to it.
        offset = 0;
        saveddata.Clear();
        timeout = false;
        StartCoroutine(DoTimer(0.5f));
        refresh = true;
    }

    /// <summary>
    /// Adds each frame's deltaTime until t is reached, then sets timeout; at 60 fps a 0.5 s wait is
    /// about 30 frames.
    /// </summary>
    private IEnumerator DoTimer(float t) {
        float timer = 0;
        while (!timeout) {
            timer += Time.deltaTime;
            if (timer >= t) {
                timeout = true;
            }
            yield return null;
        }
    }

    private void RefreshPage(JsonData data) {
        saveddata.Clear();
        listmanager.OriginalUIs();
        LoginManager.GetInstance().GetFriendData();
        offset = 0;
        saveddata.Clear();
        refresh = true;
        // A hidden page stops its 0.5 s timer, so the refresh on return does not wait for it.
        timeout = true;
    }

    private void RefreshInfo(JsonData data) {
        if (!this.isActiveAndEnabled) {
            return;
        }
        
        getting = false;
        List<JsonData> target = new List<JsonData>();
        // Only entries that are JSON objects are kept; each one gets the reply's "timestamp" and a
        // "levelname" taken from gradelist.
        if (data != null && data.ToJson() != string.Empty && data["friends"] != null && data["friends"].Count > 0) {
            Utils.print(LogLevel.DEBUG, "找到好友信息:{0}", data.ToJson());
            for (int i = 0; i < data["friends"].Count; i++) {
                JsonData json = data["friends"][i];
                if (json.IsObject) {
                    json["timestamp"] = data["timestamp"];
                    // Levels are 1-based and gradelist is 0-based: level 3 reads index 2, and
                    // level 0 or 1 both read index 0.
                    json["levelname"] = LoginManager.GetInstance().gradelist[Mathf.Max((int)json["level"] - 1, 0)];
                    target.Add(json);
                }
            }
        }       
        StartCoroutine(RefreshPageInfo(target));
    }

    private IEnumerator RefreshPageInfo(List<JsonData> info) {
        while (MainPageAnimation.GetInstance().Animating) {
            yield return null;
        }
        while (!timeout) {
            yield return null;
        }
        // Appending and then recounting moves offset forward; for example, 10 loaded plus 7
        // returned gives offset 17, so the next bottom slide requests GetFriendData(17, 10).
        saveddata.AddRange(info.ToArray());
        offset = saveddata.Count;
        listmanager.RefreshInfo(saveddata);
        listmanager.CheckOverState();
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        yield return null;
        // The empty-list background is set one frame after the rows are rebuilt, and is shown only
        // when no friend is loaded.
        if (saveddata.Count < 1) {
            BG.SetActive(true);
        } else {
            BG.SetActive(false);
        }
    }

    private void DoDelete(int index) {
        // The row index is remembered because the confirmation reply arrives later through the
        // "DeleteFriend" broadcast.
        operateindex = index;
        PopupManager.GetInstance().PopupMessage("DeleteFriend", "确定删除好友？", "是", "否");
    }

    public void DeleteFriend(JsonData data) {
        // The panel receives the result whatever it is; only a result of 1 removes the friend from
        // the data.
        listmanager.dodelete = (int)data["result"];
        if ((int)data ["result"] == 1) {
            //成功
            string guid = saveddata[operateindex]["guid"].ToString();
            LoginManager.GetInstance().RemoveFriend(guid);
            saveddata.RemoveRange(operateindex, 1);
            StoreLocateData(saveddata);
            // One fewer loaded friend, so the next page starts one position earlier and no friend
            // is skipped.
            offset--;
        }
    }

    public void DeleteMessage(int index) {
        Utils.print (LogLevel.DEBUG, saveddata.Count + "\t\t" + index);
        // Messages are identified by "_id" and sent to UpdateMessage with -1 before the entry is
        // removed locally.
        string id = saveddata[index]["_id"].ToString();
        LoginManager.GetInstance().UpdateMessage(id, -1);
        saveddata.Remove(saveddata[index]);
    }

    private void StoreLocateData(List<JsonData> data) {
        // Rewrites the cached JSON in place: its "friends" array is emptied and refilled from
        // saveddata, and every other field is kept as read.
        JsonData json = LitJson.JsonMapper.ToObject(PlayerPrefs.GetString("FriendData"));
        json["friends"].Clear();
        for (int i = 0; i < saveddata.Count; i++ ) {
            json["friends"].Add(saveddata[i]);
        }
        PlayerPrefs.SetString("FriendData", json.ToJson());
    }

    private void Click(int index) {
        // Clicks outside saveddata are ignored.
        if (index < saveddata.Count && index >= 0) {
            BroadcastManager.GetInstance().BroadCast("ShowFriendWindow", saveddata[index]);
        }
    }
}
