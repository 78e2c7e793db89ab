/*
 * Runs the add-friend window: the typed identifier is searched, the JSON reply fills in the
 * candidate's nickname and picture, and the add button is enabled. AddClick then sends a friend
 * request, and the "RequestAFriend" broadcast decides whether the button comes back. Replies
 * arrive through findfriendcallback or the "FindFriend" broadcast, and both lead to
 * ShowFriendInfo. Wherever the add button's interactable flag is set, its label colour is set with
 * it: grey (59,59,59) when disabled and white when enabled. The static instance is whichever
 * component last ran Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System;

public class AddFriendClick : MonoBehaviour {
	public GameObject window;
	public GameObject container;
	public InputField emailaddress;
	public PictureFromUrl protrait;
	public Text nickname;
	public Text username;
	public Text button;
	public Button add;
	/// <summary>
	/// True while ShowHideArea has shifted the container down; HideHideArea, called from
	/// ShowWindow, clears it, so each opening starts unshifted.
	/// </summary>
	private bool state = false;//false-开漏出下面的区域
    private string fusername = string.Empty;
    private string friendid = string.Empty;
	private static AddFriendClick _instance = null;
	public static AddFriendClick GetInstance() {
		return _instance;
	}
    void Awake () {
		_instance = this;
        BroadcastManager.GetInstance ().register (this.name, "FindFriend", ShowFriendInfo);
        BroadcastManager.GetInstance ().register (this.name, "RequestAFriend", SetAddButton);
    }
    void OnDestroy() {
        BroadcastManager.GetInstance ().unregister (this.name, "FindFriend");
        BroadcastManager.GetInstance ().unregister (this.name, "RequestAFriend");
    }

    void Start () {
        window.SetActive (false);
    }

    public void ShowWindow() {
        window.SetActive (true);
        HideHideArea ();
        add.interactable = false;
        button.color = new Color32( 59, 59, 59, 255 );
        // The username field shows the current user's own invite code, not the searched friend's.
        username.text = LoginManager.GetInstance ().user.invitecode;
    }

    public void WriteFriendUsername(string value) {
        fusername = value;
    }

    public void ShowHideArea() {
        if (state) {
            return;
        }
        state = true;
        // Negative y moves the container down by 75 dp, converted to pixels by Global.dp2px; the
        // guard above skips the shift when it has already been done.
        container.GetComponent<RectTransform>().anchoredPosition = new Vector2( 0, -Global.dp2px( 75 ) );
    }

    private void HideHideArea() {
        state = false;
        container.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }
		
	public void Pressed() {
		SoundManager.GetInstance ().Click ();
	}

    public void BeginFindFriend() {
        // An input containing "@" goes to SearchUser and anything else, including an empty string,
        // goes to SearchUserByCode; both replies come back to findfriendcallback.
        if (fusername.Contains ("@")) {
            LoginManager.GetInstance ().SearchUser (fusername, findfriendcallback);
        } else {
            LoginManager.GetInstance ().SearchUserByCode (fusername, findfriendcallback);
        }    
    }

    public void StopFindFriend() {
        StopAllCoroutines ();
        add.interactable = false;
        button.color = new Color32( 59, 59, 59, 255 );
    }

    public void ShowFriendInfo(JsonData data) {
        // On a nonzero error only the text and picture change, so friendid and the add button keep
        // whatever state they had before.
        if ((int)data ["error"] != 0) {
            nickname.text = "我没有找到";
            protrait.SetPicture ("Textures/iconfailed");
        } else {
            nickname.text = Global.StringToUTF32 (data ["result"] ["info"] ["nickname"].ToString ());
            protrait.SetPicture (data ["result"] ["info"] ["headimguri"].ToString());
            // friendid is what AddClick later sends, so it always refers to the last successful
            // search.
            friendid = data ["result"] ["guid"].ToString ();
            add.interactable = true;
            button.color = new Color32( 255, 255, 255, 255 );
        }
    }

    /// <summary>
    /// The raw reply text is parsed into JsonData so it takes the same path as the "FindFriend"
    /// broadcast.
    /// </summary>
    public void findfriendcallback(string data, long token) {
        Utils.print (LogLevel.DEBUG, "findfriendcallback:{0}", data);
        JsonData json = JsonMapper.ToObject (data);
        ShowFriendInfo (json);
    }

    public void SetAddButton(JsonData data) {
        // Replies that reach a hidden window, or that lack an "error" key, leave the button alone.
        if (!this.isActiveAndEnabled || !data.Keys.Contains ("error")) {
            return;
        }
        // Error 0 keeps the button disabled after a sent request; any other value re-enables it so
        // the request can be retried.
        if ((int)data ["error"] == 0) {
            add.interactable = false;
            button.color = new Color32( 59, 59, 59, 255 );
        } else {
            add.interactable = true;
            button.color = new Color32( 255, 255, 255, 255 );
        }
    }

    public void AddClick() {
        LoginManager.GetInstance ().RequestFriend (friendid);
        // The button stays disabled until the "RequestAFriend" reply is handled by SetAddButton.
        add.interactable = false;
        button.color = new Color32( 59, 59, 59, 255 );
    }

	public void CloseClick() {
		window.SetActive (false);
        add.interactable = false;
        button.color = new Color32( 59, 59, 59, 255 );
	}
}
