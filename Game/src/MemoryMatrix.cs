using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System;
using System.Collections;

/// <summary>
/// Runs a memory-grid round: it lights the squares of one question for showTime seconds, greys them
/// all out, then scores each click and moves to the next question after a wrong click or once every
/// lit square is found.
/// </summary>
[RequireComponent(typeof(CreateQuestions))]
public class MemoryMatrix :MonoBehaviour {
	private GridManager gm;
	private CreateQuestions cq;
	private long startTime;
	private int responseTime;
	/// <summary>
	/// When true, questions are read from the JsonData in resultData; when false, from the locally
	/// generated questions list.
	/// </summary>
	private bool isPK;
	private int row;
	private int col;
	private int questionIndex = 0; 
	/// <summary>
	/// 当前题目方块数量，也是InitData读取的data条目数
	/// </summary>
	private int squareToShow; //当前方块数量
	private int squareLeft;//当前状态下剩余方块数量
	private float showTime;
	private List<int> question = new List<int>();
	private List<GridManagerNew.Question> questions = new List<GridManagerNew.Question>();

	private JsonData resultData = new JsonData();

	void Awake(){
		gm = GetComponent<GridManager>();
		cq = GetComponent<CreateQuestions>();
		// With no stored trainID, the result data comes from GameController; otherwise from
		// TrainController, and if that is null, 100 random questions are built at the stored
		// difficulty and isPK is set false.
		isPK = string.IsNullOrEmpty(PlayerPrefs.GetString("trainID"));
		if(isPK){
			resultData = GameController.GetInstance().result;
		}else{
			resultData = TrainController.GetInstance().trainQuestions;//新的trainQuestions
			isPK = true;
			if(resultData == null){
				isPK = false;
				questions = cq.randomQuestions(PlayerPrefs.GetInt("diffvfortrain"),100);
			}
		}
	}
		
	// Use this for initialization
	void Start () {
		// InitData must run first because setGrid, setClickEvent and Init all use the row and col
		// it loads.
		InitData();
		gm.setGrid (row, col);
		setClickEvent(row *col);
		Init (row * col);
		StartCoroutine(showSquares(question));
	}

	private void InitData(){
		if(isPK){
			question.Clear();
			row = (int)resultData["questions"][questionIndex]["row"];
			col = (int)resultData["questions"][questionIndex]["col"];
			squareToShow = (int)resultData["questions"][questionIndex]["count"];
			// showtime is in milliseconds, so 1500 gives a showTime of 1.5 seconds.
			showTime = (int)resultData["questions"][questionIndex]["showtime"]/1000f;
			squareLeft = squareToShow;
			for(int i = 0; i < squareToShow; i ++){
				// Each data entry is an index into gm.prefabsList, counted from zero across the
				// row*col grid.
				question.Add((int)resultData["questions"][questionIndex]["data"][i]);
			}
		}else{
			question.Clear();
			row = questions[questionIndex].row;
			col = questions[questionIndex].col;
			squareToShow = questions[questionIndex].count;
			showTime = questions[questionIndex].showTime/1000f;
			squareLeft = squareToShow;
			for(int i = 0; i < squareToShow; i ++){
				question.Add(questions[questionIndex].data[i]);
			}
		}
	}
	//按时间 显示方块
	IEnumerator showSquares(List<int> values) {
		for (int i = 0; i< values.Count; i++) {
			// Lights each answer square blue, then holds the display for showTime before greying
			// the whole grid.
			gm.prefabsList [values[i]].GetComponent<SquareManager>().setBackgroundColor (86, 170, 255,255);
			gm.playSquareAnimation(values[i],"SquareCreate");
		}
		yield return new WaitForSeconds(showTime);	
		for (int i = 0; i< row * col; i++) {
			gm.prefabsList [i].GetComponent<SquareManager>().setSquareActive (false, true, true);
			gm.prefabsList [i].GetComponent<SquareManager>().setBackgroundColor (217, 217, 217, 255);
		}
		// Reaction time is measured from the moment the squares are hidden, not from when they
		// first appeared.
		startTime = System.DateTime.Now.Ticks;//开始思考时间
	}

	private void OnReturnPosition(int pos){//接收方块的位置
		JsonData data = new JsonData ();
		if (question.Contains(pos)) {
			// DateTime ticks are 100 ns, so dividing by 10000 gives milliseconds: 15,000,000 ticks
			// is 1500 ms.
			responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
			// Resetting here makes each later response time count from the previous click.
			startTime = System.DateTime.Now.Ticks;
			data ["correct"] = true;
			data ["resptime"] = responseTime;
			data ["timestamp"] = Global.ComTime ();
			BroadcastManager.GetInstance ().BroadCast ("sendScoreData", data);
			squareLeft --;
			gm.prefabsList[pos].GetComponent<SquareManager>().setSquareActive(false, true, false);
			gm.prefabsList[pos].GetComponent<SquareManager>().setBackgroundColor(86, 170, 255,255);
			} else {

			responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
			startTime = System.DateTime.Now.Ticks;
			data ["correct"] = false;
			data ["resptime"] = responseTime;
			data ["timestamp"] = Global.ComTime ();
			BroadcastManager.GetInstance ().BroadCast ("sendScoreData", data);
			SoundManager.GetInstance().Vibration();
			gm.playSquareAnimation(pos,"SquareShake");

			// A single wrong click ends the current question and moves straight on to the next
			// one.
			StartCoroutine (refreshSquareArray ());
			}
		// Once every answer square has been found, the grid moves on to the next question.
		if (squareLeft.Equals (0)) {
			StartCoroutine (refreshSquareArray ());
		}
	}
	//刷新方块矩阵
	private IEnumerator refreshSquareArray() {
		// The index is advanced before the bound check, so the check asks whether a next question
		// exists.
		questionIndex++;
		if(isPK){
			for (int i=0; i< row * col; i++) {
				gm.prefabsList[i].GetComponent<SquareManager>().setSquareActive(false, true, false);
			}
			// Half-second pause between one grid and the next.
			yield return new WaitForSeconds(0.5f);
			if(questionIndex < resultData["questions"].Count){
				InitData();
				gm.setGrid (row, col);
				setClickEvent(row *col);
				Init (row * col);
				StartCoroutine(showSquares(question));
			}else{
				// With no questions left, every square is deactivated and the round stops here.
				for(int i=0; i< row * col; i++){
					gm.prefabsList[i].GetComponent<SquareManager>().setSquareActive(false, false, false);
				}
			}
		}else{
			for (int i=0; i< row * col; i++) {
				gm.prefabsList[i].GetComponent<SquareManager>().setSquareActive(false, true, false);
			}
			yield return new WaitForSeconds(0.5f);
			if(questionIndex < questions.Count){
				InitData();
				gm.setGrid (row, col);
				setClickEvent(row *col);
				Init (row * col);
				StartCoroutine(showSquares(question));
			}else{
				for(int i=0; i< row * col; i++){
					gm.prefabsList[i].GetComponent<SquareManager>().setSquareActive(false, false, false);
				}
			}
		}



	}
	// 绑定方块点击事件
	void setClickEvent(int count){
		for (int i = 0; i < count; i++) {
			// The squares are reused across questions, so removing the handler before adding it
			// keeps each click from being handled twice.
			gm.prefabsList [i].GetComponent<SquareManager> ().onPositionClick -= new SquareManager.PositionClickEventHandler (this.OnReturnPosition);
			gm.prefabsList [i].GetComponent<SquareManager>().onPositionClick += new SquareManager.PositionClickEventHandler(this.OnReturnPosition);
		}
	}

	void Init(int count){
		for (int i = 0; i < count; i++) {
			// Returns every square in the new grid to the inactive grey state before the next
			// answer is shown.
			gm.prefabsList [i].GetComponent<SquareManager>().setSquareActive (false, true, false);
			gm.prefabsList [i].GetComponent<SquareManager>().setBackgroundColor (217, 217, 217, 255);
		}
	}
}
