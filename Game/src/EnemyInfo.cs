/*
 * Shows the opponent's name, level, location and head image from a JSON message received through
 * BroadcastManager, and stores the name, id and head-image address in PlayerPrefs. The head image
 * arrives later through the SetHead.onEnemyHeadReturn callback, so setInfo fills the text at once
 * and setHead swaps in the sprite when it comes back.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class EnemyInfo : MonoBehaviour
{
	public Image headImage;
	public Text nameText;
	public Text levelText;
	public Text locationText;
	public Image tagname;
	public Image taglevel;
	public Image taglocation;
	private bool canSetHead = false;

	void Awake()
	{
		setTagImage();
		SetHead.GetInstance ().onEnemyHeadReturn += setHead;
		BroadcastManager.GetInstance().register("EnemyInfo","setEnemyInfo",setInfo);
		// Clears any head-image address left from an earlier session, so a stale value is not read
		// before setInfo stores the new one.
		PlayerPrefs.DeleteKey ("enemyheadimgurl");
	}

	void OnDestroy()
	{
		// Unsubscribing from the SetHead singleton and the broadcast key keeps them from calling
		// into this destroyed object.
		SetHead.GetInstance ().onEnemyHeadReturn -= setHead;
		BroadcastManager.GetInstance().unregister("EnemyInfo","setEnemyInfo");
	}

	void setTagImage()
	{
		tagname.sprite = Global.LoadSprite ("Images/tagname");
		taglevel.sprite = Global.LoadSprite ("Images/taglevel");
		taglocation.sprite = Global.LoadSprite ("Images/taglocation");
	}

	void setInfo(JsonData d)
	{
		Utils.print (LogLevel.DEBUG, "enemyinfo: {0}", d.ToJson ());
		if (d != null)
		{
			string nick = d ["playerinfo"] ["nickname"].ToString ();
			nick = Global.StringToUTF32 (nick);
			PlayerPrefs.SetString ("enemyName", nick);

			string level;
			// A missing grade key shows a fixed placeholder string instead of throwing on the
			// lookup.
			if(d ["playerext"].Keys.Contains("grade"))
				level = d ["playerext"] ["grade"].ToString ();
			else
				level = "不明物体";

			string location = d ["playerinfo"] ["province"].ToString ();
			// An empty province falls back to the country, and if that is also empty, to a fixed
			// placeholder string.
			if (location.Equals (string.Empty))
			{
				location = d ["playerinfo"] ["country"].ToString ();
				if (location.Equals (string.Empty))
					location = "不明位置";
			}

			string guid=d["playerid"].ToString();
			PlayerPrefs.SetString("enemyguid",guid);
			string headImageUrl = d ["playerinfo"] ["headimguri"].ToString ();
			PlayerPrefs.SetString ("enemyheadimgurl",headImageUrl);
			// Any address starting with "http" in any letter case is fetched remotely; anything
			// else is passed to SetHead as a default-image name.
			if(headImageUrl.ToLower().StartsWith("http"))
				SetHead.GetInstance ().requireEnemyHeadImage (headImageUrl);
			else
				SetHead.GetInstance ().loadEnemyDefaultImage (headImageUrl);

			nameText.text = nick;
			levelText.text = level;
			locationText.text = location;
		}
	}

	void setHead(Sprite head)
	{
		// A null sprite means the load failed, so the previous head image stays in place.
		if (head != null)
		{
			headImage.sprite = head;
		}
		else
		{
			Utils.print (LogLevel.DEBUG, "Get Enemy HeadImage Failed");
		}
	}
}
