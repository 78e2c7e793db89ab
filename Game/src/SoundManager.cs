/*
 * Plays one-shot UI and game sound effects through the required AudioSource and triggers device
 * vibration, each gated by the sound and vibration flags. Other code reaches the component through
 * a static instance assigned in Awake. RefreshSetting loads the three flags from a JSON string in
 * PlayerPrefs, choosing the key by login state, and rereads SettingData when any expected key is
 * missing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using LitJson;

[RequireComponent(typeof(AudioSource))]
public class SoundManager : MonoBehaviour {
    /// <summary>
    /// Assigned by whichever instance awakens last; null until then, so callers running before this
    /// Awake get null.
    /// </summary>
    static SoundManager _instance = null;

    AudioSource audiosrc;
    public AudioClip BGMusic;
    public AudioClip ClickEffect;
    public AudioClip SelectEffect;
    public AudioClip TicksEffect;
    public AudioClip PopEffect;
    public AudioClip ClickRight;
    public AudioClip ClickWrong;

    /// <summary>
    /// All three flags start true and change only through RefreshSetting.
    /// </summary>
    bool music = true;
    bool sound = true;
    bool vibration = true;

    public static SoundManager GetInstance() {
        return _instance;
    }

    void Awake() {
        _instance = this;

        audiosrc = GetComponent<AudioSource>();
    }

    public void BgMusicPlay() { }

    public void BgMusicStop() { }

    public void Vibration() {
        if (vibration) {
            Handheld.Vibrate();
        }
    }

    public void Click() {
        ClickSoundsPlay();
    }

    /// <summary>
    /// The BaseEventData and string overloads ignore their argument and play the same click as the
    /// parameterless one.
    /// </summary>
    public void Click(BaseEventData e) {
        ClickSoundsPlay();
    }

    public void Click(string name) {
        ClickSoundsPlay();
    }

    /// <summary>
    /// Vibration is independent of sound, so a missing ClickEffect or muted sound still vibrates
    /// when vibration is on.
    /// </summary>
    void ClickSoundsPlay() {
        if (ClickEffect != null && sound) {
            audiosrc.PlayOneShot(ClickEffect, 1f);
        }

        if (vibration) {
            Handheld.Vibrate();
        }
    }

    public void Select() {
        SelectSoundsPlay();
    }

    void SelectSoundsPlay() {
        if (SelectEffect != null && sound) {
            audiosrc.PlayOneShot(SelectEffect, 1f);
        }

        if (vibration) {
            Handheld.Vibrate();
        }
    }

    public void Ticks() {
        TicksSoundPlay();
    }

    /// <summary>
    /// Unlike click and select, ticks only play audio and never vibrate.
    /// </summary>
    void TicksSoundPlay() {
        if (TicksEffect != null && sound) {
            audiosrc.PlayOneShot(TicksEffect, 1f);
        }
    }

    public void DelayDropSoundPlay(float value) {
        if (PopEffect != null && sound) {
            audiosrc.PlayOneShot(PopEffect, 1f);
        }
        if (vibration) {
            Handheld.Vibrate();
        }
    }

    public void GameClickR() {
        ClickRightPlay();
    }

    public void GameClickR(BaseEventData e) {
        ClickRightPlay();
    }

    /// <summary>
    /// Right and wrong feedback play audio only, with no vibration.
    /// </summary>
    void ClickRightPlay() {
        if (ClickRight != null && sound) {

            audiosrc.PlayOneShot(ClickRight, 1f);

        }
    }

    public void GameClickW() {
        ClickWrongPlay();
    }

    public void GameClickW(BaseEventData e) {
        ClickWrongPlay();
    }

    void ClickWrongPlay() {
        if (ClickWrong != null && sound) {

            audiosrc.PlayOneShot(ClickWrong, 1f);

        }
    }

    public void RefreshSetting() {
        string tempPlayerDataStr = string.Empty;
        // Logged-in players read SettingData; otherwise AutoSavedData is read.
        if (LoginManager.GetInstance().LoginState) {
            tempPlayerDataStr = PlayerPrefs.GetString("SettingData");
        } else {
            tempPlayerDataStr = PlayerPrefs.GetString("AutoSavedData");
        }

        JsonData json = JsonMapper.ToObject(tempPlayerDataStr);

        // When any of the three keys is absent, SetDefaultSetting is called and SettingData is
        // reread, even if AutoSavedData was the first source.
        if (!json.Keys.Contains("vibration") ||
            !json.Keys.Contains("sound") ||
            !json.Keys.Contains("music")) {
            LoginManager.GetInstance().SetDefaultSetting();
            tempPlayerDataStr = PlayerPrefs.GetString("SettingData");
            json = JsonMapper.ToObject(tempPlayerDataStr);
        }

        vibration = Utils.getKeyValue<bool>(json, "vibration", true);
        sound = Utils.getKeyValue<bool>(json, "sound", true);
        music = Utils.getKeyValue<bool>(json, "music", true);

        // Music playback follows the freshly loaded flag each time settings are refreshed.
        if (music) {
            BgMusicPlay();
        } else {
            BgMusicStop();
        }
    }
}
