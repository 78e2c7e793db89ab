/*
 * Builds the exit survey page once, from the first SurveyList broadcast that has a non-empty list.
 * A title, one SingleChoice row per entry, an input label, an input box and a closing text line
 * are stacked top to bottom inside container, with a running height that places each item under
 * the one before. Row selections arrive through SelectChoice and the free text through
 * WriteSurvey. SubmitAndQuit sends both and closes the application when the reply comes back.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using UnityEngine.UI;

public class SurveyTabel : MonoBehaviour
{
	private static SurveyTabel _instance;

	public RectTransform tran;
	public ScrollRect sr;

	public RectTransform container;

	public RectTransform Title;
	private RectTransform[] ChoiceList;
	public GameObject choiceprefab;

	public RectTransform InputLabel;
	public RectTransform InputContainer;

	public RectTransform QQ;

	private bool created = false;

	private string comments = string.Empty;
	/// <summary>
	/// messagelist, sidlist and choicelist are parallel by index: text, id and selected state of
	/// each survey option.
	/// </summary>
	private List<string> messagelist=new List<string>();
	private List<string> sidlist=new List<string>();
	private List<bool> choicelist=new List<bool>();

	public static SurveyTabel GetInstance ()
	{
		return _instance;
	}

	void Awake ()
	{
		_instance = this;
		BroadcastManager.GetInstance ().register (this.name, "SurveyList", RefreshPage);
	}

	void OnDestroy ()
	{
		BroadcastManager.GetInstance ().unregister (this.name, "SurveyList");
	}

	private void RefreshPage (JsonData data)
	{
		// created is set only after a complete build, so later broadcasts are ignored and an empty
		// list lets a later broadcast try again.
		if (!created) {
			CreatTabel (data);
		}
	}

	private void CreatTabel (JsonData data)
	{
		if (string.IsNullOrEmpty (data.ToJson ())) {
			return;
		}
		if (data ["list"].Count < 1) {
			return;
		}
		container.gameObject.SetActive (true);
		messagelist.Clear ();
		choicelist.Clear ();
		for (int i=0; i<data["list"].Count; i++) {
			messagelist.Add (data ["list"] [i] ["text"].ToString());
			sidlist.Add(data ["list"] [i] ["sid"].ToString());
			choicelist.Add (false);
		}
		container.anchorMax = Vector2.one;
		container.anchorMin = Vector2.zero;

		float height = 0;

		// The wrap width takes away the 33dp side offsets on both sides.
		float Title_width = tran.rect.width - Global.dp2px(66);


		Title.GetComponent<Text>().text = "亲，离开前能问您最后一个问题吗？（可多选）";
		Title.GetComponent<Text>().fontSize = (int)Global.dp2px (18);
		int titleline = Global.CalculateStringLines (Title.GetComponent<Text>().text, Global.dp2px(18), Title_width);
		float title_height = Global.dp2px (28);
		// The title height is 28dp plus 18dp per wrapped line, so two lines give 64dp.
		title_height = title_height + titleline * Global.dp2px (18);
		SetAnchor (Title);
		Title.offsetMax = new Vector2 (-Global.dp2px (33), 0);
		// With SetAnchor's top-stretch anchors, offsetMin.y of -h gives the item a height of h.
		// anchoredPosition y of -height puts its top edge under everything placed so far.
		Title.offsetMin = new Vector2 (Global.dp2px (33), -title_height);
		Title.anchoredPosition = new Vector2 (0, -height);
	
		height += title_height;

		int choicelen = messagelist.Count;

		float choice_width = tran.rect.width - Global.dp2px (119);

		float choice_height = Global.dp2px (22);

		ChoiceList = new RectTransform[choicelen];

		for (int i=0; i<choicelen; i++) {
			GameObject choice = Instantiate (choiceprefab) as GameObject;
			ChoiceList [i] = choice.GetComponent<RectTransform> ();
			ChoiceList [i].SetParent (container, false);
			
			SetAnchor (ChoiceList [i]);
		
			string text = messagelist [i];
			// Each row wraps at the container width minus 119dp.
			int cline = Global.CalculateStringLines (text, Global.dp2px (17), choice_width);
			// A row is 22dp plus 17dp per wrapped line, so a one-line option takes 39dp.
			float choh = choice_height + Global.dp2px (17) * cline;
			ChoiceList [i].offsetMax = new Vector2 (-Global.dp2px (45), 0);
			ChoiceList [i].offsetMin = new Vector2 (Global.dp2px (45), -choh);
			ChoiceList [i].anchoredPosition = new Vector2 (0, -height);
			height += choh;

			SingleChoice sc=ChoiceList[i].GetComponent<SingleChoice>();
			sc.SetPos();
			// The row gets its index and a reference back to this page, which is how SelectChoice
			// learns which entry to toggle.
			sc.SetShow(this,messagelist[i],i);
		}

		SetAnchor (InputLabel);
		
		InputLabel.GetComponent<Text>().text = "不吐不快：";
		InputLabel.GetComponent<Text>().fontSize = (int)Global.dp2px (18);

		float input_height = Global.dp2px(38);
	
		InputLabel.offsetMax = new Vector2 (-Global.dp2px (33), 0);
		InputLabel.offsetMin = new Vector2 (Global.dp2px (33), -input_height);
		
		InputLabel.anchoredPosition = new Vector2 (0, -height);
		height += input_height;


		// When there is room, the input box fills the leftover height minus 67dp, which is the
		// 58dp closing line plus the 9dp bottom margin. The 147dp test ensures this box is taller
		// than 80dp. Otherwise it gets a fixed 120dp.
		if(container.rect.height > Global.dp2px(147)+height){
			float h = container.rect.height-Global.dp2px(67) -height;
			SetAnchor (InputContainer);
			InputContainer.offsetMax = new Vector2 (-Global.dp2px (33), 0);
			InputContainer.offsetMin = new Vector2 (Global.dp2px (33), -h);
			
			InputContainer.anchoredPosition = new Vector2 (0, -height);
			height += h;
		}else{
			SetAnchor (InputContainer);
			InputContainer.offsetMax = new Vector2 (-Global.dp2px (33), 0);
			InputContainer.offsetMin = new Vector2 (Global.dp2px (33), -Global.dp2px(120));
			
			InputContainer.anchoredPosition = new Vector2 (0, -height);
			height += Global.dp2px(120);
		}

		SetAnchor (QQ);
		
		QQ.GetComponent<Text>().text = "QQ群：100000000恭候大驾！";
		QQ.GetComponent<Text>().fontSize = (int)Global.dp2px (18);

		float qq_height = Global.dp2px(58);
		
		QQ.offsetMax = new Vector2 (Global.dp2px (33), 0);
		QQ.offsetMin = new Vector2 (Global.dp2px (33), -qq_height);
		
		QQ.anchoredPosition = new Vector2 (0, -height);
		height += qq_height;

		height+=Global.dp2px(9);

		// If the content is taller than the visible area, container is stretched downward by the
		// overflow. offsetMin.y becomes negative, and scrolling is turned on to reach the lower
		// items.
		if (height > container.rect.height) {
			container.offsetMax = Vector2.zero;
			container.offsetMin = new Vector2 (0,container.rect.height-height);
			sr.vertical=true;
		} else {
			sr.vertical=false;
		}
		
		created = true;
	}

	/// <summary>
	/// Stretches horizontally across the parent's top edge and pivots at top centre, which the
	/// offset and position maths in CreatTabel depends on.
	/// </summary>
	private void SetAnchor(RectTransform tr){
		tr.anchorMax = Vector2.one;
		tr.anchorMin = new Vector2 (0, 1);
		tr.pivot = new Vector2 (0.5f, 1f);
	}

	public void SelectChoice(int index){
		// Toggles selection; index must lie within the built list.
		choicelist [index] = !choicelist [index];
	}

	public void WriteSurvey(string msg){
		comments = msg;
	}

	public void SubmitAndQuit(){
		JsonData json = new JsonData ();

		string selectedsid = string.Empty;
		for (int i=0; i<choicelist.Count; i++) {
			if (choicelist [i]) {
				// Each selected id is followed by a comma, so picks 3 and 7 give "3,7,". An empty
				// string means nothing was picked.
				selectedsid += sidlist [i] + ",";
			}
		}
		json ["selected"] = selectedsid;
		json ["comments"] = comments;
		json ["os"] = Global.getSystemName ();
		json ["type"] = "exit";
		json ["devicetype"] = SystemInfo.deviceModel;

		// The application exits only from quitcallback, once the submit reply arrives.
		LoginManager.GetInstance ().SubmitSurvey (json, quitcallback);

	}

	private void quitcallback(string data, long token){
		Utils.print (LogLevel.DEBUG, "SubmitSurvey: {0}", data);
		JsonData json = LitJson.JsonMapper.ToObject (data);

		Application.Quit ();
	}


}
