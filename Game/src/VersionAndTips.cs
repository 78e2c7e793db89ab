/*
 * Shows the app version, with ".Dev" added for debug builds, and a random tip. The first run
 * stores three built-in tips in PlayerPrefs under "Tips", and later runs read the list from there.
 * ProgressAnimation calls Show and Hide.
 */
using UnityEngine;
using LitJson;
using UnityEngine.UI;

public class VersionAndTips : MonoBehaviour 
{
	public Text versiontext;
	public Text tipstext;

	// Use this for initialization
	void Start () 
	{
		if (Global.Target.Equals (Global.BuildTarget.Debug)) 
		{
			versiontext.text = "V " + Global.GetVersion () + ".Dev";
		} else
		{
			versiontext.text = "V " + Global.GetVersion ();
		}


		if (!PlayerPrefs.HasKey ("Tips"))
		{
			string[] tipstrs = new string[]{"更快、更高、更强","先到训练里面练练手，PK才能更的心应手哦","虐人和被虐只在一线之间"};
			JsonData arraydata = new JsonData ();
			for (int i = 0; i < tipstrs.Length; i++) {
				arraydata.Add (tipstrs [i]);
			}
			JsonData data = new JsonData ();
			data ["tips"] = arraydata;
			PlayerPrefs.SetString ("Tips", data.ToJson ());

			// Range(0, 1000) returns 0–999, and the modulo maps it onto a tip index.
			int random = Random.Range (0,1000);
			int temp = random%tipstrs.Length;
			tipstext.text = tipstrs[temp];
		}
		else
		{
			// The stored list may differ from the built-in one, so the index uses its own count.
			JsonData data = JsonMapper.ToObject (PlayerPrefs.GetString("Tips"));
			int random = Random.Range (0,1000);
			int temp = random%data["tips"].Count;
			tipstext.text = data ["tips"] [temp].ToString ();
		}
	}
	
    public void Show()
	{
		versiontext.gameObject.SetActive (true);
		tipstext.gameObject.SetActive (true);
	}

    public void Hide()
	{
		versiontext.gameObject.SetActive (false);
		tipstext.gameObject.SetActive (false);
	}
}
