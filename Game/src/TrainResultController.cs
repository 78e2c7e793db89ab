/*
 * Collects the training answers, scores them, uploads the totals and fills the result page. Each
 * sendScoreData broadcast from the game adds to the counters and to localScore. trainuploaddata
 * sends those totals, and showTrainResult brings the panel into view and runs the fill and
 * percentage animations. The server's best score arrives through GetMaxScore and is mirrored in a
 * PlayerPrefs key prefixed with the user's guid. When logged in, showResult also writes result
 * keys that clearPlayerPrefs deletes on destroy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using LitJson;


public class TrainResultController : MonoBehaviour {
    private const float ROLLTIME = 1f;
    public Image rollImage;
    public Image thumbnialImage;
    public Text gamename;
    public Text correctPercentage;
    public Text averageTime;
    public Text correctNumber;
    public Text wrongNumber;
    public Text gameScore;
    public Text historyScore;
    public Text weekScore;
    public RectTransform littleSpot;

    private int localScore;
    private int correctCount;
    private int wrongCount;
    /// <summary>
    /// Sum of all response times in milliseconds, correct and wrong answers alike.
    /// </summary>
    private int resptime;
    private string guid;
    private string historyMaxScore;
    
    JsonData rules;
    float diffv;
    /// <summary>
    /// Set on the first score event, so the rules are fetched from TrainController only once, at
    /// that moment.
    /// </summary>
    bool getRules;
    
    void Awake(){
		littleSpot.offsetMax = new Vector2(0,Global.dp2px(6));

        BroadcastManager.GetInstance().register("TrainResultController", "sendScoreData", getScoreData);
        BroadcastManager.GetInstance().register("TrainResultController", "showTrainResult", showResult);
        BroadcastManager.GetInstance().register("TrainResultController", "GetMaxScore", getMaxScore);
        BroadcastManager.GetInstance().register("TrainResultController", "trainuploaddata", uploadData);
    }

    void Start(){
        if (LoginManager.GetInstance().LoginState){
            String data = PlayerPrefs.GetString("UserData");
            JsonData json = JsonMapper.ToObject(data);
            // The guid prefixes the local best-score key; it is only read when logged in.
            guid = json["guid"].ToString();
        }
    }

    void OnDestroy(){
        clearPlayerPrefs();
        BroadcastManager.GetInstance().unregister("TrainResultController", "sendScoreData");
        BroadcastManager.GetInstance().unregister("TrainResultController", "showTrainResult");
        BroadcastManager.GetInstance().unregister("TrainResultController", "GetMaxScore");
        BroadcastManager.GetInstance().unregister("TrainResultController", "trainuploaddata");
    }

    public void restartTraining(){
        SceneManager.GetInstance().ToMenuPageT();
        SceneManager.GetInstance().ToBeginTrainingPage();
    }

    private void getMaxScore(JsonData data){
        if (data != null){
            historyMaxScore = data["maxscore"].ToString();
            historyScore.text = historyMaxScore;
            Utils.print(LogLevel.DEBUG , "Server history max score: {0}",historyMaxScore);
            String savedHistoryScore = PlayerPrefs.GetString(guid + "trainhistorymaxscore");
            if (String.IsNullOrEmpty(savedHistoryScore)){
                PlayerPrefs.SetString(guid + "trainhistorymaxscore",historyMaxScore);
            }else{
                // The local value only grows: a server maxscore of 80 replaces a saved 60, but 50
                // leaves it.
                int savedMaxScore = int.Parse(PlayerPrefs.GetString(guid + "trainhistorymaxscore"));
                if ((int)data["maxscore"] > savedMaxScore){
                    PlayerPrefs.SetString(guid + "trainhistorymaxscore",data["maxscore"].ToString());
                }
            }
        }
    }

    private void uploadData(JsonData data){
        JsonData uploadData = new JsonData();
        uploadData["mode"] = 0;
        uploadData["gmid"] = int.Parse(PlayerPrefs.GetString("trainID"));
        uploadData["result"] = new JsonData();
        uploadData["result"]["score"] = localScore;
		if(correctCount + wrongCount == 0){
			uploadData["result"]["avgResponseTime"] = 0;
		}
		else{
			// The average is in milliseconds and guarded for zero answers: 9000 over 6 answers
			// gives 1500.
			uploadData["result"]["avgResponseTime"] = (double)resptime / (double)(correctCount + wrongCount);         
		}
        uploadData["result"]["totalCount"] = correctCount + wrongCount;
        uploadData["result"]["correctCount"] = correctCount;
        uploadData["result"]["wrongCount"] = wrongCount;

        if (LoginManager.GetInstance().LoginState){
            LoginManager.GetInstance().UploadData(uploadData);
        }
        Utils.print(LogLevel.DEBUG,"UploadDataFromTrain: {0}",uploadData.ToJson());
    }

    private void getScoreData(JsonData data){
        if (!getRules){
            getRules = true;
            rules = TrainController.GetInstance().rules;
            diffv = TrainController.GetInstance().diffv;
            // Without server rules, a correct answer is worth 20 and a wrong one -15, at
            // multiplier 1.
            if (rules == null){
                rules = new JsonData();
                rules["correct"] = 20;
                rules["wrong"] = -15;
                diffv = 1;
            }
            
            Utils.print(LogLevel.DEBUG,"Rules: {0}, Diffv: {1}",rules.ToJson(),diffv);
        }

        if (data != null){
            JsonData results = new JsonData();
            results["correct"] = data["correct"];
            results["rspt"] = data["resptime"];
            results["ts"] = data["timestamp"];

            resptime += (int)data["resptime"];
            if ((bool)data["correct"]){
                correctCount++;
                // Points are scaled by diffv and truncated toward zero: 20 times 1.5 adds 30.
                localScore += (int)((int)rules["correct"] * diffv);
            }else{
                wrongCount++;
                // The penalty is added first, then the score is held at 0 if it is not positive:
                // 10 plus (int)(-15 * 1.5) = -22 gives -12, stored as 0.
                localScore = (localScore += (int)((int)rules["wrong"] * diffv)) > 0 ? localScore : 0;
            }
        }

    }

    private void showResult(JsonData data){
        // Places this panel at the origin so the result page is shown.
        this.transform.localPosition = Vector3.zero;
        string currentGameID = PlayerPrefs.GetString("trainID");
        gamename.text = Global.getGameName(currentGameID);
        thumbnialImage.sprite = Global.LoadSprite("Gamethunmbnials/" + currentGameID);
        float percentage;
        if (correctCount+wrongCount == 0){
            percentage = 0;
            averageTime.text = "0s";
            if (LoginManager.GetInstance().LoginState){
                PlayerPrefs.SetFloat("trainaveragetime", 0);
            }
        }else{
            percentage = (float)correctCount / (float)(correctCount + wrongCount);
            // Integer division drops the sub-millisecond part before converting: 9500 ms over 4
            // answers is 2375, shown as 2.375s.
            averageTime.text = resptime / (correctCount + wrongCount) / 1000.0 + "s";
            if (LoginManager.GetInstance().LoginState){
                PlayerPrefs.SetFloat("trainaveragetime", resptime / (correctCount + wrongCount) / 1000.0f);
            }
        }
        int percentagetext = (int)(percentage * 100);
        StartCoroutine(rollAnimation(ROLLTIME,percentage));
        StartCoroutine(textAnimation(ROLLTIME, percentagetext));
        correctNumber.text = correctCount.ToString();
        wrongNumber.text = wrongCount.ToString();
        gameScore.text = localScore.ToString();
        if (LoginManager.GetInstance().LoginState){
            // If the server value has not arrived, the locally saved best is used, or 0 when there
            // is none.
            if (string.IsNullOrEmpty(historyMaxScore)){
                historyMaxScore = PlayerPrefs.GetString(guid + "trainhistorymaxscore");
                if (string.IsNullOrEmpty(historyMaxScore)){
                    historyMaxScore = "0";
                }
                historyScore.text = historyMaxScore;   
            }

            PlayerPrefs.SetInt("trainscore", localScore);
            PlayerPrefs.SetFloat("traincorrectpercentage", percentage);
            PlayerPrefs.SetString("trainname", Global.getGameName(currentGameID));
            PlayerPrefs.SetString("trainid", currentGameID);
        }else{
            historyScore.text = "锁定";
        }
    }

    private IEnumerator rollAnimation(float time, float fillAmount){
        float delta = 0;
        // Each frame adds fillAmount/time times the frame time, so the fill reaches its target in
        // about time seconds and is clamped so it never passes it.
        while(delta <= fillAmount){
            delta += fillAmount/time * Time.deltaTime;
            if(delta >= fillAmount){
                delta = fillAmount;
            }
            rollImage.fillAmount = delta;
            yield return null;
        }
    }

    private IEnumerator textAnimation(float time,int value){
        float delta = 0;
        while(delta<=value)
        {
            // Same stepping as rollAnimation, but the shown number is truncated to a whole
            // percent.
            delta += value/time * Time.deltaTime;
            if(delta >= value){
                delta = value;
            }
            int val = (int)delta;
            correctPercentage.text = val.ToString() + "%";
            yield return null;
        }
    }
    
	void clearPlayerPrefs(){
        // Removes the result keys written by showResult; the guid-prefixed best score is kept.
        PlayerPrefs.DeleteKey("traincorrectpercentage");
        PlayerPrefs.DeleteKey("trainaveragetime");
        PlayerPrefs.DeleteKey("trainscore");
        PlayerPrefs.DeleteKey("trainname");
        PlayerPrefs.DeleteKey("trainid");
    }

}
