/*
 * Two-tab title bar for a ranking view. SetSelect greys every label and hides every marker image,
 * then highlights the one at the chosen index. The click handlers do this and broadcast
 * "ChangeRankStyle" carrying that index as "style". Both arrays need at least index + 1 entries.
 */
using UnityEngine;
using LitJson;
using UnityEngine.UI;

public class RankTitleBar : MonoBehaviour {
	public Text[] statetexts;
	public Image[] stateimages;


	// Use this for initialization
	void Start () {
		SetSelect(0);
	}

	void SetSelect(int index)
	{
		foreach (var statetext in statetexts)
		{
			// Every tab is reset to grey first, so only one tab is ever highlighted.
			statetext.color = new Color32(89,89,89,255);
		}
		statetexts[index].color = new Color32(255,105,80,255);

		foreach (var image in stateimages)
		{
			image.enabled = false;
		}
		stateimages[index].enabled = true;
	}
	
	public void StateClick1()
	{
		SetSelect(0);
		JsonData data = new JsonData();
		data["style"] = 0;
		BroadcastManager.GetInstance().BroadCast("ChangeRankStyle", data);
	}

	public void StateClick2()
	{
		SetSelect(1);
		JsonData data = new JsonData();
		data["style"] = 1;
		BroadcastManager.GetInstance().BroadCast("ChangeRankStyle", data);
	}

	public void Pressed()
	{
		// Only plays the click sound; selection is handled by the StateClick handlers.
		SoundManager.GetInstance().Click();
	}

	void StateClick(int v)
	{
		SetSelect(v);
		JsonData data = new JsonData();
		data["style"] = v;
		BroadcastManager.GetInstance().BroadCast("ChangeRankStyle", data);
	}
}
