/*
 * Popup for one ranking entry. The ShowRankWindow broadcast fills the name, rank, grade and a
 * six-axis spider chart, and PKClick starts a PK against the shown guid. _instance points at the
 * last instance to run Awake. Chart bounds come from the PlayerPrefs LevelData when present and
 * otherwise from the entry's own values.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class RankListClick : MonoBehaviour {
	
	private static RankListClick _instance = null;
	public static RankListClick GetInstance(){
		return _instance;
	}
	// Use this for initialization
	void Awake () {
		_instance = this;
		BroadcastManager.GetInstance().register(name, "ShowRankWindow", ShowFriendWindow); 
	}
	
	void OnDestroy(){
		BroadcastManager.GetInstance().unregister(name, "ShowRankWindow");
	}

	public GameObject window;
	public Text nickname;
	public Text rank;
	public Text grade;
	public DrawSpiderPolygonNew polygon;
	
	private string targetid = string.Empty;

	public void PKClick(){
		// A PK needs Health above zero. A fresh random PKToken and the target guid are stored in
		// PlayerPrefs before the scene changes.
		if(PhysicalManager.GetInstance().Health>0){
			PlayerPrefs.SetString("PKToken", System.Guid.NewGuid().ToString());
			PlayerPrefs.SetString("PKTarget", targetid);
			SceneManager.GetInstance().ToBeginPKPage();
			CloseClick();
		}else{
			PopupManager.GetInstance().PopupMessage("HealthWarning", "对不起，您体力不够啦~");
		}
	}
	
	public void CloseClick(){
		window.SetActive(false);
	}
	
	public void Pressed(){
		SoundManager.GetInstance().Click();
	}
	
	public void ShowFriendWindow(JsonData rankdata){
		window.SetActive(true);
		targetid = rankdata["guid"].ToString();
		nickname.text = Global.StringToUTF32 ( rankdata["info"]["nickname"].ToString());
		
		// Each property goes through Global.convert with 200; vals and maxvals use the same axis
		// order.
		float[] vals = new float[6];
		vals[0] = Global.convert( rankdata["prop"]["speed"], 200f);
		vals[1] = Global.convert( rankdata["prop"]["focus"], 200f);
		vals[2] = Global.convert( rankdata["prop"]["flexi"], 200f);
		vals[3] = Global.convert( rankdata["prop"]["psolving"], 200f);
		vals[4] = Global.convert( rankdata["prop"]["calc"], 200f);
		vals[5] = Global.convert( rankdata["prop"]["memory"], 200f);
		
		int level = Utils.getKeyValue<int>(rankdata, "level", 1);
		// The level is 1-based, with 1 when missing; the bars come from the entry one past the
		// zero-based index, so level 3 reads levels[3]; the top level reads its own.
		level--;
		float[] maxvals = new float[6];
		float maxf = 0;
		string leveldata = PlayerPrefs.GetString("LevelData");
		if(!string.IsNullOrEmpty(leveldata)){
			JsonData info = JsonMapper.ToObject(leveldata);
			int next = Mathf.Min(level + 1, info["levels"].Count - 1);
			maxvals[0] = Global.convert(info["levels"][next]["bar"]["speed"], 200);
			maxvals[1] = Global.convert(info["levels"][next]["bar"]["focus"], 200);
			maxvals[2] = Global.convert(info["levels"][next]["bar"]["flexi"], 200);
			maxvals[3] = Global.convert(info["levels"][next]["bar"]["psolving"], 200);
			maxvals[4] = Global.convert(info["levels"][next]["bar"]["calc"], 200);
			maxvals[5] = Global.convert(info["levels"][next]["bar"]["memory"], 200);
		}else{
			// Without level data, every axis shares one bound: the largest value floored to a
			// multiple of 200, but at least 260. A top value of 450 gives 400; a top value of 150
			// floors to 0 and becomes 260.
			for(int i=0;i<maxvals.Length;i++){
				maxf = Mathf.Max(maxf, vals[i]);
			}
			maxf = Mathf.FloorToInt(maxf*1f/200)*200;
			maxf = Mathf.Max(maxf, 260);
			for(int i=0;i<maxvals.Length;i++){
				maxvals[i] = maxf;
			}
		}
		
		grade.text =  rankdata["grade"].ToString();
		rank.text =  rankdata["rank"].ToString();
		DrawFriendSpider(vals, maxvals, 0.5f);
	}
	
	void DrawFriendSpider(float[] fvalin, float[] fmaxvalin, float anitime)
	{
		polygon.DrawPolygon(fvalin, fmaxvalin, anitime);
	}
}
