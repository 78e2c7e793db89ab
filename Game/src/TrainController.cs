/*
 * Runs one training session for the game whose id is stored under trainID. Awake prepares the
 * canvases and guide animation and stores a difficulty tier. When logged in, it requests questions
 * that GetQuestion keeps in trainQuestions, rules and diffv. startTraining instantiates the game
 * and schedules a flash 5 seconds before the 30-second limit and timeUp at the limit. timeUp
 * removes the game and broadcasts time-up and trainuploaddata; two seconds later trainOver moves
 * the panel away and broadcasts showTrainResult.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using LitJson;

public class TrainController : MonoBehaviour {

    private const float fadetime = 0.2f;
    private const int TRAININGTIME = 30;

    private static TrainController _instance;

    private string gameID;

    public Button button;
    public Image infoImage;
    public Image flashImage;
    public RectTransform trainingPanel;

    public RectTransform gameInfoPanel;
    public GameObject GamePanel;
    public JsonData trainQuestions;

    private Canvas myCanvas;
    private Canvas menuCanvas;

    private delegate void CallBack();

    public JsonData rules;
    public float diffv;

    /// <summary>
    /// Finds the scene's TrainController once and caches it; when none exists an error is logged
    /// and null is returned.
    /// </summary>
    public static TrainController GetInstance(){
        if (!_instance){
            _instance = (TrainController)FindObjectOfType(typeof(TrainController));
            if (!_instance) {
                Debug.LogError("There needs to be one active TrainController script on a GameObject in your scene.");
            }
        }
        return _instance;
    }

    void Awake(){
        //替换训练页ui层级
        myCanvas = GameObject.Find("TrainingCanvas").GetComponent<Canvas>();
        myCanvas.renderMode = RenderMode.ScreenSpaceCamera;
        //替换menupage的canvas层级
        menuCanvas = GameObject.Find("MenuPageCanvas").GetComponent<Canvas>();
        menuCanvas.renderMode = RenderMode.ScreenSpaceCamera;
        menuCanvas.worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();

		trainingPanel.offsetMax = new Vector2(0,Global.dp2px(-52));

        gameID = PlayerPrefs.GetString("trainID");
        button.GetComponentInChildren<Text>().fontSize = (int)Global.dp2px(20);
        button.GetComponentInChildren<Text>().text = "读取中";
        button.image.sprite = Resources.Load<Sprite>("Textures/pkbutton");
        button.interactable = false;
        
        GameObject infoPrefab = Instantiate(Resources.Load("Prefabs/GameGuideAnimationPrefabs/Animation_"+gameID)as GameObject);
        infoPrefab.transform.SetParent(infoImage.transform, false);

        GameObject.Find("traintitle").GetComponent<Text>().text = Global.getGameName(gameID);

        // This local diffv shadows the field, which only GetQuestion sets; the tier saved here is
        // what Arithmetic uses for locally generated questions.
        int diffv = difficultOnLevel(LoginManager.GetInstance().user.gradenumber);

        PlayerPrefs.SetInt("diffvfortrain",diffv);

        if (LoginManager.GetInstance().LoginState){
            // The reply arrives through GetQuestion; until then trainQuestions stays null.
            LoginManager.GetInstance().GetQuestion(gameID, LoginManager.GetInstance().user.gradenumber, GetQuestion);
        }
    }

	IEnumerator Start(){
        JsonData showTime = new JsonData();
        showTime["isShow"] = false;
        showTime["isFlash"] = false;
        BroadcastManager.GetInstance().BroadCast("showTimeUp", showTime);
        BroadcastManager.GetInstance().BroadCast("showFlashImage", showTime);
        BroadcastManager.GetInstance().BroadCast("setIsTrain");
        // The button is enabled after 0.5 s whether or not questions have arrived; if they have
        // not, Arithmetic generates its own.
        yield return new WaitForSeconds(0.5f);

        button.GetComponentInChildren<Text>().text = "开始";
        button.interactable = true;
    }
    
    private void GetQuestion(String data,long token){
        if (data != null){
            JsonData temp = JsonMapper.ToObject(data);
            trainQuestions = temp["result"]["game"];
            rules = Global.GameList[PlayerPrefs.GetString("trainID")]["rules"];
            // The difficulty multiplier is read from the response as a float, with 1 as the fallback.
            diffv = Global.convert(temp["result"]["game"]["diffv"],1f);
            
            Utils.print(LogLevel.DEBUG,"获取训练题目：{0}  Rules: {1}  Diffv: {2}", data, rules.ToJson(), diffv);
        }
    }

    public void startTraining(){
        gameInfoPanel.gameObject.SetActive(false);
        GameObject prefab = Resources.Load<GameObject>("Prefabs/GamePrefabs/" + gameID);
        GameObject game = Instantiate(prefab);
        game.transform.SetParent(GamePanel.transform,false);
        if (LoginManager.GetInstance().LoginState){
            LoginManager.GetInstance().GetMaxScore(gameID);
        }
        // Both delays run from this call, so the flash fires at 25 s and the time-up at 30 s.
        StartCoroutine(yieldCertainTime(TRAININGTIME - 5, flash));
        StartCoroutine(yieldCertainTime(TRAININGTIME, timeUp));
    }

    private void timeUp(){
        // Only the first child of GamePanel is destroyed, which is where startTraining placed the
        // game.
        if (GamePanel.transform.childCount > 0){
            GameObject o = GamePanel.transform.GetChild(0).gameObject;
            if (o != null){
                Destroy(o);
            }
        }
        JsonData showTimeUp = new JsonData();
        showTimeUp["isShow"] = true;
        showTimeUp["isFlash"] = false;
        BroadcastManager.GetInstance().BroadCast("showTimeUp", showTimeUp);
        BroadcastManager.GetInstance().BroadCast("showFlashImage", showTimeUp);
        // The upload is broadcast before showTrainResult, so TrainResultController sends its
        // totals before the result page appears.
        BroadcastManager.GetInstance().BroadCast("trainuploaddata");
        StartCoroutine(yieldCertainTime(2, trainOver));
    }

	private void trainOver(){
        // Shifting by Screen.width pushes this panel and the Sav object off to the right.
        this.transform.localPosition = new Vector3(Screen.width, 0, 0);
        GameObject.Find("Sav").transform.localPosition = new Vector3(Screen.width, 0, 0);
        BroadcastManager.GetInstance().BroadCast("showTrainResult");
    }

    private void flash(){
        JsonData showflash = new JsonData();
        showflash["isFlash"] = true;
        BroadcastManager.GetInstance().BroadCast("showFlashImage", showflash);
    }

    private IEnumerator yieldCertainTime(float time,CallBack callback){
        yield return new WaitForSeconds(time);
        if (callback != null){
            callback();
        }
    }

    private int difficultOnLevel(int level){
        // Tiers rise every 5 grade levels: 4 gives 0, 12 gives 2, and 20 or more gives 4.
        if(level < 5.0){
            return 0;
        }else if (level < 10.0){
            return 1;
        }else if (level < 15.0){
            return 2;
        }else if (level < 20.0){
            return 3;
        }else{
            return 4;
        }
    }
}
