/*
 * Opens a friend's detail window from the "ShowFriendWindow" broadcast and shows the nickname,
 * grade and a six-axis spider chart of the friend's properties. The friend's rank is requested at
 * once; it shows "..." until the "PersonalRank" broadcast fills it in through SetRank. A PK
 * challenge with a new GUID token is sent only while the user's health is above zero.
 */
using UnityEngine;
using LitJson;
using UnityEngine.UI;

public class FriendPKClick : MonoBehaviour {
	public GameObject window;
    public Text nickname;
    public Text rank;
    public Text grade;
    public DrawSpiderPolygonNew polygon;
    private string friendid = string.Empty;

	private static FriendPKClick _instance = null;
	public static FriendPKClick GetInstance() {
		return _instance;
	}

	void Awake () {
		_instance = this;
        BroadcastManager.GetInstance ().register (this.name, "ShowFriendWindow", ShowFriendWindow);
		BroadcastManager.GetInstance ().register (this.name, "PersonalRank", SetRank);
	}

    void OnDestroy() {
        BroadcastManager.GetInstance ().unregister (this.name, "ShowFriendWindow");
        BroadcastManager.GetInstance ().unregister (this.name, "PersonalRank");
    }

	public void PKClick() {
        // With no health left the window stays open and a warning popup is shown instead.
        if (PhysicalManager.GetInstance().Health > 0) {
            string pktoken = System.Guid.NewGuid().ToString();
            LoginManager.GetInstance().FriendPK(friendid, pktoken);
            CloseClick();
        } else {
            PopupManager.GetInstance().PopupMessage( "HealthWarning"/*不需处理*/, "对不起，您体力不够啦~" );
        }
    }
		
	public void CloseClick() {
		window.SetActive (false);
	}
		
	public void Pressed() {
		SoundManager.GetInstance ().Click ();
	}

    public void ShowFriendWindow(JsonData frienddata) {
        window.SetActive(true);
        friendid = frienddata["guid"].ToString();
        LoginManager.GetInstance().GetPersonalRank(friendid);
        nickname.text = Global.StringToUTF32(frienddata["info"]["nickname"].ToString());
        float[] fvalin = new float[6];
        // The six axes are always filled in this order (speed, focus, flexi, psolving, calc,
        // memory), and the maxima below use the same order so each value is drawn against its own
        // axis.
        fvalin[0] = Global.convert(frienddata["prop"]["speed"], 200);
        fvalin[1] = Global.convert(frienddata["prop"]["focus"], 200);
        fvalin[2] = Global.convert(frienddata["prop"]["flexi"], 200);
        fvalin[3] = Global.convert(frienddata["prop"]["psolving"], 200);
        fvalin[4] = Global.convert(frienddata["prop"]["calc"], 200);
        fvalin[5] = Global.convert(frienddata["prop"]["memory"], 200);
        float[] fmaxvalin = new float[6];
        float max = 0;
        string leveldata = PlayerPrefs.GetString("LevelData");
        if (!string.IsNullOrEmpty(leveldata)) {
            // The maxima come from the next level's bar, so the chart shows progress toward the
            // next grade; the top level has no next entry and uses its own bar.
            int level = Mathf.Max((int)frienddata["level"] - 1, 0);
            JsonData map = LitJson.JsonMapper.ToObject(leveldata);
            // With 5 levels, friend level 2 gives index 1 and next 2, while friend level 5 gives
            // index 4 and next clamps to 4.
            int next = Mathf.Min(level + 1, map["levels"].Count - 1);
            fmaxvalin[0] = Global.convert(map["levels"][next]["bar"]["speed"], 200);
            fmaxvalin[1] = Global.convert(map["levels"][next]["bar"]["focus"], 200);
            fmaxvalin[2] = Global.convert(map["levels"][next]["bar"]["flexi"], 200);
            fmaxvalin[3] = Global.convert(map["levels"][next]["bar"]["psolving"], 200);
            fmaxvalin[4] = Global.convert(map["levels"][next]["bar"]["calc"], 200);
            fmaxvalin[5] = Global.convert(map["levels"][next]["bar"]["memory"], 200);
            // The grade name comes from the friend's own level entry, while the maxima come from
            // the next one.
            grade.text = map["levels"][level]["name"].ToString();
        } else {
            for (int i = 0; i < fmaxvalin.Length; i++) {
                max = Mathf.Max(max, fvalin[i]);
            }
            // Without level data all axes share one maximum: the largest value rounded down to a
            // multiple of 200, but at least 260; for example 450 gives 400, and 150 gives 0 and
            // then 260.
            max = Mathf.FloorToInt(max * 1.0f / 200) * 200;
            max = Mathf.Max(max, 260);
            for (int i = 0; i < fmaxvalin.Length; i++) {
                fmaxvalin[i] = max;
            }
            grade.text = "未知";
        }
        // Placeholder until the rank reply arrives.
        rank.text = "...";
        DrawFriendSpider(fvalin, fmaxvalin, 0.5f);
    }

	private void SetRank(JsonData data) {
        rank.text = data["rank"].ToString();
	}
		
	private void DrawFriendSpider( float[] fvalin, float[] fmaxvalin, float anitime ) {
        polygon.DrawPolygon(fvalin, fmaxvalin, anitime);
	}
}
