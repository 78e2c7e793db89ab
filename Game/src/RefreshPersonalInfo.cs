/*
 * Fills the profile header from three broadcasts: "UserData" supplies the nickname and portrait,
 * "PropertyData" the grade title and "GetUserRank" the rank. In Awake it also hands the timer text
 * and heart container to PhysicalManager, which updates them. Every field is optional and
 * null-checked before use.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class RefreshPersonalInfo : MonoBehaviour 
{
	public Image picture;
	public Text nickname;
	public HeartContainer container;
	public Text timer;
	public Text grade;
	public Text rank;
	public PictureFromUrl portrait;

	void Awake()
	{
		BroadcastManager.GetInstance ().register (gameObject.name, "PropertyData", SetGrade);
		BroadcastManager.GetInstance ().register (gameObject.name, "UserData", SetShow);
		BroadcastManager.GetInstance().register(gameObject.name, "GetUserRank", SetRank);
		PhysicalManager.GetInstance ().RegisterTimer (timer);
		PhysicalManager.GetInstance ().RegisterHeart (container);
	}

	void SetShow(JsonData data)
	{
		if (nickname != null)
			nickname.text = Global.StringToUTF32(data ["info"] ["nickname"].ToString ());
		if (portrait != null)
			portrait.SetPicture (data ["info"] ["headimguri"].ToString ());
	}

	void SetGrade(JsonData data)
	{
		if (grade != null)
			grade.text = LoginManager.GetInstance().gradelist[Mathf.Max((int)data["level"] - 1,0)];
	}

	void SetRank(JsonData data)
	{
		if (rank != null)
		{
			int rankvalue = Utils.getKeyValue<int>(data,"rank",0);

			// A rank of 0, which is also the default when the key is absent, is shown as "--".
			if (rankvalue == 0)
			{
				rank.text = "--";
			}
			else
			{
				rank.text = rankvalue.ToString();
			}
		}
	}
	

	void OnDestroy()
	{
		BroadcastManager.GetInstance ().unregister (gameObject.name, "PropertyData");
		BroadcastManager.GetInstance ().unregister (gameObject.name, "UserData");
		BroadcastManager.GetInstance().unregister(gameObject.name, "GetUserRank");
	}
}
