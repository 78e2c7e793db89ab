/*
 * Runs a find-the-unique-symbol round in which each question is a set of symbols placed on a 5x5
 * grid. Questions come either from JsonData (the PK result or the training set) or from 100
 * locally generated questions. InitData copies the current question into parallel lists and grows
 * a pool of Symbols objects. showQuestions applies the lists to the pool and opens clicks after
 * the pop animation. onReturnPosition times each tap, broadcasts it as score data, and advances
 * only when the tapped symbol is unique.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System;

public class UniqueSymbols : MonoBehaviour {
	public GameObject symbolPrefab;
	private RectTransform rec;
	private int totalSymbols;
	private int lastTotalSymbols;
	private float posDelta;
	private bool canClick;
	private long startTime;
	private int responseTime;
	private List<Symbols> sbs = new List<Symbols>();
	private List<string> spriteS = new List<string>();
	private List<bool> isUniqueS = new List<bool>();
	private List<int> posS = new List<int>();

	private float POP_ANIMATION_TIME = 0.2f;
	private float SHAKE_ANIMATION_TIME = 0.2f;

	JsonData resultData = new JsonData();
	private bool isPK;
	private int questionIndex;
	List<GridManagerNew.Question> questions = new List<GridManagerNew.Question>();
	private CreateQuestions cq;

	void Awake(){
		cq = GetComponent<CreateQuestions> ();
		rec = GetComponent<RectTransform> ();
		// An empty trainID selects the PK result. Otherwise training JsonData is used if present,
		// and only when it is null does isPK become false and questions get generated locally at
		// the stored difficulty.
		isPK = string.IsNullOrEmpty (PlayerPrefs.GetString ("trainID"));

		if(isPK){
			resultData = GameController.GetInstance().result;
		}else{
			resultData = TrainController.GetInstance().trainQuestions;
			isPK = true;
			if(resultData == null){
				isPK = false;
				questions = cq.randomQuestionsForUniqueSymbols(PlayerPrefs.GetInt("diffvfortrain"),100);
			}
		}
	}

	// Use this for initialization
	void Start () {
		Init ();
		InitData ();
		StartCoroutine (showQuestions ());
	}

	private void Init(){
		// Grid spacing follows screen width: a 1080-pixel-wide screen gives 216, so the grid spans
		// ±432 around the centre.
		posDelta = Screen.width * 0.2f;
	}

	void InitData(){
		spriteS.Clear ();
		isUniqueS.Clear ();
		posS.Clear ();

		if(isPK){
			totalSymbols = resultData ["questions"] [questionIndex].Count;
			// The pool only grows, with lastTotalSymbols as its size: going from 9 to 12 symbols
			// instantiates 3 more, and a later 6-symbol question reuses the pool without creating
			// any. Each new symbol's click is wired to onReturnPosition once.
			if (lastTotalSymbols < totalSymbols) {
				for (int i = 0; i < totalSymbols - lastTotalSymbols; i++) {
					GameObject sbObj = Instantiate (symbolPrefab);
					Symbols sb = sbObj.GetComponent<Symbols> ();
					sbObj.transform.SetParent (rec, false);
					sb.onClickEvent += onReturnPosition;
					sbs.Add (sb);
				}
				lastTotalSymbols = totalSymbols;
			}

			// spriteS, isUniqueS and posS stay index-aligned with the first totalSymbols pooled
			// symbols.
			for (int i = 0; i < totalSymbols; i++) {
				spriteS.Add (resultData ["questions"] [questionIndex] [i] ["symbol"].ToString ());
				isUniqueS.Add ((bool)resultData ["questions"] [questionIndex] [i] ["isUnique"]);
				posS.Add ((int)resultData ["questions"] [questionIndex] [i] ["pos"]);
			}
		}else{
			totalSymbols = questions [questionIndex].data3.Count;
			if (lastTotalSymbols < totalSymbols) {
				for (int i = 0; i < totalSymbols - lastTotalSymbols; i++) {
					GameObject sbObj = Instantiate (symbolPrefab);
					Symbols sb = sbObj.GetComponent<Symbols> ();
					sbObj.transform.SetParent (rec, false);
					sb.onClickEvent += onReturnPosition;
					sbs.Add (sb);
				}
				lastTotalSymbols = totalSymbols;
			}

			for (int i = 0; i < totalSymbols; i++) {
				spriteS.Add (questions [questionIndex].data3 [i] ["symbol"].ToString ());
				isUniqueS.Add ((bool)questions [questionIndex].data3 [i] ["isUnique"]);
				posS.Add ((int)questions [questionIndex].data3 [i] ["pos"]);
			}
		}
	}	
	
	IEnumerator showQuestions(){

		for (int i = 0; i < totalSymbols; i++) {
			// Only the first totalSymbols pooled objects are refreshed; any beyond that are
			// deactivated below.
			sbs [i].gameObject.SetActive (true);
			sbs [i].Sprite = Global.LoadSprite ("Images/1027/symbols" + spriteS [i]);
			sbs [i].isUnique = isUniqueS [i];
			sbs [i].Position = setPosition (posS [i]);
			sbs [i].Index = i;
			sbs [i].popOut ();
		}
		for (int i = totalSymbols; i < sbs.Count; i++) {
			sbs [i].gameObject.SetActive (false);
		}

		// Clicks stay disabled and the timer unstarted until the pop-out animation has had
		// POP_ANIMATION_TIME to play.
		yield return new WaitForSeconds (POP_ANIMATION_TIME);
		canClick = true;
		startTime = DateTime.Now.Ticks;
	}

	void onReturnPosition(bool isUnique,int index){
		if (canClick) {
			JsonData jd = new JsonData ();
			if (isUnique) {
				// Ticks are 100 ns, so dividing by 10000 gives milliseconds: 1.5 s is 15,000,000
				// ticks, recorded as 1500.
				responseTime = (int)((DateTime.Now.Ticks - startTime)/10000);
				jd ["correct"] = true;
				jd ["resptime"] = responseTime;
				jd ["timestamp"] = Global.ComTime ();
				BroadcastManager.GetInstance ().BroadCast ("sendScoreData", jd);
				StartCoroutine (refreshQuestions ());
			} else {
				responseTime = (int)((DateTime.Now.Ticks - startTime)/10000);
				// Restarting the clock on a miss makes the next response time count from this
				// wrong tap, not from when the question appeared.
				startTime = DateTime.Now.Ticks;
				jd ["correct"] = false;
				jd ["resptime"] = responseTime;
				jd ["timestamp"] = Global.ComTime ();
				BroadcastManager.GetInstance ().BroadCast ("sendScoreData", jd);
				SoundManager.GetInstance ().Vibration ();
				sbs [index].shake ();
				// Clicks are blocked for SHAKE_ANIMATION_TIME while the shake plays.
				StartCoroutine (setCanClick());
			}
		}
	}

	IEnumerator refreshQuestions(){
		// Clicks are disabled before advancing. showQuestions re-enables them, but after the last
		// question they stay off and the shown symbols' images are hidden.
		canClick = false;
		questionIndex++;
		if (isPK) {
			if (questionIndex < resultData["questions"].Count) {
				InitData ();
				StartCoroutine (showQuestions ());
			} else {
				for(int i = 0;i < totalSymbols;i++){
					sbs[i].ImageEnabled = false;
				}
			}
		} else {
			if (questionIndex < questions.Count) {
				InitData ();
				StartCoroutine (showQuestions ());
			} else {
				for(int i = 0;i < totalSymbols;i++){
					sbs[i].ImageEnabled = false;
				}
			}
		}
		yield return null;
	}

	IEnumerator setCanClick(){
		canClick = false;
		yield return new WaitForSeconds (SHAKE_ANIMATION_TIME);
		canClick = true;
	}

	/// <summary>
	/// Maps a cell index from 0 to 24 on a 5x5 grid, row-major from the top-left, to a position
	/// with spacing posDelta. Column index%5 gives x from -2 to +2 steps and row index/5 gives y
	/// from +2 to -2 steps, so index 7 gives (0, posDelta). Indices outside 0 to 24 land at the
	/// origin.
	/// </summary>
	private Vector3 setPosition(int index){
		Vector3 pos = Vector3.zero;
		switch (index) {
		case 0:
			pos = new Vector3 (-1 * posDelta * 2, 1 * posDelta * 2);
			break;
		case 1:
			pos = new Vector3 (-1 * posDelta * 1, 1 * posDelta * 2);
			break;
		case 2:
			pos = new Vector3 (-1 * posDelta * 0, 1 * posDelta * 2);
			break;
		case 3:
			pos = new Vector3 (1 * posDelta * 1, 1 * posDelta * 2);
			break;
		case 4:
			pos = new Vector3 (1 * posDelta * 2, 1 * posDelta * 2);
			break;
		case 5:
			pos = new Vector3 (-1 * posDelta * 2, 1 * posDelta * 1);
			break;
		case 6:
			pos = new Vector3 (-1 * posDelta * 1, 1 * posDelta * 1);
			break;
		case 7:
			pos = new Vector3 (-1 * posDelta * 0, 1 * posDelta * 1);
			break;
		case 8:
			pos = new Vector3 (1 * posDelta * 1, 1 * posDelta * 1);
			break;
		case 9:
			pos = new Vector3 (1 * posDelta * 2, 1 * posDelta * 1);
			break;
		case 10:
			pos = new Vector3 (-1 * posDelta * 2, 1 * posDelta * 0);
			break;
		case 11:
			pos = new Vector3 (-1 * posDelta * 1, 1 * posDelta * 0);
			break;
		case 12:
			pos = new Vector3 (-1 * posDelta * 0, 1 * posDelta * 0);
			break;
		case 13:
			pos = new Vector3 (1 * posDelta * 1, 1 * posDelta * 0);
			break;
		case 14:
			pos = new Vector3 (1 * posDelta * 2, 1 * posDelta * 0);
			break;
		case 15:
			pos = new Vector3 (-1 * posDelta * 2, -1 * posDelta * 1);
			break;
		case 16:
			pos = new Vector3 (-1 * posDelta * 1, -1 * posDelta * 1);
			break;
		case 17:
			pos = new Vector3 (-1 * posDelta * 0, -1 * posDelta * 1);
			break;
		case 18:
			pos = new Vector3 (1 * posDelta * 1, -1 * posDelta * 1);
			break;
		case 19:
			pos = new Vector3 (1 * posDelta * 2, -1 * posDelta * 1);
			break;
		case 20:
			pos = new Vector3 (-1 * posDelta * 2, -1 * posDelta * 2);
			break;
		case 21:
			pos = new Vector3 (-1 * posDelta * 1, -1 * posDelta * 2);
			break;
		case 22:
			pos = new Vector3 (-1 * posDelta * 0, -1 * posDelta * 2);
			break;
		case 23:
			pos = new Vector3 (1 * posDelta * 1, -1 * posDelta * 2);
			break;
		case 24:
			pos = new Vector3 (1 * posDelta * 2, -1 * posDelta * 2);
			break;
		}
		return pos;
	}
}
