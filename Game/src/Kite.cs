/*
 * Runs a kite direction reaction game on a UI panel: nine kites are scattered over three rows and
 * all show the same question, made of a colour, a pointing direction and a moving direction.
 * Questions come either from a JSON result object or from a locally generated list. InitData
 * decodes the current question into the colour and direction enums that the four flick handlers
 * compare against. Each flick broadcasts a score record with correctness and reaction time; a
 * correct flick advances questionIndex through refreshQuestions, and a wrong one vibrates and
 * shakes the kites. When the questions run out, the kites are hidden and flick input is detached.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System;
using Random = UnityEngine.Random;

/// <summary>
/// Awake reads the CreateQuestions component without a check, and this attribute keeps that
/// component present on the object.
/// </summary>
[RequireComponent(typeof(CreateQuestions))]
public class Kite : MonoBehaviour {

	CreateQuestions cq;
	InputGesture inputGesture;

	//列表，存放放风筝的位置
	public List<RectTransform> kites = new List<RectTransform>();

	/// <summary>
	/// Filled by Init in the same order as kites, so kiteController[i] always drives kites[i].
	/// </summary>
	List<KiteController> kiteController = new List<KiteController>();
	/// <summary>
	/// Holds DateTime ticks and is set when a question is shown and again after every flick, so
	/// each reaction time runs from the later of the two.
	/// </summary>
	long startTime;//开始时间
	int responseTime;//反应时间
	/// <summary>
	/// One object is reused for every flick, and its three fields are overwritten before each
	/// broadcast.
	/// </summary>
	JsonData scoreData = new JsonData();//要发送的数据

	/// <summary>
	/// True means questions are read from resultData["questions"]; false means they come from the
	/// generated questions list.
	/// </summary>
	bool isPK;
	JsonData resultData = new JsonData();//要给小朋友显示的数据
	List<GridManagerNew.Question> questions = new List<GridManagerNew.Question>();
	//单个题的数据
	int color, pointDirection, moveDirection;
	int questionIndex;//当前做的题的index

	//从数据库读到的颜色
	KiteColor kiteColor = KiteColor.Unknown;
	//从数据库读到的指向
	KitePoint kitePoint = KitePoint.Unknown;
	//从数据库读到的动向
	KiteDirection kiteDir = KiteDirection.Unknown;
	RectTransform rec;

	void Awake() {
		cq = GetComponent<CreateQuestions>();
		rec = GetComponent<RectTransform>();
		inputGesture = GetComponent<InputGesture>();
		inputGesture.OnFlickUp += OnFlickUp;
		inputGesture.OnFlickDown += OnFlickDown;
		inputGesture.OnFlickLeft += OnFlickLeft;
		inputGesture.OnFlickRight += OnFlickRight;
		// An empty or missing trainID selects the game result data. Otherwise the training
		// questions are tried first, and only if they are null does the code generate a local list
		// instead.
		isPK = string.IsNullOrEmpty(PlayerPrefs.GetString("trainID"));
		if(isPK)
			resultData = GameController.GetInstance().result;
		else{
			resultData = TrainController.GetInstance().trainQuestions;
			isPK = true;
			if(resultData == null){
				isPK = false;
				// The first argument is the stored training difficulty. Once all 100 generated
				// questions are answered, refreshQuestions ends the round.
				questions = cq.randomQuestionsForKite(PlayerPrefs.GetInt("diffvfortrain"),100);//100道题一个循环
			}
		}
	}

	void OnDestroy() {
		inputGesture.OnFlickUp -= OnFlickUp;
		inputGesture.OnFlickDown -= OnFlickDown;
		inputGesture.OnFlickLeft -= OnFlickLeft;
		inputGesture.OnFlickRight -= OnFlickRight;
	}

	void Start() {
		Init();//初始化
		InitPos();//初始化坐标位置
		InitData();//初始化一道题的数据
		StartCoroutine(showQuestions());
	}

	/// <summary>
	/// Every entry of kites must carry a KiteController, and the panel rect passed in bounds each
	/// kite's movement.
	/// </summary>
	void Init() {
		for(int i = 0; i < kites.Count; i++) {
			kiteController.Add(kites[i].GetComponent<KiteController>());//拿到每个位置的控制器，用于设置内容和运动
			kiteController[i].setParentTransform(rec);//设置每个风筝的活动范围
		}
	}

	void InitPos() {//设置上、中、下三行风筝的左、中、右三个位置
		// Indices 0 to 8 are used directly, so kites needs at least nine entries. Each x is a
		// random fraction of the width in the column bands [-1,-0.167], [-0.167,0.167] and
		// [0.167,1]; for example, width 600 puts kites[0] between -600 and about -100. This row's
		// y lies between -0.75 and -0.25 times the height.
		kites[0].anchoredPosition = new Vector2(Random.Range(-1.0f, -0.167f) * rec.rect.width, Random.Range(-0.75f, -0.25f) * rec.rect.height);
		kites[1].anchoredPosition = new Vector2(Random.Range(-0.167f, 0.167f) * rec.rect.width, Random.Range(-0.75f, -0.25f) * rec.rect.height);
		kites[2].anchoredPosition = new Vector2(Random.Range(0.167f, 1f) * rec.rect.width, Random.Range(-0.75f, -0.25f) * rec.rect.height);

		// Second row, with y between -0.25 and 0 times the height.
		kites[3].anchoredPosition = new Vector2(Random.Range(-1.0f, -0.167f) * rec.rect.width, Random.Range(-0.25f, 0f) * rec.rect.height);
		kites[4].anchoredPosition = new Vector2(Random.Range(-0.167f, 0.167f) * rec.rect.width, Random.Range(-0.25f, 0f) * rec.rect.height);
		kites[5].anchoredPosition = new Vector2(Random.Range(0.167f, 1f) * rec.rect.width, Random.Range(-0.25f, 0f) * rec.rect.height);

		// Third row, with y between 0 and 0.25 times the height, so the rows stack upward.
		kites[6].anchoredPosition = new Vector2(Random.Range(-1.0f, -0.167f) * rec.rect.width, Random.Range(0f, 0.25f) * rec.rect.height);
		kites[7].anchoredPosition = new Vector2(Random.Range(-0.167f, 0.167f) * rec.rect.width, Random.Range(0f, 0.25f) * rec.rect.height);
		kites[8].anchoredPosition = new Vector2(Random.Range(0.167f, 1f) * rec.rect.width, Random.Range(0f, 0.25f) * rec.rect.height);
	}

	//根据数据显示颜色和指向  0蓝1橙
	void InitData() {
		if(isPK){
			// Both sources supply the same three integer fields per question: color, point and
			// direction.
			color = (int)resultData["questions"][questionIndex]["color"];
			pointDirection = (int)resultData["questions"][questionIndex]["point"];
			moveDirection = (int)resultData["questions"][questionIndex]["direction"];
		}else{
			color = (int)questions[questionIndex].data3["color"];
			pointDirection = (int)questions[questionIndex].data3["point"];
			moveDirection = (int)questions[questionIndex].data3["direction"];
		}
		// The enums are reset first, so a code outside 1 to 4 leaves the relevant one at Unknown,
		// and then no flick counts as correct.
		kiteColor = KiteColor.Unknown;
		kitePoint = KitePoint.Unknown;
		kiteDir = KiteDirection.Unknown;
		// Colour 0 is blue and is answered by where the kite points. Any other colour value is
		// orange and is answered by where the kites move. The codes map 1 up, 2 right, 3 down and
		// 4 left.
		if(color == 0) {
			kiteColor = KiteColor.Blue;
			switch(pointDirection) {
			case 1:
				kitePoint = KitePoint.Up;
				break;
			case 2:
				kitePoint = KitePoint.Right;
				break;
			case 3:
				kitePoint = KitePoint.Down;
				break;
			case 4:
				kitePoint = KitePoint.Left;
				break;
			default:
				break;
			}
		}else {
			kiteColor = KiteColor.Orange;
			switch(moveDirection) {
			case 1:
				kiteDir = KiteDirection.Up;
				break;
			case 2:
				kiteDir = KiteDirection.Right;
				break;
			case 3:
				kiteDir = KiteDirection.Down;
				break;
			case 4:
				kiteDir = KiteDirection.Left;
				break;
			default:
				break;
			}
		}
	}

	IEnumerator showQuestions() {
		// Waits one frame before giving every kite its motion and info. startTime is set after
		// that, so reaction time starts once the question is on screen.
		yield return  null;
		for(int i = 0; i < kites.Count; i++) {
			kiteController[i].swim(moveDirection);
			kiteController[i].setInfo(color,pointDirection);
		}
		startTime = DateTime.Now.Ticks;
	}

	IEnumerator refreshQuestions() {
		yield return  null;
		// The index is raised before the bound check, so after the last question it equals the
		// count and ends the round.
		questionIndex++;
		if(isPK){
			if(questionIndex<resultData["questions"].Count) {
				InitData();
				StartCoroutine(showQuestions());
			}else {
				// End of round: every kite is hidden and the flick handlers are removed, so later
				// flicks send no score data.
				for(int i = 0; i < kites.Count; i++) {
					kites[i].gameObject.SetActive(false);
					inputGesture.OnFlickUp -= OnFlickUp;
					inputGesture.OnFlickDown -= OnFlickDown;
					inputGesture.OnFlickLeft -= OnFlickLeft;
					inputGesture.OnFlickRight -= OnFlickRight;
				}
			}
		}else
			if(questionIndex<questions.Count){
				InitData();
				StartCoroutine(showQuestions());
			}else {
				for(int i = 0; i < kites.Count; i++) {
					kites[i].gameObject.SetActive(false);
					inputGesture.OnFlickUp -= OnFlickUp;
					inputGesture.OnFlickDown -= OnFlickDown;
					inputGesture.OnFlickLeft -= OnFlickLeft;
					inputGesture.OnFlickRight -= OnFlickRight;
				}
			}
	}

	/// <summary>
	/// Called on a wrong answer to shake every kite.
	/// </summary>
	void shakeKite() {
		for(int i = 0; i < kiteController.Count; i++) {
			kiteController[i].shakeKite();
		}
	}

	//向上滑
	void OnFlickUp() {
		// Correct when a blue kite points up or an orange kite moves up; the other three handlers
		// differ only in direction.
		if((kiteColor == KiteColor.Blue && kitePoint == KitePoint.Up) || (kiteColor == KiteColor.Orange && kiteDir == KiteDirection.Up)) {
			//计算反应时间，单位是毫秒
			responseTime = (int)((DateTime.Now.Ticks - startTime) / 10000L);
			// Ticks are 100-nanosecond units, so 15,000,000 elapsed ticks give 1500 ms. Restarting
			// the clock here means the next flick is timed from this one, even when a wrong answer
			// keeps the same question.
			startTime = DateTime.Now.Ticks;
			scoreData["correct"] = (bool)true;
			scoreData["resptime"] = (int)responseTime;
			scoreData["timestamp"] = Global.ComTime();
			BroadcastManager.GetInstance().BroadCast("sendScoreData",scoreData);
			// Only a correct answer moves to the next question.
			StartCoroutine(refreshQuestions());
		}else {
			//计算反应时间，单位是毫秒
			responseTime = (int)((DateTime.Now.Ticks - startTime) / 10000L);
			startTime = DateTime.Now.Ticks;
			scoreData["correct"] = (bool)false;
			scoreData["resptime"] = (int)responseTime;
			scoreData["timestamp"] = Global.ComTime();
			BroadcastManager.GetInstance().BroadCast("sendScoreData",scoreData);
			// A wrong answer triggers vibration and a shake, and the question stays unchanged.
			SoundManager.GetInstance().Vibration();
			shakeKite();
		}
	}

	void OnFlickDown() {
		// Correct when a blue kite points down or an orange kite moves down.
		if((kiteColor == KiteColor.Blue && kitePoint == KitePoint.Down) || (kiteColor == KiteColor.Orange && kiteDir == KiteDirection.Down)) {
			//计算反应时间，单位是毫秒
			responseTime = (int)((DateTime.Now.Ticks - startTime) / 10000L);
			startTime = DateTime.Now.Ticks;
			scoreData["correct"] = (bool)true;
			scoreData["resptime"] = (int)responseTime;
			scoreData["timestamp"] = Global.ComTime();
			BroadcastManager.GetInstance().BroadCast("sendScoreData",scoreData);
			StartCoroutine(refreshQuestions());
		}else {
			//计算反应时间，单位是毫秒
			responseTime = (int)((DateTime.Now.Ticks - startTime) / 10000L);
			startTime = DateTime.Now.Ticks;
			scoreData["correct"] = (bool)false;
			scoreData["resptime"] = (int)responseTime;
			scoreData["timestamp"] = Global.ComTime();
			BroadcastManager.GetInstance().BroadCast("sendScoreData",scoreData);
			SoundManager.GetInstance().Vibration();
			shakeKite();
		}
	}

	void OnFlickLeft() {
		// Correct when a blue kite points left or an orange kite moves left.
		if((kiteColor == KiteColor.Blue && kitePoint == KitePoint.Left) || (kiteColor == KiteColor.Orange && kiteDir == KiteDirection.Left)) {
			//计算反应时间，单位是毫秒
			responseTime = (int)((DateTime.Now.Ticks - startTime) / 10000L);
			startTime = DateTime.Now.Ticks;
			scoreData["correct"] = (bool)true;
			scoreData["resptime"] = (int)responseTime;
			scoreData["timestamp"] = Global.ComTime();
			BroadcastManager.GetInstance().BroadCast("sendScoreData",scoreData);
			StartCoroutine(refreshQuestions());
		}else {
			//计算反应时间，单位是毫秒
			responseTime = (int)((DateTime.Now.Ticks - startTime) / 10000L);
			startTime = DateTime.Now.Ticks;
			scoreData["correct"] = (bool)false;
			scoreData["resptime"] = (int)responseTime;
			scoreData["timestamp"] = Global.ComTime();
			BroadcastManager.GetInstance().BroadCast("sendScoreData",scoreData);
			SoundManager.GetInstance().Vibration();
			shakeKite();
		}
	}

	void OnFlickRight() {
		// Correct when a blue kite points right or an orange kite moves right.
		if((kiteColor == KiteColor.Blue && kitePoint == KitePoint.Right) || (kiteColor == KiteColor.Orange && kiteDir == KiteDirection.Right)) {
			//计算反应时间，单位是毫秒
			responseTime = (int)((DateTime.Now.Ticks - startTime) / 10000L);
			startTime = DateTime.Now.Ticks;
			scoreData["correct"] = (bool)true;
			scoreData["resptime"] = (int)responseTime;
			scoreData["timestamp"] = Global.ComTime();
			BroadcastManager.GetInstance().BroadCast("sendScoreData",scoreData);
			StartCoroutine(refreshQuestions());
		}else {
			//计算反应时间，单位是毫秒
			responseTime = (int)((DateTime.Now.Ticks - startTime) / 10000L);
			startTime = DateTime.Now.Ticks;
			scoreData["correct"] = (bool)false;
			scoreData["resptime"] = (int)responseTime;
			scoreData["timestamp"] = Global.ComTime();
			BroadcastManager.GetInstance().BroadCast("sendScoreData",scoreData);
			SoundManager.GetInstance().Vibration();
			shakeKite();
		}
	}
	//颜色
	enum KiteColor {
		/// <summary>
		/// These values are only compared with ==, so member order does not matter; Unknown marks a
		/// value that was not decoded.
		/// </summary>
		Blue,
		Orange,
		Unknown
	}
	//移动的方向
	enum KiteDirection {
		/// <summary>
		/// This member order differs from the data codes (1 up, 2 right, 3 down, 4 left); the
		/// switches in InitData do the translation, so neither ordering depends on the other.
		/// </summary>
		Up,
		Left,
		Down,
		Right,
		Unknown
	}
	//指着的方向
	enum KitePoint {
		Up,
		Left,
		Down,
		Right,
		Unknown
	}
}
