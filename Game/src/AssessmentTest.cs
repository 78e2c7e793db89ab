using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 测评基类：the level's test controller. Start lets the test set itself up (SpecialSceneInit) and runs
/// StartTest, which plays the blocks (CreatQuestion, ShowQuestion, ShowSingleQuestion), uploads the
/// answers and fills the result panel; the server's answer (ResultCallback) gives the percentage of
/// testers scoring no higher. The answer buttons call Choose.
/// </summary>
public abstract class AssessmentTest : MonoBehaviour
{
	//界面节点
	public Text qtext;				//题目提示
	public Text Result;				//倒计时提示
	public GameObject GamePanel;
	public Image ProcessImg;		//进度条
	//结果界面
	public GameObject ResultPanel;
	public Text scoretext;
	public Text percentagetext;
	public Image fillimg;
	public Text avtimetext;
	public Text correctratetext;
	public Text totalnumbertext;

	/// <summary>
	/// The tester's answer, set by Choose; each test says which value means waiting.
	/// </summary>
	public int choosed;
	public float reactiontime;		//ms

	protected string AssessmentID;
	protected string Assessmentname;
	protected List<int> questionlist = new List<int>();
	protected int totalquenumber;
	protected int curquenumber;
	protected int blockindex;
	protected JsonData CurrentQuestion;
	protected JsonData CurrentAnswer;
	protected JsonData operatejson = new JsonData();
	protected List<JsonData> AnswerList = new List<JsonData>();

	protected long teststarttime;
	protected long testendtime;
	protected long durationtime;
	protected int correctnumber;
	protected int assessquenumber;
	protected float correcttime;	//ms
	protected float averagetime;	//s
	protected float correctrate;
	protected float score;
	protected float bonus;
	public float itemscore;			//每题得分（inspector）
	public float itembonus;			//连续答对的加分

	void Start()
	{
		SpecialSceneInit();
		StartCoroutine(StartTest());
	}

	public abstract JsonData CreatQuestion(int index, int mode);
	public abstract void SpecialSceneInit();
	public abstract IEnumerator StartTest();
	public abstract IEnumerator ShowQuestion(JsonData data);
	public abstract IEnumerator ShowSingleQuestion(JsonData data);

	/// <summary>
	/// An answer button's press: its answer, in the values the test waits for.
	/// </summary>
	public void Choose(int index)
	{
		choosed = index;
	}

	/// <summary>
	/// count different numbers from 0..total-1 in random order
	/// </summary>
	protected List<int> CreatRandomList(int total, int count)
	{
		return Global.CreatRandomList(total, count);
	}

	/// <summary>
	/// The same, with value at place index (taken from where it fell, or put in place of the number there).
	/// </summary>
	protected List<int> CreatRandomList(int total, int count, int index, int value)
	{
		List<int> ret = CreatRandomList(total, count);
		int at = ret.IndexOf(value);
		if (at >= 0)
		{
			ret[at] = ret[index];
		}
		ret[index] = value;
		return ret;
	}

	/// <summary>
	/// Keeps one answered trial for the block's answer record.
	/// </summary>
	protected void RecordOperate(JsonData data)
	{
		operatejson.Add(data);
	}

	/// <summary>
	/// uploadassessmentdata reply: {error, result:{percentage}}, the share (0..1) of the kept results of
	/// this test that scored no higher.
	/// </summary>
	protected void ResultCallback(string data, long token)
	{
		JsonData js = JsonMapper.ToObject(data);
		Utils.print(LogLevel.DEBUG, "UploadAssessmentData: {0}", data);
		if ((int)js["error"] == 0)
		{
			float percentage = Global.convert(js["result"]["percentage"], 0f);
			percentagetext.text = (percentage * 100).ToString("F0") + "%";
			fillimg.fillAmount = percentage;
		}
		else
		{
			PopupManager.GetInstance().PopupMessage("UploadAssessmentData", "测评数据上传失败");
		}
	}
}
