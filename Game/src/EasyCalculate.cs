/*
 * Runs a four-option arithmetic quiz on a grid of squares: an expression is shown as text, and its
 * candidate answers are shown on the first four squares. Awake chooses where questions come from.
 * They come from a JSON result held by a game or training controller, or from 100 locally
 * generated questions when the training controller holds none. Start wires the square clicks, then
 * loads and shows question 0. Each tap is scored, and its response time is broadcast as
 * "sendScoreData". A correct tap fades to the next question. A wrong tap shakes the square and
 * keeps the same question.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine.UI;

[RequireComponent (typeof(CreateQuestions))]
public class EasyCalculate : MonoBehaviour
{
	/// <summary>
	/// Serves as both the fade duration and the coroutine wait, so the next question is loaded just
	/// as the dimming fade ends.
	/// </summary>
	private const float FADETIME = 0.1f;
	private GridManager gm;
	private CreateQuestions cq;
	private List<int> answers = new List<int> ();
	private string question;
	public Text questionText;
	private int answer;
	private int questionIndex;
	private long startTime;
	private int responseTime;
	private bool isPK;
	private JsonData resultData = new JsonData ();
	private List<GridManagerNew.Question> questions = new List<GridManagerNew.Question> ();

	private void Awake ()
	{
		gm = GetComponentInChildren<GridManager> ();
		cq = GetComponent<CreateQuestions> ();
		questionText.fontSize = (int)Global.dp2px (35f);
		// isPK ends up true whenever questions are read from resultData JSON. It is true for an
		// empty trainID, and also in training when the controller supplies data. It is false only
		// for locally generated questions.
		isPK = string.IsNullOrEmpty (PlayerPrefs.GetString ("trainID"));
		if (isPK) {
			resultData = GameController.GetInstance ().result;
		} else {
			resultData = TrainController.GetInstance ().trainQuestions;
			isPK = true;
			if (resultData == null) {
				isPK = false;
				// Builds 100 questions at the difficulty stored in the "diffvfortrain" preference.
				questions = cq.randomQuestionsForEasyCalculate (PlayerPrefs.GetInt ("diffvfortrain"), 100);
			}
		}
	}

	private void Start ()
	{
		gm.setGridV (4);
		// Runs after setGridV so that prefabsList already holds the four squares being wired.
		setClickEvent (4);
		//获取题目数据
		InitData ();
		//显示题目
		showQuestions ();
	}
	//加载数据
	private void InitData ()
	{
		if (isPK) {
			answers.Clear ();
			// Expects each JSON question to carry data.express, an integer data.answer and an
			// integer array data.options, read at the current questionIndex.
			question = resultData ["questions"] [questionIndex] ["data"] ["express"].ToString ();
			answer = (int)resultData ["questions"] [questionIndex] ["data"] ["answer"];
			for (int i = 0; i < resultData ["questions"] [questionIndex] ["data"] ["options"].Count; i++) {
				answers.Add ((int)resultData ["questions"] [questionIndex] ["data"] ["options"] [i]);
			}
		} else {
			answers.Clear ();
			question = questions [questionIndex].data3 ["eqution"].ToString ();
			answer = (int)questions [questionIndex].data3 ["answer"];
			for (int i = 0; i < questions [questionIndex].data3 ["data"].Count; i++) {
				answers.Add ((int)questions [questionIndex].data3 ["data"] [i]);
			}
		}
	}

	//显示题目
	private void showQuestions ()
	{
		questionText.text = question;
		// Restores full opacity after refreshQuestion dimmed the text to 0.2.
		questionText.CrossFadeAlpha (1, FADETIME, false);
		for (int i = 0; i < answers.Count; i++) {
			gm.prefabsList [i].GetComponent<SquareManager> ().setText((int)Global.dp2px(15f),answers [i].ToString ());
			gm.prefabsList [i].GetComponent<SquareManager> ().setBackgroundImage ("Images/1011/bianli00");
			gm.prefabsList [i].GetComponent<SquareManager> ().setSquareImageType (Image.Type.Simple, true);
		}
		// The timer starts only once the question is on screen, so the fade wait is not counted in
		// the response time.
		startTime = System.DateTime.Now.Ticks;
	}

	//当点击方格的位置信息
	private void OnReturnPosition (int pos)
	{
		JsonData data = new JsonData ();
		if (answers [pos].Equals (answer)) {
			// A tick is 100 ns, so dividing by 10000 gives milliseconds; 15,000,000 ticks becomes
			// 1500.
			responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
			startTime = System.DateTime.Now.Ticks;
			data ["correct"] = true;
			data ["resptime"] = responseTime;
			data ["timestamp"] = Global.ComTime ();
			BroadcastManager.GetInstance ().BroadCast ("sendScoreData", data);
			StartCoroutine (refreshQuestion ());
		} else {
			// The timer restarts on a wrong tap, so a retry on the same question is timed from
			// this tap.
			responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
			startTime = System.DateTime.Now.Ticks;
			data ["correct"] = false;
			data ["resptime"] = responseTime;
			data ["timestamp"] = Global.ComTime ();
			BroadcastManager.GetInstance ().BroadCast ("sendScoreData", data);
			SoundManager.GetInstance ().Vibration ();
			gm.playSquareAnimation (pos, "SquareShake");
		}
	}

	IEnumerator refreshQuestion ()
	{
		// Past the last question, the text is cleared and the option squares are hidden instead of
		// loading more.
		questionIndex++;
		if (isPK) {
			if (questionIndex < resultData ["questions"].Count) {
				questionText.CrossFadeAlpha (0.2f, FADETIME, false);
				yield return new WaitForSeconds (FADETIME);
				//获取题目数据
				InitData ();
				//显示题目
				showQuestions ();
			} else {
				//题目答完后
				questionText.text = string.Empty;
				for (int i = 0; i < answers.Count; i++) {
					gm.prefabsList [i].GetComponent<SquareManager> ().setSquareActive (false, true, false);
				}
			}
		} else {
			if (questionIndex < questions.Count) {
				questionText.CrossFadeAlpha (0.2f, FADETIME, false);
				yield return new WaitForSeconds (FADETIME);
				//获取题目数据
				InitData ();
				//显示题目
				showQuestions ();
			} else {
				//题目答完后
				questionText.text = string.Empty;
				for (int i = 0; i < answers.Count; i++) {
					gm.prefabsList [i].GetComponent<SquareManager> ().setSquareActive (false, true, false);
				}
			}
		}
	}

	//为方格设置时间
	void setClickEvent (int count)
	{
		for (int i = 0; i < count; i++) {
			// Removing the handler before adding it keeps exactly one subscription per square,
			// even if this runs again.
			gm.prefabsList [i].GetComponent<SquareManager> ().onPositionClick -= new SquareManager.PositionClickEventHandler (OnReturnPosition);
			gm.prefabsList [i].GetComponent<SquareManager> ().onPositionClick += new SquareManager.PositionClickEventHandler (OnReturnPosition);
			gm.prefabsList [i].GetComponent<SquareManager> ().setTextColor (86, 170, 255, 255);
		}
	}
}
