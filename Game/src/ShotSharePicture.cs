/*
 * Produces the share prompt and then the share itself. GetShareTips, called directly or from
 * PKFinished, clears shareurl, picks a tip text, stores it and opens a share popup. A "Share"
 * broadcast with result 1 or more starts sharing. Sharing asks GetShareID to build a request for
 * LoginManager.CreatShare, then waits until ShareUrlCallback or a "ShareUrl" broadcast fills
 * shareurl, or the request fails. It then builds a Hashtable and hands it to
 * LoginManager.ShareToPlantform. Awake stores the last awakened component as the instance.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class ShotSharePicture : MonoBehaviour
{
	private static ShotSharePicture _instance;

	/// <summary>
	/// An empty value means no share id has arrived yet; sharing polls it.
	/// </summary>
	public string shareurl = string.Empty;
	bool sharefailed = false;
	string storemessage;
	public string ShareMessage
	{
		get
		{
			return storemessage;
		}
		set
		{
			storemessage = value;
		}
	}

	public static ShotSharePicture GetInstance()
	{
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}
	void Start()
	{
		// Handlers are keyed by this GameObject's name, the same key that OnDestroy removes.
		BroadcastManager.GetInstance().register(name, "Share", DoShare);
		BroadcastManager.GetInstance().register(name, "ShareUrl", ShareUrl);
	}
	void OnDestroy()
	{
		BroadcastManager.GetInstance().unregister(name, "Share");
		BroadcastManager.GetInstance().unregister(name, "ShareUrl");
	}

	/// <summary>
	/// Builds the request body for the given state. "pk" and "train" copy fields from
	/// Global.getShareInfo, and "grade" is sent as type "level". A grade or rank of -1 is polled
	/// every frame until the user record has a value. An unrecognised state sends an object with no
	/// fields.
	/// </summary>
	public IEnumerator GetShareID(string state)
	{
		JsonData js = new JsonData();
		switch(state)
		{
		case "pk":
			JsonData data = Global.getShareInfo();
			js["type"] = "pk";
			js["peerguid"] = data["enemyguid"].ToString();
			js["selfscore"] = data["playertotalscore"];
			js["peerscore"] = data["enemytotalscore"];
			break;
		case "grade":
			js["type"] = "level";
			js["level"] = LoginManager.GetInstance().user.gradenumber;
			while((int)js["level"] == -1)
			{
				js["level"] = LoginManager.GetInstance().user.gradenumber;
				yield return null;
			}
			js["grade"] = LoginManager.GetInstance().user.grade;
			break;
		case "rank":
			js["type"] = "rank";
			js["rank"] = LoginManager.GetInstance().user.rank;
			while((int)js["rank"] == -1)
			{
				js["rank"] = LoginManager.GetInstance().user.rank;
				yield return null;
			}
			break;
		case "train":
			JsonData sdata = Global.getShareInfo();
			js["type"] = "training";
			js["score"] = sdata["trainscore"];
			js["rspt"] = sdata["trainaveragetime"];
			js["crrt"] = sdata["traincorrectpercentage"];
			js["gmid"] = sdata["trainid"].ToString();
			break;
		}
        // The reply goes to ShareUrlCallback.
        LoginManager.GetInstance().CreatShare(js, ShareUrlCallback);
		yield return null;
	}

	/// <summary>
	/// If error is non-zero, shareurl stays empty and sharing stops.
	/// </summary>
	void ShareUrlCallback(string data, long token)
	{
		JsonData node = JsonMapper.ToObject(data);
		if((int)node["error"] == 0)
		{
			shareurl = node["result"]["shareid"].ToString();
		}
		else
		{
			sharefailed = true;
		}
	}

	/// <summary>
	/// Error replies are ignored here, so a waiting sharing loop keeps waiting.
	/// </summary>
	void ShareUrl(JsonData data)
	{
		if((int)data["error"] == 0)
		{
			shareurl = data["result"]["shareid"].ToString();
		}
	}

	void DoShare(JsonData data)
	{
		// Results below 1 start nothing; the result number is also passed on to ShareToPlantform.
		if((int)data["result"] < 1) return;
		StartCoroutine(sharing(data));
	}

	IEnumerator sharing(JsonData data)
	{
		// GetShareTips clears shareurl first, so this loop waits for the fresh id. If the request
		// fails it stops.
		sharefailed = false;
		StartCoroutine(GetShareID(data["sharestate"].ToString()));
		while(string.IsNullOrEmpty(shareurl) && !sharefailed) yield return null;
		if(sharefailed) yield break;
		// The broadcast message replaces the tip stored by GetShareTips.
		storemessage = data["message"].ToString();
		Hashtable hs = new Hashtable();
		// Result 4 puts the link into the content, 1 sends the message alone, and other values
		// prefix a line break. Only result 2 adds the message to the title.
		if((int)data["result"] == 4)
		{
			hs["content"] = "Brain PK \n" + storemessage + "→→→http://share.example/share?shareid=" + shareurl;
		}
		else if((int)data["result"] == 1)
		{
			hs["content"] = storemessage;
		}
		else
		{
			hs["content"] = "\n" + storemessage;
		}

		hs["image"] = "http://static.example/pklogo512.png";
		hs["type"] = Convert.ToString(2);
		if((int)data["result"] == 2)
			hs["title"] = "Brain PK \n" + storemessage;
		else
			hs["title"] = "Brain PK";
		hs["description"] = storemessage;
		hs["url"] = "http://share.example/share?shareid=" + shareurl;

		LoginManager.GetInstance().ShareToPlantform((int)data["result"], hs);

		yield return null;
	}
	/// <summary>
	/// Decides whether a finished match offers sharing, and only when logged in. Scores under 10
	/// apart always do, as do wins above 2000 or by more than 600. Other wins do 20% of the time:
	/// Range(0, 1000) gives 0 to 999, and values below 200 pass. Losses never do. Example: 1500
	/// against 1200 wins by 300, so the outcome is random.
	/// </summary>
	public void PKFinished(float selfscore, float peerscore)
	{
		bool ok = false;
		if(LoginManager.GetInstance().LoginState)
		{
			if(Mathf.Abs(selfscore - peerscore) < 10)
			{
				ok = true;
			}
			else if(selfscore > peerscore)
			{
				if(selfscore > 2000)
				{
					ok = true;
				}
				else if(selfscore > (peerscore + 600))
				{
					ok = true;
				}
				else
				{
					int value = UnityEngine.Random.Range(0, 1000);
					if(value < 200) ok = true;
				}	
			}
		}
		if(ok == true) GetShareTips("pk");
	}
	/// <summary>
	/// Without saved "ShareTips" JSON, built-in texts are chosen by score. With it, the list for
	/// the case (pk0, pk1, pk2, pk-1, pk-2, level, rank or training) is indexed by a 0 to 999
	/// number modulo its length, and that entry's "text" is used. An empty list falls back to
	/// built-in text.
	/// </summary>
	public void GetShareTips(string sharestate)
	{
        shareurl = string.Empty;
		string prefsave = string.Empty;

		if(!PlayerPrefs.HasKey("ShareTips"))
		{
			switch(sharestate)
			{
			case "pk":
				// Each side's total is the sum of its three saved score values.
				float pletfscr = PlayerPrefs.GetInt("pScore1") + PlayerPrefs.GetInt("pScore2") + PlayerPrefs.GetInt("pScore3");
				float eletfscr = PlayerPrefs.GetInt("eScore1") + PlayerPrefs.GetInt("eScore2") + PlayerPrefs.GetInt("eScore3");
				if(Mathf.Abs(pletfscr - eletfscr) < 10)
				{
					prefsave = "棋逢对手，不分伯仲";

				}
				else if(pletfscr > eletfscr)
				{
					if(pletfscr > 2000)
					{
						prefsave = "看看咱的真实水平，不服来虐";

					}
					else if(pletfscr > (eletfscr + 600))
					{
						prefsave = "轻松推倒对手，小样加油啊";

					}
					else
					{
						prefsave = "又赢了，虽然稍稍有点儿吃力";
					}
				}
				else
				{
					if((eletfscr - pletfscr) > 2000)
					{
						prefsave = "遇到高人了，赶紧留念一下";
					}
					else if((eletfscr - pletfscr) > 600 && pletfscr > 600)
					{
						prefsave = "被虐了，求帮助";

					}
					else
					{
						prefsave = "一不留神，竟然被虐了";
					}
				}
				break;
			case "grade":
				prefsave = "哈哈我已经到这个级别了";
				
				break;
			case "rank":
				prefsave = "看看谁比偶滴排名更高";
				
				break;
			case "train":
				prefsave = "小试身手，有谁能超越";
				break;
			}
		}
		else
		{
			JsonData infolist = JsonMapper.ToObject(PlayerPrefs.GetString("ShareTips"));
			int randomNum = UnityEngine.Random.Range(0, 1000);
			int total = 1;
			switch(sharestate)
			{
			case "pk":
				float pletfscr = PlayerPrefs.GetInt("pScore1") + PlayerPrefs.GetInt("pScore2") + PlayerPrefs.GetInt("pScore3");
				float eletfscr = PlayerPrefs.GetInt("eScore1") + PlayerPrefs.GetInt("eScore2") + PlayerPrefs.GetInt("eScore3");

				if(Mathf.Abs(pletfscr - eletfscr) < 10)
				{
					total = infolist["pk0"].Count;
					if(total != 0)
					{
						randomNum = randomNum % total;
						prefsave = infolist["pk0"][randomNum]["text"].ToString();
					}
					else
					{
						prefsave = "好基友一被子";
					}
				}
				else if(pletfscr > eletfscr)
				{
					// Example: 1800 against 1000 wins by 800 and uses pk2; 1300 against 1000 uses
					// pk1.
					if(pletfscr > (eletfscr + 600))
					{
						total = infolist["pk2"].Count;
						if(total != 0)
						{
							randomNum = randomNum % total;
							prefsave = infolist["pk2"][randomNum]["text"].ToString();
						}
						else
						{
							if(pletfscr > 2000)
							{
								prefsave = "看看咱的真实水平，不服来战";
							}
							else
							{
								prefsave = "轻松推倒对手，小样加油啊";
							}
						}
					}
					else
					{
						total = infolist["pk1"].Count;
						if(total != 0)
						{
							randomNum = randomNum % total;
							prefsave = infolist["pk1"][randomNum]["text"].ToString();
						}
						else
						{
							prefsave = "又赢了，虽然稍稍有点儿吃力";
						}

					}
				}
				else
				{
					// Losses by over 600 use pk-2, whose fallback depends on the opponent's total
					// exceeding 2000.
					if((eletfscr - pletfscr) > 600)
					{
						total = infolist["pk-2"].Count;
						if(total != 0)
						{
							randomNum = randomNum % total;
							prefsave = infolist["pk-2"][randomNum]["text"].ToString();
						}
						else
						{
							if(eletfscr > 2000)
							{
								prefsave = "遇到高人了，赶紧留念一下";
							}
							else
							{
								prefsave = "被虐了，求帮助";
							}
						}
					}
					else
					{
						total = infolist["pk-1"].Count;
						if(total != 0)
						{
							randomNum = randomNum % total;
							prefsave = infolist["pk-1"][randomNum]["text"].ToString();
						}
						else
						{
							prefsave = "一不留神，竟然被虐了";
						}
					}
				}
				break;
			case "grade":
				total = infolist["level"].Count;
				if(total != 0)
				{
					randomNum = randomNum % total;
					prefsave = infolist["level"][randomNum]["text"].ToString();
				}
				else
				{
					prefsave = "哈哈我已经到这个级别了";
				}
				break;
			case "rank":
				total = infolist["rank"].Count;
				if(total != 0)
				{
					randomNum = randomNum % total;
					prefsave = infolist["rank"][randomNum]["text"].ToString();
				}
				else
				{
					prefsave = "看看谁比偶滴排名更高";
				}
				break;
			case "train":
				total = infolist["training"].Count;
				if(total != 0)
				{
					randomNum = randomNum % total;
					prefsave = infolist["training"][randomNum]["text"].ToString();
				}
				else
				{
					prefsave = "小试身手，有谁能超越";
				}
				break;
			}
		}

		// Kept so that ShareMessage returns the chosen text.
		storemessage = prefsave;
		PopupManager.GetInstance().PopupShareWindow("Share", prefsave, sharestate);
	}
}
