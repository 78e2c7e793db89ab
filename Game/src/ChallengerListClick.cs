/*
 * Shows the challenger window for an entry broadcast as "ShowChallengerWindow", with both players'
 * names, scores and pictures. On PK it stores a fresh token and the challenger's guid in
 * PlayerPrefs, then switches to the PK start page.
 */
using UnityEngine;
using LitJson;
using UnityEngine.UI;

public class ChallengerListClick : MonoBehaviour {
	public GameObject window;
    public PictureFromUrl selfpic;
    public PictureFromUrl peerpic;
    public Text selfnickname;
    public Text peernickname;
    public Text selfscore;
    public Text peerscore;
    private string targetid = string.Empty;

    private static ChallengerListClick _instance = null;
    public static ChallengerListClick GetInstance() {
        return _instance;
    }

    void Awake() {
        _instance = this;
        BroadcastManager.GetInstance().register(this.name, "ShowChallengerWindow", ShowChallengerWindow);
    }

    void OnDestroy() {
        BroadcastManager.GetInstance().unregister(this.name, "ShowChallengerWindow");
    }

    public void PKClick() {
        // A new GUID is made for each challenge; "PKToken" and "PKTarget" are written before the
        // scene change starts.
        PlayerPrefs.SetString("PKToken", System.Guid.NewGuid().ToString());
        PlayerPrefs.SetString("PKTarget", targetid);
        SceneManager.GetInstance().ToBeginPKPage();
        CloseClick();
	}

	public void CloseClick() {
		window.SetActive (false);
	}

	public void Pressed() {
		SoundManager.GetInstance ().Click ();
	}

    public void ShowChallengerWindow(JsonData challengerdata) {
        window.SetActive(true);
        // In a challenger entry "self" is the challenger, so "selfguid" is the PK target.
        targetid = challengerdata["selfguid"].ToString();
        selfnickname.text = Global.CutString(LoginManager.GetInstance().user.nickname, 12);
        bool hasinfo = challengerdata.Keys.Contains("info");
        peernickname.text = hasinfo ? Global.CutString(challengerdata["info"]["nickname"].ToString(), 12) : string.Empty;
        // For the same reason the scores are swapped: the entry's "peerscore" is the current
        // user's score and its "selfscore" is the challenger's.
        selfscore.text = challengerdata["peerscore"].ToString();
        peerscore.text = challengerdata["selfscore"].ToString();
        selfpic.SetPicture(LoginManager.GetInstance().user.headimguri);
        // Without "info" the peer picture is not set, so it keeps whatever the previous window
        // showed.
        if (hasinfo) {
            peerpic.SetPicture(challengerdata["info"]["headimguri"].ToString());
        }
    }
}
