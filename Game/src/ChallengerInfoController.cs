/*
 * Builds the challenger list from a "ChallengerPKData" broadcast that carries an "infomap" of
 * per-player details and a "list" of entries. Each entry is joined to its details by "selfguid".
 * The joined entries are handed to the SlidePanelForFreeList once the main-page animation has
 * stopped. They are also kept in saveddata, so a click on row index i broadcasts saveddata[i] as
 * "ShowChallengerWindow".
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System;
using System.Collections.Generic;

public class ChallengerInfoController : MonoBehaviour {
    private SlidePanelForFreeList listmanager;
    private bool refresh;
    private bool getting = false;
    private List<JsonData> saveddata = new List<JsonData>();//上次拉取下来的数据
    private bool timeout = true;
    private int operateindex = -1;
    private int liststate = 0;
    /// <summary>
    /// Cache of player details keyed by guid, filled from every broadcast and kept for the
    /// component's lifetime.
    /// </summary>
    private Dictionary<string, JsonData> infomap = new Dictionary<string, JsonData>();

    void Awake() {
        listmanager = GetComponent<SlidePanelForFreeList>();
        listmanager.OnClick += Click;
        BroadcastManager.GetInstance().register(this.name, "ChallengerPKData", RefreshInfo);
    }

    void OnDestroy() {
        BroadcastManager.GetInstance().unregister(this.name, "ChallengerPKData");
    }

    private void RefreshInfo(JsonData data) {
        if (!this.isActiveAndEnabled) {
            return;
        }
        getting = false;
        List<JsonData> target = new List<JsonData>();
        //info
        if (data != null && data.ToJson() != string.Empty && data["infomap"] != null && data["infomap"].Count > 0) {
            foreach (string s in data["infomap"].Keys) {
                // Only unseen keys are added, so the first details received for a guid win and
                // later ones for the same guid are ignored.
                if (!infomap.ContainsKey(s)) {
                    infomap.Add(s, data["infomap"][s]);
                }
            }
        }
        //list
        if (data != null && data.ToJson() != string.Empty && data["list"] != null && data["list"].Count > 0) {
            for (int i = 0; i < data["list"].Count; i++) {
                JsonData json = data["list"][i];
                // Entries whose selfguid has no cached info are still listed, but without info and
                // customertype; their row and window show no name or picture.
                if (infomap.ContainsKey(json["selfguid"].ToString())) {
                    // The entry gains "info" and "customertype" copied from the cached record's
                    // "info" and "type" fields.
                    json["info"] = infomap[json["selfguid"].ToString()]["info"];
                    json["customertype"] = infomap[json["selfguid"].ToString()]["type"];
                }
                target.Add(json);
            }
            // The panel is only rebuilt when the list has entries; an empty or missing list leaves
            // the shown rows as they were.
            StartCoroutine(RefreshPageInfo(target));
        }
        // saveddata is replaced on every broadcast, even an empty one, so click indices always
        // refer to the latest list.
        saveddata.Clear();
        saveddata.AddRange(target.ToArray());
    }

    private IEnumerator RefreshPageInfo(List<JsonData> info) {
        while (MainPageAnimation.GetInstance().Animating) {
            yield return null;
        }
        while (!timeout) {
            yield return null;
        }    
        listmanager.RefreshInfo(info);
        listmanager.CheckOverState();
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        yield return null;
    }

    private void Click(int index) {
        // Indices outside saveddata are ignored rather than broadcast.
        if (index < saveddata.Count && index >= 0) {
            BroadcastManager.GetInstance().BroadCast("ShowChallengerWindow", saveddata[index]);
        }
    }
}
