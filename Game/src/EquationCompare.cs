/*
 * Runs an equation-comparison quiz on a three-square grid. Two squares show equations on
 * blackboard sprites, and the third is a fixed "equal" choice. Questions are always generated
 * locally. A tap is compared with the correct square position, and its result and response time in
 * milliseconds are broadcast as "sendScoreData". A correct tap moves to the next question one
 * frame later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

[RequireComponent (typeof(CreateQuestions))]
public class EquationCompare : MonoBehaviour
{
	private GridManager gm;
	private CreateQuestions cq;
	private int answerIndex;
	private int questionIndex;
	private long startTime;
	private int responseTime;
	private bool isPK;
	public Sprite blackboard;
	public Sprite blackboard1;
	private List<string> equations = new List<string> ();
	private List<SquareManager> sqm = new List<SquareManager> ();
	private JsonData resultData = new JsonData ();
	private List<GridManagerNew.Question> questions = new List<GridManagerNew.Question> ();

	private void Awake ()
	{
		gm = GetComponentInChildren<GridManager> ();
		cq = GetComponent<CreateQuestions> ();
		isPK = string.IsNullOrEmpty (PlayerPrefs.GetString ("trainID"));
		// Always generates 100 local questions, and then forces isPK to false, so InitData takes
		// the local branch.
		questions = cq.randomQuestionsForEquationCompare (PlayerPrefs.GetInt ("diffvfortrain"), 100);
		isPK = false;
	}

	private void Start ()
	{
		gm.setGridV (3);
		// Init fills sqm, and setClickEvent and showQuestions index into it, so Init must run
		// first.
		Init (3);
		setClickEvent (3);
		//获取题目数据
		InitData ();
		//显示题目
		showQuestions ();
	}

	//加载数据
	private void InitData ()
	{
		if (isPK) {
			
		} else {
			equations.Clear ();
			// answerIndex is a square position, so a value of 2 means the "equal" square is the
			// correct tap.
			answerIndex = (int)questions [questionIndex].data3 ["answer"];
			equations.Add (questions [questionIndex].data3 ["equation1"].ToString ());
			equations.Add (questions [questionIndex].data3 ["equation2"].ToString ());
		}
	}

	//显示题目
	private void showQuestions ()
	{
		for (int i = 0; i < equations.Count; i++) {
			// Only squares 0 and 1 receive equation text; square 2 keeps the label set in Init.
			sqm [i].setText ((int)Global.dp2px (15f), equations [i]);
		}
		startTime = System.DateTime.Now.Ticks;
	}

	//点击响应
	private void OnReturnPosition (int pos)
	{
		JsonData data = new JsonData ();
		// A wrong tap changes nothing on screen.
		if (pos == answerIndex) {
			responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
			startTime = System.DateTime.Now.Ticks;
			data ["correct"] = true;
			data ["resptime"] = responseTime;
			data ["timestamp"] = Global.ComTime ();
			StartCoroutine (refreshQuestions ());
		} else {
			responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
			startTime = System.DateTime.Now.Ticks;
			data ["correct"] = false;
			data ["resptime"] = responseTime;
			data ["timestamp"] = Global.ComTime ();
		}
		// The score is broadcast for both outcomes, after the branch has filled in the data.
		BroadcastManager.GetInstance ().BroadCast ("sendScoreData", data);
	}

	//刷新题目
	IEnumerator refreshQuestions ()
	{
		int i = 0;
		while (i < 2) {
			i++;
		}
		// The next question appears one frame after the correct tap.
		yield return null;
		// After the last question the index wraps back to the first one.
		questionIndex = (questionIndex + 1) % questions.Count;
		InitData ();
		showQuestions ();
	}

	private void Init (int count)
	{
		for (int i = 0; i < count; i++) {
			sqm.Add (gm.prefabsList [i].GetComponent<SquareManager> ());
			sqm [i].setTextColor (82, 204, 215, 255);
		}
		sqm [0].setBackgroundImage (blackboard);
		sqm [1].setBackgroundImage (blackboard1);
		sqm [2].setText ((int)Global.dp2px (15f), "相 等");
		sqm [2].setBackgroundColor (61, 61, 61, 255);
	}

	//给方格设置点击事件
	private void setClickEvent (int count)
	{
		for (int i = 0; i < count; i++) {
			sqm [i].onPositionClick -= new SquareManager.PositionClickEventHandler (OnReturnPosition);
			sqm [i].onPositionClick += new SquareManager.PositionClickEventHandler (OnReturnPosition);
		}
	}
}
