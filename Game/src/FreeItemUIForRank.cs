/*
 * Fills one leaderboard row from JSON with a portrait, nickname, score, rank and location, and
 * hides the row when the data is null. A new portrait URL first shows a loading sprite, and a
 * coroutine requests the picture once slidespeed settles.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using UnityEngine.UI;

public class FreeItemUIForRank : FreeItemUI
{

    public PictureFromUrl IPortrait;//头像
    public Text TNickName;//昵称
    public Text TScore;//分数
    public Text TRank;//名次
    public Text TAddress;//省市
    private string headimg;
    /// <summary>
    /// Set when a new portrait URL arrives and cleared after the picture is requested.
    /// </summary>
    private bool needrefresh = false;

    public FreeItemUIForRank()
    {
    }

    public override void SetData(JsonData data, int index)
    {
        if(data != null)
        {
            //显示
            if(!datapanel.activeSelf)
            {
                this.datapanel.SetActive(true);
            }
            
            // Cancels any portrait wait left over from an earlier SetData call.
            StopAllCoroutines();

            // An unchanged URL is set straight away, with no loading placeholder.
            if (headimg == data["info"]["headimguri"].ToString())
            {
                IPortrait.SetPicture(data["info"]["headimguri"].ToString());
            }
			else
            {
				IPortrait.GetComponent<Image>().sprite = Global.LoadSprite("Textures/iconheadimgloading");
				headimg = data["info"]["headimguri"].ToString();
				needrefresh = true;
				StartCoroutine(SetHeadImage());
			}

			string name = data["info"]["nickname"].ToString();
			TNickName.text = Global.CutString(name, 15);
			TScore.text = "脑指数：" + Global.convert(data["prop"]["bpi"], 200f).ToString("F0");
			TRank.text = data["rank"].ToString();
            // Falls back from province to country, then to "未知".
            string location = data["info"]["province"].ToString();
            if (string.IsNullOrEmpty(location))
                location = data["info"]["country"].ToString();
            if (string.IsNullOrEmpty(location))
                location = "未知";
			TAddress.text = location;
		}
		else
		{
			if(datapanel.activeSelf)
			{
				this.datapanel.SetActive(false);
                IPortrait.GetComponent<Image>().sprite = Global.LoadSprite("Textures/iconheadimgloading");
                // Clearing the cached URL makes the next non-null data take the loading path.
                headimg = "";
			}
		}
		textindex = index;
	}

	IEnumerator SetHeadImage()
	{
		// Waits while the speed is above 1 in size, so -5 keeps waiting and 0.5 proceeds.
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
