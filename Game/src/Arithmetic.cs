/*
 * Runs an arithmetic round in which three numbers are shown and the player picks one of four
 * symbol squares on a 2x2 grid. Awake picks the question source. With no trainID stored it uses
 * GameController's result. Otherwise it uses TrainController's downloaded questions, or 100
 * locally generated ones when that download is null. Each click is timed and broadcast as
 * sendScoreData, and a correct click advances through refreshQuestion until the list runs out.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using LitJson;

[RequireComponent (typeof(CreateQuestions))]
public class Arithmetic : MonoBehaviour {
	private const float FADETIME = 0.1f;
	GridManager gm;
	CreateQuestions cq;
	
	int num1, num2, num3, symbol;
	int questionIndex;

	JsonData resultData = new JsonData();
    List<GridManagerNew.Question> questions = new List<GridManagerNew.Question>();

	long startTime;
	int responseTime;

    bool isPK;

    public Text questionMark;
    public Text equalMark;

	public  List<Text> texts = new List<Text>();

	void Awake(){
		gm = GetComponentInChildren<GridManager>();
		cq = GetComponent<CreateQuestions>();

        questionMark.fontSize = (int)Global.dp2px(40);
        equalMark.fontSize = (int)Global.dp2px(40);

        // An empty or missing trainID takes the first branch; in the else branch isPK is reused to
        // mean resultData holds the questions, and is cleared only when TrainController has none.
        isPK = string.IsNullOrEmpty(PlayerPrefs.GetString("trainID"));

        if (isPK){
		    resultData = GameController.GetInstance().result;
        }else{
            resultData = TrainController.GetInstance().trainQuestions;
            isPK = true;
            if (resultData == null){
                isPK = false;
                // The difficulty is the tier that TrainController.Awake stored under
                // diffvfortrain.
                questions = cq.randomQuestionsForArithmetic(PlayerPrefs.GetInt("diffvfortrain"), 100);
            }
        }

	}

	void Start(){
        // setClickEvent and setButtonImage index prefabsList 0 to 3, so the grid is set first.
        gm.setGrid(2, 2);
        setClickEvent(4);
		setButtonImage(4);
		setTextFontSize(3);
		InitData();
		showQuestions();
	}

    void InitData(){
        if (isPK){
            // Each question needs a nums array of at least three ints and a symbol int, read at
            // questionIndex.
            num1 = (int)resultData["questions"][questionIndex]["nums"][0];
            num2 = (int)resultData["questions"][questionIndex]["nums"][1];
            num3 = (int)resultData["questions"][questionIndex]["nums"][2];
            symbol = (int)resultData["questions"][questionIndex]["symbol"];
        }else{
            num1 = (int)questions[questionIndex].data3["nums"][0];
            num2 = (int)questions[questionIndex].data3["nums"][1];
            num3 = (int)questions[questionIndex].data3["nums"][2];
            symbol = (int)questions[questionIndex].data3["symbol"];
        }
	}

	void showQuestions(){
		texts[0].text = num1.ToString();
        texts[1].text = num2.ToString();
        texts[2].text = num3.ToString();

		foreach(Text t in texts){
			t.CrossFadeAlpha(1,FADETIME,false);
		}
		// The timer starts only after the numbers are written, so the fade wait in refreshQuestion
		// is not counted.
		startTime = System.DateTime.Now.Ticks;
	}

	void OnReturnPosition(int pos){
		JsonData results = new JsonData();
		// A click counts as correct when the value the square reports equals symbol; square i was
		// given sprite symbol i in setButtonImage.
		if(pos.Equals(symbol)){
			// Ticks are 100 ns, so dividing by 10000 gives milliseconds: 2.5 s is 25,000,000
			// ticks, giving 2500. Both branches reset startTime, so a retry after a wrong answer
			// is timed from the wrong click.
			responseTime = (int)((System.DateTime.Now.Ticks - startTime)/10000);
			startTime = System.DateTime.Now.Ticks;
			results["correct"] = true;
			results["resptime"] = responseTime;
			results["timestamp"] = Global.ComTime();
			BroadcastManager.GetInstance().BroadCast("sendScoreData", results);
			StartCoroutine(refreshQuestion());
		}else{
			responseTime = (int)((System.DateTime.Now.Ticks - startTime)/10000);
			startTime = System.DateTime.Now.Ticks;
			results["correct"] = false;
			results["resptime"] = responseTime;
			results["timestamp"] = Global.ComTime();
			BroadcastManager.GetInstance().BroadCast("sendScoreData", results);
			SoundManager.GetInstance().Vibration();
            questionMark.GetComponent<Animation>().Play("PopOut");
		}
	}

    private IEnumerator refreshQuestion(){
        // The index moves first, so the bounds check tests whether a next question exists; when
        // none does, the texts are blanked and all four squares get setSquareActive(true, true,
        // false).
        questionIndex++;
        if (isPK){
            if (questionIndex < resultData["questions"].Count){
                foreach (Text t in texts){
                    t.CrossFadeAlpha(0.2f, FADETIME, false);
                }
                InitData();
                // InitData has already changed the fields, but the old numbers stay visible while
                // fading to 0.2 alpha; showQuestions then writes the new ones and fades back to 1.
                yield return new WaitForSeconds(FADETIME);
                showQuestions();
            }else{
                texts[0].text =string.Empty;
                texts[1].text = string.Empty;
                texts[2].text = string.Empty;

                for (int i = 0; i < 4; i++){
                    gm.prefabsList[i].GetComponent<SquareManager>().setSquareActive(true,true,false);
                }
            }
        }else{
            if (questionIndex < questions.Count)
            {
                foreach (Text t in texts)
                {
                    t.CrossFadeAlpha(0.2f, FADETIME, false);
                }
                InitData();
                yield return new WaitForSeconds(FADETIME);
                showQuestions();
            }
            else {
                texts[0].text = string.Empty;
                texts[1].text = string.Empty;
                texts[2].text = string.Empty;

                for (int i = 0; i < 4; i++)
                {
                    gm.prefabsList[i].GetComponent<SquareManager>().setSquareActive(true, true, false);
                }
            }
        }
	}

	private void setClickEvent(int count){
		for(int i = 0;i < count;i++){
			// Removing before adding keeps one subscription per square if this runs again.
			gm.prefabsList[i].GetComponent<SquareManager>().onPositionClick -= OnReturnPosition;
			gm.prefabsList[i].GetComponent<SquareManager>().onPositionClick += OnReturnPosition;
		}
	}

	private void setButtonImage(int count){
		for(int i = 0;i < count;i++){
			gm.prefabsList[i].GetComponent<SquareManager>().setSprite("Images/1010/symbol" + i);
		}

	}
	private void setTextFontSize(int count){
		for(int i = 0;i < count;i++){
			texts[i].fontSize = (int)Global.dp2px(35);
		}
	}
}
