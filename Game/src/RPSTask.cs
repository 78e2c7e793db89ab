/*
 * Runs a rock-paper-scissors round: each question shows one hand sign in orange or blue plus three
 * gray choices on buttons, and the tap must land on the button whose index equals the question's
 * result. Awake picks the question source the same way as the number-order task, InitData copies
 * the current question into shared fields, and showSquares draws it and starts the timer. Each tap
 * broadcasts score data with its response time. A correct tap advances through refreshSquareArray,
 * while a wrong one flashes the question image and waits for another tap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

[RequireComponent (typeof(CreateQuestions))]
public class RPSTask : MonoBehaviour {

    enum RPS {
        Unknown,
        Rock,
        Paper,
        Scissors
    }

    public Image questionImage;

    public List<Image> answersImage;

    CreateQuestions cq;

    /// <summary>
    /// Sprite numbers of the three choices, 1-based, in button order.
    /// </summary>
    List<int> question = new List<int>();

    long startTime;

    int responseTime;

    bool isPK;

    int questionIndex;

    JsonData resultData = new JsonData ();

    List<GridManagerNew.Question> questions = new List<GridManagerNew.Question> ();

    public List<Button> buttons = new List<Button> ();

    List<Sprite> blueImage = new List<Sprite> ();

    List<Sprite> orangeImage = new List<Sprite> ();

    List<Sprite> grayImage = new List<Sprite> ();

    /// <summary>
    /// win selects the question colour (0 orange, 1 blue), result is the 0-based index of the
    /// correct button, and q is the 1-based sprite number of the question sign.
    /// </summary>
    int win, result, q;

    void Awake () {
        cq = GetComponent<CreateQuestions> ();

        // An empty trainID uses the match result; otherwise the training questions are used, with
        // 100 locally generated questions when none are supplied.
        isPK = string.IsNullOrEmpty (PlayerPrefs.GetString ("trainID"));

        if (isPK) {
            resultData = GameController.GetInstance ().result;
        } else {
            resultData = TrainController.GetInstance ().trainQuestions;
            isPK = true;
            if (resultData == null) {
                isPK = false;
                questions = cq.randomQuestionsForRPS (100);
            }
        }
    }

	void Start () {
        // InitImage runs only here, so the handler subscriptions it adds are made once.
        InitImage ();
        InitData ();
        showSquares (question);
	}

    void InitData () {
        if (isPK) {
            question.Clear ();
            win = (int)resultData ["questions"] [questionIndex] ["win"];
            result = (int)resultData ["questions"] [questionIndex] ["result"];
            q = (int)resultData ["questions"] [questionIndex] ["data"] ["q"];
            for (int i = 0; i < 3; i++) {
                question.Add ((int)resultData ["questions"] [questionIndex] ["data"] ["c"][i]);
            }
        } else {
            question.Clear ();
            win = questions [questionIndex].win;
            result = questions [questionIndex].result;
            q = (int)questions [questionIndex].data3 ["q"];
            for (int i = 0; i < 3; i++) {
                question.Add ((int)questions [questionIndex].data3 ["c"][i]);
            }
        }
    }

    void showSquares (List<int> values) {
        // A win value other than 0 or 1 leaves the previous question's sprite in place.
        switch (win) {
        case 0:
            questionImage.sprite = orangeImage[q - 1];
            break;
        case 1:
            questionImage.sprite = blueImage[q - 1];
            break;
        }

        questionImage.enabled = true;
        
        for (int i = 0; i < 3; i++) {
            buttons [i].interactable = true;
            answersImage [i].enabled = true;
            // Sprite numbers 1 to 3 map to indices 0 to 2 of the lists that InitImage loads.
            answersImage [i].sprite = grayImage [question [i] - 1];
        }

        startTime = System.DateTime.Now.Ticks;
    }

    void OnReturnPosition (int pos) {
        JsonData scoreData = new JsonData();

        // result is compared directly with the button index assigned by setIndex in InitImage. The
        // response time is in milliseconds, counted from when the question appeared or from the
        // previous tap.
        if (pos.Equals (result)) {

            responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
            startTime = System.DateTime.Now.Ticks;

            scoreData ["correct"] = true;
            scoreData ["resptime"] = responseTime;
            scoreData ["timestamp"] = Global.ComTime ();

            BroadcastManager.GetInstance().BroadCast ("sendScoreData", scoreData);

            StartCoroutine (refreshSquareArray ());
        } else {

            responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000);
            startTime = System.DateTime.Now.Ticks;

            scoreData ["correct"] = false;
            scoreData ["resptime"] = responseTime;
            scoreData ["timestamp"] = Global.ComTime ();

            BroadcastManager.GetInstance().BroadCast ("sendScoreData", scoreData);

            SoundManager.GetInstance ().Vibration ();
            StartCoroutine (flashImage (questionImage, 0.05f));
        }
    }

    /// <summary>
    /// Loads the next question's data, then hides the images and makes the buttons non-interactable
    /// for 0.2 s before showing it. After the last question, Init leaves everything hidden and the
    /// buttons non-interactable.
    /// </summary>
    IEnumerator refreshSquareArray () {
        questionIndex++;
        if (isPK) {
            if (questionIndex < resultData ["questions"].Count) {
                InitData ();
                Init ();
                yield return new WaitForSeconds (0.2f);
                showSquares (question);
            } else {
                Init ();
            }
        } else {
            if (questionIndex < questions.Count) {
                InitData ();
                Init ();
                yield return new WaitForSeconds (0.2f);
                showSquares (question);
            } else {
                Init ();
            }
        }
    }

    /// <summary>
    /// Toggles the image off and on twice, each step lasting flashtime, so at 0.05 s the flash
    /// lasts 0.2 s and ends with the image visible.
    /// </summary>
    IEnumerator flashImage (Image img, float flashtime) {

        img.enabled = false;
        yield return new WaitForSeconds (flashtime);
        img.enabled = true;
        yield return new WaitForSeconds (flashtime);
        img.enabled = false;
        yield return new WaitForSeconds (flashtime);
        img.enabled = true;
    }

    void InitImage () {
        for (int i = 0; i < 3; i++) {
            // setIndex(i) makes each button report its own index, 0 to 2, to OnReturnPosition.
            // Sprites are loaded by suffix 0 to 2 into matching list positions.
            buttons [i].GetComponent<Kuang> ().onPositionClick += this.OnReturnPosition;
            blueImage.Add (Resources.Load<Sprite> ("Images/1008/bluerps" + i));
            orangeImage.Add (Resources.Load<Sprite> ("Images/1008/orangerps" + i));
            grayImage.Add (Resources.Load<Sprite> ("Images/1008/grayrps" + i));
            buttons [i].GetComponent<Kuang> ().setIndex (i);
        }
    }

    void Init () {
        questionImage.enabled = false;
        
        for (int i = 0; i < 3; i++) {
            buttons [i].interactable = false;
            answersImage [i].enabled = false;
        }
    }

}
