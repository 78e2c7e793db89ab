/*
 * Runs a two-button yes/no quiz about a girl's and a boy's face images. Each question picks
 * sprites, positions and a type, from JSON controller data or from 100 local questions. Type 0
 * fills the first image pair, and type 1 fills the second pair at indices plus two. The other pair
 * shows a default sprite. A text hint appears or disappears depending on the run of consecutive
 * correct or wrong answers. Taps are gated by canClick, which is true only after each question's
 * animation delay. Every tap, right or wrong, is broadcast as "sendScoreData" and then advances to
 * the next question.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

[RequireComponent (typeof(CreateQuestions))]
public class HappyGlasses : MonoBehaviour
{
	/// <summary>
	/// anitime is the pause after a question is shown before taps are accepted; wrongFlashTime is
	/// an extra pause after a wrong tap.
	/// </summary>
	private const float anitime = 0.5f;
	private const float wrongFlashTime = 0.5f;
	public List<Image> images = new List<Image> ();
	public List<Text> texts = new List<Text> ();
	public List<Sprite> girls = new List<Sprite> ();
	public List<Sprite> boys = new List<Sprite> ();
	public List<Button> buttons = new List<Button> ();
	public Image heart;
	//图片动画（左右两个五官同时动画，防止左右有视觉差）
	public Animation frameani1;
	public Animation frameani2;
	public Animation frameani3;
	public Animation frameani4;
	private Animation shakeani;
	private long startTime;
	private int responseTime;
	private bool isPK;
	private int type;
	private int answer;
	private int index1;
	private int index2;
	private int girlIndex;
	private int boyIndex;
	/// <summary>
	/// The hint is shown from the first question until a streak of three correct answers turns it
	/// off.
	/// </summary>
	private bool isShowHint = true;
	private int questionIndex;
	private int heartindex;
	private int correctIndex;
	private int wrongIndex;
	private bool canClick;
	private CreateQuestions cq;
	private JsonData resultData = new JsonData ();
	private List<GridManagerNew.Question> questions = new List<GridManagerNew.Question> ();

	private void Awake ()
	{
		cq = GetComponent<CreateQuestions> ();
		// Picks the question source the same way as EasyCalculate: isPK ends up true only when
		// questions are read from resultData JSON.
		isPK = string.IsNullOrEmpty (PlayerPrefs.GetString ("trainID"));
		if (isPK) {
			resultData = GameController.GetInstance ().result;
		} else {
			resultData = TrainController.GetInstance ().trainQuestions;
			isPK = true;
			if (resultData == null) {
				isPK = false;
				questions = cq.randomQuestionsForHappyGlasses (100);
			}
		}
		// Only the first two buttons are wired, and each Kuang reports its own index, 0 or 1, as
		// the tapped position.
		for (int i = 0; i < 2; i++) {
			buttons [i].GetComponent<Kuang> ().onPositionClick += OnReturnPosition;
			buttons [i].GetComponent<Kuang> ().setIndex (i);
			buttons [i].GetComponentInChildren<Text> ().fontSize = (int)Global.dp2px (20f);
			texts [i].fontSize = (int)Global.dp2px (20f);
		}
	}

	private void Start ()
	{
		InitData ();
		StartCoroutine (showQuestions ());
	}

	private void InitData ()
	{
		if (isPK) {
            type = (int)resultData ["questions"] [questionIndex] ["type"];
            answer = (int)resultData ["questions"] [questionIndex] ["answer"];
            index1 = (int)resultData ["questions"] [questionIndex] ["index1"];
            index2 = (int)resultData ["questions"] [questionIndex] ["index2"];
            girlIndex = (int)resultData ["questions"] [questionIndex] ["girlindex"];
            boyIndex = (int)resultData ["questions"] [questionIndex] ["boyindex"];
		} else {
			type = (int)questions [questionIndex].data3 ["type"];
			answer = (int)questions [questionIndex].data3 ["answer"];
			index1 = (int)questions [questionIndex].data3 ["index1"];
			index2 = (int)questions [questionIndex].data3 ["index2"];
			girlIndex = (int)questions [questionIndex].data3 ["girlindex"];
			boyIndex = (int)questions [questionIndex].data3 ["boyindex"];
		}
	}

	private IEnumerator showQuestions ()
	{
		// girlIndex and boyIndex select slots in the first pair; adding 2 selects the matching
		// slots in the second pair.
		switch (type) {
		case 0:
			images [girlIndex].sprite = girls [index1];
			images [boyIndex].sprite = boys [index2];
			images [girlIndex + 2].sprite = Global.LoadSprite ("Images/1013/default");
			images [boyIndex + 2].sprite = Global.LoadSprite ("Images/1013/default");
            //将图片拿出来，获取动画组件
            shakeani = images[girlIndex].GetComponent<Animation>();
            frameani1.Play("Swing1");
            frameani2.Play("Swing2");

			break;
		case 1:
			images [girlIndex].sprite = Global.LoadSprite ("Images/1013/default");
			images [boyIndex].sprite = Global.LoadSprite ("Images/1013/default");
			images [girlIndex + 2].sprite = girls [index1];
			images [boyIndex + 2].sprite = boys [index2];
            shakeani = images[boyIndex+2].GetComponent<Animation>();
            frameani3.Play("Swing1");
            frameani4.Play("Swing2");

			break;
		}
		// The question text goes above the pair being asked about: texts[0] for type 0, texts[1]
		// for type 1.
		if (isShowHint) {
			switch (type) {
			case 0:
				texts [0].text = "她在笑吗？";
				texts [1].text = string.Empty;
				break;
			case 1:
				texts [0].text = string.Empty;
				texts [1].text = "他戴眼镜吗";
				break;
			}
		} else {
			texts [0].text = string.Empty;
			texts [1].text = string.Empty;
		}
		Utils.print (LogLevel.DEBUG, "correct: {0} wrong: {1} isShow: {2}", correctIndex, wrongIndex, isShowHint);
		// The response timer starts only after this wait, so the swing animation time is excluded.
		yield return new WaitForSeconds (anitime);
		startTime = System.DateTime.Now.Ticks;
		canClick = true;
	}

	private void OnReturnPosition (int pos)
	{
		if (canClick) {
			JsonData data = new JsonData ();
			// answer is compared with the button index, 0 or 1.
			if (pos.Equals (answer)) {
				responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
				startTime = System.DateTime.Now.Ticks;
				data ["correct"] = true;
				data ["resptime"] = responseTime;
				data ["timestamp"] = Global.ComTime ();
				BroadcastManager.GetInstance ().BroadCast ("sendScoreData", data);
				heartindex++;
				correctIndex++;
				wrongIndex = 0;
				StartCoroutine (refreshQuestions (true));
			} else {
				responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
				startTime = System.DateTime.Now.Ticks;
				data ["correct"] = false;
				data ["resptime"] = responseTime;
				data ["timestamp"] = Global.ComTime ();
				BroadcastManager.GetInstance ().BroadCast ("sendScoreData", data);
				SoundManager.GetInstance ().Vibration ();
				// A wrong tap breaks the correct streak and extends the wrong streak.
				heartindex = 0;
				correctIndex = 0;
				wrongIndex++;
                // 播放动画
                shakeani.Play("SquareShake");
				StartCoroutine (refreshQuestions (false));
			}
			// For example, three correct taps in a row make correctIndex 3 and hide the hint from
			// the next question on. A later wrong tap resets correctIndex, but the hint returns
			// only when wrongIndex reaches 3.
			if (correctIndex >= 3) {
				isShowHint = false;
			}
			if (wrongIndex >= 3) {
				isShowHint = true;
			}
		}
	}

	private IEnumerator refreshQuestions (bool state)
	{
		// Taps are ignored from here until showQuestions finishes its wait for the next question.
		canClick = false;
		yield return null;
		if (!state) {
			// The extra wait lets the shake play before the faces change.
			yield return new WaitForSeconds (wrongFlashTime);
		}
		questionIndex++;
		if (isPK) {
			if (questionIndex < resultData ["questions"].Count) {
				InitData ();
				StartCoroutine (showQuestions ());
			} else {
				// After the last question, all four images reset to the default sprite, and
				// canClick stays false, so further taps do nothing.
				images [0].sprite = Global.LoadSprite ("Images/1013/default");
				images [1].sprite = Global.LoadSprite ("Images/1013/default");
				images [2].sprite = Global.LoadSprite ("Images/1013/default");
				images [3].sprite = Global.LoadSprite ("Images/1013/default");

			}
		} else {
			if (questionIndex < questions.Count) {
				InitData ();
				StartCoroutine (showQuestions ());
			} else {
				images [0].sprite = Global.LoadSprite ("Images/1013/default");
				images [1].sprite = Global.LoadSprite ("Images/1013/default");
				images [2].sprite = Global.LoadSprite ("Images/1013/default");
				images [3].sprite = Global.LoadSprite ("Images/1013/default");

			}
		}
	}
}
