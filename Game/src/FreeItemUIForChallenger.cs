/*
 * Fills a challenge-history row from a JSON record: nickname, time from createAt, a win, lose or
 * tie icon from result, and a portrait. A new portrait URL first shows a loading sprite. The image
 * is fetched only once the row's scroll speed drops to 1 or less.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using LitJson;

public class FreeItemUIForChallenger : FreeItemUI
{
	public PictureFromUrl IPortrait;
	public Text TNickName;
	public Text TPKTime;
	public Image winorlose;

	public GameObject friendmark;

	string headimg;
	bool needrefresh;

	public override void SetData(JsonData data, int index)
	{
		if(data != null)
		{
			if(!datapanel.activeSelf)
			{
				datapanel.SetActive(true);
			}

			// A recycled row may still have a head-image wait left from its previous record; this
			// cancels every coroutine on the row.
			StopAllCoroutines();
			bool hasinfo = data.Keys.Contains("info");
			// An unchanged URL is set again at once, without the loading sprite.
			if(hasinfo && headimg == data["info"]["headimguri"].ToString())
			{
				IPortrait.SetPicture(data["info"]["headimguri"].ToString());
			}
			else
			{
				IPortrait.GetComponent<Image>().sprite = Global.LoadSprite("Textures/iconheadimgloading");
				
				headimg = hasinfo ? data["info"]["headimguri"].ToString() : string.Empty;
				needrefresh = hasinfo;
				StartCoroutine(SetHeadImage());
			}

			string nickname = hasinfo ? data["info"]["nickname"].ToString() : string.Empty;
			TNickName.text = Global.CutString(nickname, 15);
			TPKTime.text = Global.TimeDiff((long)data["createAt"]);

			// 1 loads the win icon, -1 the lose icon, and any other value the tie icon.
			if((int)data["result"] == 1)
			{
				winorlose.sprite = Global.LoadSprite("Textures/iconwin");
			}
			else if((int)data["result"] == - 1)
			{
				winorlose.sprite = Global.LoadSprite("Textures/iconlose");
			}
			else
			{
				winorlose.sprite = Global.LoadSprite("Textures/icontie");
			}

			friendmark.SetActive(false);
		}
		else
		{
			if(datapanel.activeSelf)
			{
				datapanel.SetActive(false);
				IPortrait.GetComponent<Image>().sprite = Global.LoadSprite("Textures/iconheadimgloading");
				headimg = string.Empty;
			}
		}
		textindex = index;
	}

	IEnumerator SetHeadImage()
	{
		// When the record has no info, needrefresh is false, so the loop ends and the loading
		// sprite stays.
		while(Mathf.Abs(slidespeed) > 1 && needrefresh)
		{
			yield return null;
		}
		if(needrefresh && IPortrait != null && IPortrait.enabled && IPortrait.gameObject.activeSelf)
		{
			IPortrait.SetPicture(headimg);
			needrefresh = false;
		}
	}
}
