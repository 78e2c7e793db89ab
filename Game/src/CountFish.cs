/*
 * Runs a timed fish-tank round. A target fish, made of a tinted image and a species sprite, is
 * shown in a large tank, and the tank then shrinks into the bottom-left corner. Groups of fish
 * then swim across from one side, one group per question. The questions come as JSON from the game
 * or training controller, or are generated locally. InitData loads the current question into
 * shared fields; showQuestions spawns a group from those fields, waits, advances questionIndex and
 * calls InitData again. Target fish are tracked through three queues: a tap takes the front entry
 * and reports a hit, and a target leaving unclicked reports a miss.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using LitJson;
using System.Collections.Generic;
using UnityEngine.EventSystems;

/// <summary>
/// 金鱼缸-题型10
/// </summary>
[RequireComponent(typeof(CreateQuestions))]
public class CountFish : MonoBehaviour {
    public GameObject fishPrefab;
    public GameObject bubblePrefab;
    public GameObject add1Prefab;
	public Image img;					//目标鱼的图像
	public Image frame;					//金鱼缸
    public Image grass0;
    public Image grass1;
    public Image grass2;
    private RectTransform rec;
	private Animation animFish;			//目标鱼的动画组件
	private Transform trans;
	private FishController cc;
	/// <summary>
	/// Set by each fish's OnBeforeDestroy handler just before DestroyCount runs, so DestroyCount
	/// can tell which target fish is leaving.
	/// </summary>
	private FishController departingFish;	//正在离开屏幕的鱼
    /// <summary>
    /// Holds the fish of the current group only; InitData clears it so showQuestions can address
    /// the new fish as ccList[0] to ccList[fishNumber-1].
    /// </summary>
    private List<FishController> ccList = new List<FishController>();
	/// <summary>
	/// Every spawned fish whose type and color both match the target, in spawn order; a tap always
	/// takes the front entry.
	/// </summary>
	private List<FishController> targetList = new List<FishController> ();
    /// <summary>
    /// One token per target fish that has entered the screen; a tap counts as a hit only while both
    /// this list and targetList are non-empty.
    /// </summary>
    private List<bool> enterScreenCanClick = new List<bool>();
	private EventTrigger trigger;
    /// <summary>
    /// Entry times in ticks, kept parallel to enterScreenCanClick; elapsed ticks divided by 10000
    /// give milliseconds, since one tick is 100 ns.
    /// </summary>
    private List<long> startTimeList = new List<long>();

    private delegate void CallBack();

    /// <summary>
    /// Seconds moveTank takes to shrink and move the tank.
    /// </summary>
    private const float TANKMOVETIME = 0.5f;

	/************题目参数****************/
	private int responseTime;
	private bool isPK;						//非 PK模式需把题目移到这里
	private int targetColor;				//目标鱼的颜色
	private int targetType;					//目标鱼的品种
    private int dir;						//题目中鱼前进的方向
    private int move;						//题目中鱼水平移动的类型
    private int pos;						//题目中鱼的出生点
    private float vel;						//题目中鱼移动的速度
    private float waitTime;					//下一次产生鱼的时间间隔
    private int fishNumber;					//同时产生的鱼的数量
    private List<int> colorl = new List<int>();		//每次同时产生的各鱼的颜色
    private List<int> typel = new List<int>();		//每次同时产生的各鱼的品种
    private int questionCount;				//本局题目的组数
    public List<Sprite> sprites;
    public List<RectTransform> grasses;
    /// <summary>
    /// Makes InitData set the target and schedule the opening coroutines only on its first call.
    /// </summary>
    private bool hasFirst = false;
    /// <summary>
    /// True only while showQuestions is still spawning groups; taps outside that window are
    /// ignored.
    /// </summary>
    private bool canClick = false;
    /// <summary>
    /// Index of the question whose fields InitData last loaded; showQuestions advances it after
    /// each group's wait.
    /// </summary>
    private int questionIndex = 0;
	private JsonData resultData = new JsonData ();					
	private List<GridManagerNew.Question> questions = new List<GridManagerNew.Question>();
    private CreateQuestions cq;				//根据难度从题库中选取题目
	/********************************/
	
	void Awake () {
        rec = GetComponent<RectTransform>();
        cq = GetComponent<CreateQuestions>();
		animFish = img.GetComponent<Animation> ();
		trans = transform;
		trigger = GetComponent<EventTrigger> ();
		// Taps reach OnClick through a PointerDown entry added to this object's EventTrigger.
		EventTrigger.Entry entryDown = new EventTrigger.Entry ();
		entryDown.eventID = EventTriggerType.PointerDown;
		entryDown.callback.AddListener (OnClick);
		trigger.triggers.Add (entryDown);

        // When no "trainID" is stored, the questions come from GameController's result JSON.
        // Otherwise the training controller's JSON is used if present. Only when that is null are
        // 150 questions generated locally at the "diffvfortrain" difficulty, and isPK is left
        // false so InitData reads the local list.
        isPK = string.IsNullOrEmpty(PlayerPrefs.GetString("trainID"));
        if (isPK)
        {
            resultData = GameController.GetInstance().result;
        }
        else
        {
            resultData = TrainController.GetInstance().trainQuestions;
            isPK = true;
            if (resultData == null)
            {
                isPK = false;
                questions = cq.randomQuestionsForAquaria(PlayerPrefs.GetInt("diffvfortrain"), 150);
            }
        }
	}
	
	void Start () {
        Init();
        InitData();
        // The first delay (1 to 3 s) and the repeat interval (1 to 2 s) are each drawn once, so
        // bubbles then appear at a fixed rate for the whole round.
        InvokeRepeating("randomBubble",Random.Range(1f,3f),Random.Range(1f,2f));
	}

    private void Init()
    {
        // The tank starts as a 100 dp square centred on the panel, and moveTank later shrinks it
        // from this size.
        frame.rectTransform.sizeDelta = new Vector2(Global.dp2px(100), Global.dp2px(100));
        frame.rectTransform.anchoredPosition = Vector2.zero;

        for (int i = 0; i < 3; i++)
        {
            grasses[i].sizeDelta = new Vector2(Global.dp2px(80), Global.dp2px(80));
        }
        // Grass 0 goes near the bottom edge, grass 1 right of centre and a little up, and grass 2
        // near the top-left.
        grasses[0].anchoredPosition = new Vector2(-rec.rect.width * 0.2f, -(rec.rect.height - grasses[0].rect.height) / 2 + Global.dp2px(5));
        grasses[1].anchoredPosition = new Vector2(rec.rect.width * 0.3f, rec.rect.height * 0.1f);
        grasses[2].anchoredPosition = new Vector2(-rec.rect.width * 0.3f, (rec.rect.height - grasses[2].rect.width) / 2 - Global.dp2px(10));

        grass0.sprite = Global.LoadSprite("Images/1023/grass0");
        grass1.sprite = Global.LoadSprite("Images/1023/grass1");
        grass2.sprite = Global.LoadSprite("Images/1023/grass2");
        frame.sprite = Global.LoadSprite("Images/1023/fishtank");

        // Fish sprites are appended in order fish0 to fish6; type values from the question data
        // are then used as indexes into sprites.
        for (int i = 0; i < 7; i++)
        {
            sprites.Add(Global.LoadSprite("Images/1023/fish" + i));   
        }        
    }

    private void InitData()
    {
		// Both branches do the same work and differ only in the source: the JSON result when isPK
		// is true, each local question's data3 otherwise.
		if (isPK)
		{
			// The first call fixes the target for the whole round from question 0, tints and sets
			// the target image, and schedules the tank move at 1 s and the first spawn at 2 s.
			// This leaves the target on view before any fish appear.
			if (hasFirst == false) 
			{
				hasFirst = true;
				questionCount = resultData ["questions"].Count;
                targetColor = (int)resultData["questions"][questionIndex]["targetcolor"];
                targetType = (int)resultData["questions"][questionIndex]["targettype"];
                setColor(targetColor);
                img.sprite = sprites[targetType];
                StartCoroutine(yieldCertainTime(1.0f, () =>
                {
                    StartCoroutine(moveTank());
                }));

                StartCoroutine(yieldCertainTime(2.0f, () =>
                {
					StartCoroutine(showQuestions());
                }));
			}

		    // showQuestions reads these fields for the group it spawns next. fishNumber is the
		    // length of the "fishes" array, and colorl and typel hold each fish's color and type
		    // at the same index.
		    fishNumber = resultData["questions"][questionIndex]["fishes"].Count;
            dir = (int)resultData["questions"][questionIndex]["dir"];
            move = (int)resultData["questions"][questionIndex]["move"];
            pos = (int)resultData["questions"][questionIndex]["pos"];
            vel = Global.convert(resultData["questions"][questionIndex]["vel"],1f);
            waitTime = Global.convert(resultData["questions"][questionIndex]["waittime"],1f);
            colorl.Clear();
            typel.Clear();
            // Clearing ccList matters: without it, ccList[i] in showQuestions would point at a
            // fish from the previous group.
            ccList.Clear();
            for (int i = 0; i < fishNumber; i++)
            {
                colorl.Add((int)resultData["questions"][questionIndex]["fishes"][i]["color"]);
                typel.Add((int)resultData["questions"][questionIndex]["fishes"][i]["type"]);
            }
		}
		else
		{
			if (hasFirst == false) 
			{
				hasFirst = true;
				questionCount = questions.Count;
				targetColor = (int)questions[questionIndex].data3["targetcolor"];
				targetType = (int)questions[questionIndex].data3["targettype"];
				setColor(targetColor);
                img.sprite = sprites[targetType];
				StartCoroutine(yieldCertainTime(1.0f, () =>
				{
					StartCoroutine(moveTank());
				}));
				
				StartCoroutine(yieldCertainTime(2.0f, () =>
				{
					StartCoroutine(showQuestions());
				}));
			}

			fishNumber = questions[questionIndex].data3["fishes"].Count;
            dir = (int)questions[questionIndex].data3["dir"];
            move = (int)questions[questionIndex].data3["move"];
            pos = (int)questions[questionIndex].data3["pos"];
            vel = Global.convert(questions[questionIndex].data3["vel"],1f);
            waitTime = Global.convert(questions[questionIndex].data3["waittime"],1f);
            colorl.Clear();
            typel.Clear();
            ccList.Clear();
            for (int i = 0; i < fishNumber; i++)
            {
                colorl.Add((int)questions[questionIndex].data3["fishes"][i]["color"]);
                typel.Add((int)questions[questionIndex].data3["fishes"][i]["type"]);
            }
			Utils.print(LogLevel.DEBUG,"Training:===============\n {0}",questions[questionIndex].data3.ToJson());
		}
    } 

	/// <summary>
	/// Each fish is placed by InitPostion with its index as offset, given its type, color, sprite
	/// and direction, and wired to EnterScreen and DestroyCount. The waitTime wait is the gap
	/// before the next group. Example: with questionCount 3, groups spawn about 2 s, 2 + w0 s and 2
	/// + w0 + w1 s after Start. canClick turns false after the third wait.
	/// </summary>
	private IEnumerator showQuestions()
	{													
        canClick = true;
		for (int questionCounter = 0; questionCounter < questionCount; questionCounter++) {
			for(int i=0; i < fishNumber; i++)
			{
				GameObject go = Instantiate(fishPrefab,InitPostion(dir,pos,i),Quaternion.identity) as GameObject;
				go.transform.SetParent(trans,false);
				cc = go.GetComponent<FishController>();
                ccList.Add(cc);
				ccList[i].ParentRec = rec;
                ccList[i].Type = typel[i];
                ccList[i].Color = colorl[i];
                ccList[i].setDir(dir);
                ccList[i].setColor(colorl[i]);
                ccList[i].FishImage = sprites[typel[i]];
                ccList[i].OnEnterScreen += new FishController.beforeDestroy(EnterScreen);
				// A fresh local is captured because the cc field is overwritten for every fish,
				// and the lambda must record the fish actually being destroyed.
				FishController fish = cc;
				ccList[i].OnBeforeDestroy += new FishController.beforeDestroy((t, c, k) => { departingFish = fish; DestroyCount(t, c, k); });
                if ((typel[i] == targetType) && (colorl[i] == targetColor))
                {
                    targetList.Add(cc);
                }
			}

			Utils.print(LogLevel.DEBUG,"dir:{0}  pos:{1}  move:{2}  vel:{3}  waittime:{4}",dir,pos,move,vel,waitTime);
            for (int i = 0; i < fishNumber; i++)
            {
                ccList[i].MoveFish(vel,dir,move);
            }
            yield return new WaitForSeconds(waitTime);
			
			// InitData is skipped after the last group, so it never reads past the question list.
			questionIndex++;
			if(questionIndex < questionCount)
			{
				InitData();
			}
		}
        canClick = false;
		Utils.print(LogLevel.DEBUG,"No more questions!");
	}

	/// <summary>
	/// Called when a fish enters the screen. For a target fish it enqueues a clickable token and
	/// the entry time that its response time is measured from.
	/// </summary>
	private void EnterScreen(int returnType,int returnColor,bool click)
	{
		if ((returnType == targetType) && (returnColor == targetColor))
		{
            enterScreenCanClick.Add(true);
            startTimeList.Add(System.DateTime.Now.Ticks);
        }
	}

    private void createAdd1(Vector2 position,string content,float fontsize)
    {
        GameObject add1 = Instantiate(add1Prefab, position, Quaternion.identity) as GameObject;
        add1.transform.SetParent(trans, false);
        Add1Text add1Text = add1.GetComponent<Add1Text>();
        add1Text.Init(content,fontsize);
    }

    /// <summary>
    /// The tap position is shifted by half the panel size and raised 10 dp, and is used only to
    /// place the "+1" label; a hit does not depend on where the tap lands. With a queued, entered
    /// target, the tap marks the oldest target as clicked and reports correct with the time since
    /// the oldest entry. Otherwise it reports wrong with resptime 0 and shows "?" beside the shrunk
    /// tank.
    /// </summary>
    private void OnClick(BaseEventData data)
    {
        PointerEventData pd = (PointerEventData)data;
        Vector2 pos = pd.position;
        pos = new Vector2(pos.x - rec.rect.width/2, pos.y - rec.rect.height/2 + Global.dp2px(10));
        if (canClick)
        {
            JsonData result = new JsonData();
            if (targetList.Count > 0 && enterScreenCanClick.Count > 0)
            {
                targetList[0].Click = true;
                if (targetList.Count > 0)
                {
                    targetList.RemoveAt(0);
                }
                if (enterScreenCanClick.Count > 0)
                {
                    enterScreenCanClick.RemoveAt(0);
                }
                if (startTimeList.Count > 0)
                {
                    // Example: an entry at tick T and a tap at T + 15,000,000 give 1500 ms.
                    responseTime = (int)((System.DateTime.Now.Ticks - startTimeList[0]) / 10000);
                    startTimeList.RemoveAt(0);
                    result["correct"] = true;
                    result["resptime"] = responseTime;
                    result["timestamp"] = Global.ComTime();
                    BroadcastManager.GetInstance().BroadCast("sendScoreData", result);
                }
                createAdd1(pos, "+1", 18);
            }
            else
            {
                result["correct"] = false;
                result["resptime"] = 0;
                result["timestamp"] = Global.ComTime();
                BroadcastManager.GetInstance().BroadCast("sendScoreData", result);
                createAdd1(new Vector2(-(rec.rect.width - Global.dp2px(60)) / 2 + Global.dp2px(20), -(rec.rect.height - Global.dp2px(60)) / 2 + Global.dp2px(20)), "?", 23);
            }
        }
    }
	
	/// <summary>
	/// Reports a miss when a target fish is destroyed with click false. The departing fish's
	/// position in targetList chooses which queue entries to drop. IndexOf returns -1 for a fish no
	/// longer listed, and Max clamps that to 0. Example: with targetList [A, B], if B leaves
	/// unclicked the index is 1, so B's entry time and token are removed and A stays at the front.
	/// </summary>
	private void DestroyCount(int returnType,int returnColor,bool click)
	{
        if ((returnType == targetType) && (returnColor == targetColor))
		{
            JsonData result = new JsonData();
            if (!click)
            {
                int index = Mathf.Max(targetList.IndexOf(departingFish), 0);
                if (startTimeList.Count > index)
                {
                    responseTime = (int)((System.DateTime.Now.Ticks - startTimeList[index]) / 10000);
                    startTimeList.RemoveAt(index);
                    result["correct"] = false;
                    result["resptime"] = responseTime;
                    result["timestamp"] = Global.ComTime();
                    BroadcastManager.GetInstance().BroadCast("sendScoreData", result);
                }      
				if(targetList.Count > index)
				{
					targetList.RemoveAt(index);
				}
                if (enterScreenCanClick.Count > index)
                {
                    enterScreenCanClick.RemoveAt(index);
                }
                createAdd1(new Vector2(-(rec.rect.width - Global.dp2px(60)) / 2 + Global.dp2px(20), -(rec.rect.height - Global.dp2px(60)) / 2 + Global.dp2px(20)), "SOS", 16);
			}
		}
	}

    /// <summary>
    /// Invoked repeatedly from Start; each bubble is parented here and started through
    /// BubbleController.Bubble.
    /// </summary>
    private void randomBubble()
    {
        GameObject go = Instantiate(bubblePrefab, bubblePosition(), Quaternion.identity) as GameObject;
        go.transform.SetParent(trans, false);
        BubbleController bc = go.GetComponent<BubbleController>();
        bc.Bubble();
    }

    /// <summary>
    /// Bubbles start on the bottom edge at a random x within the middle two thirds of the panel
    /// width.
    /// </summary>
    private Vector2 bubblePosition()
    {
        float posX = Random.Range(-rec.rect.width / 3, rec.rect.width / 3);
        Vector2 pos = new Vector2(posX,-rec.rect.height/2);
        return pos;
    }

	/// <summary>
	/// Tints the target image for color codes 0 to 6; any other value leaves its color unchanged.
	/// </summary>
	public void setColor(int colorType)
	{
		switch(colorType)
		{
		case 0: setColor("2ec9ffff",img);break;
		case 1: setColor("f76d9bff",img);break;
		case 2: setColor("779b37ff",img);break;
		case 3: setColor("fcb040ff",img);break;
		case 4: setColor("ef4743ff",img);break;
		case 5: setColor("3366fffff",img);break;
		case 6: setColor("2bb673ff",img);break;
		}
	}

	/// <summary>
	/// Reads the string as four two-digit hexadecimal pairs in RGBA order; for example "ff000080"
	/// gives r 255, g 0, b 0, a 128. A string shorter than eight characters makes Substring throw.
	/// </summary>
	public void setColor(string hexColor,Image img)
	{
		string r = hexColor.Substring(0,2);   
		string g = hexColor.Substring(2,2);   
		string b = hexColor.Substring(4,2);   
		string a = hexColor.Substring(6,2);
		
		byte br=System.Convert.ToByte(r,16);     
		byte bg=System.Convert.ToByte(g,16);     
		byte bb=System.Convert.ToByte(b,16);     
		byte ba=System.Convert.ToByte(a,16);
		Color32 myColor=new Color32(br,bg,bb,ba);
		img.color = myColor;
	}

    /// <summary>
    /// Places a fish just outside the panel: dir 0 puts it left of the left edge and dir 1 right of
    /// the right edge. Each fish in a group sits a further 50 dp out per offset, so the group
    /// enters in a line. pos picks one of five heights, and any other dir or pos gives the centre.
    /// Example: with width 800, dp2px(40) = 40 and dp2px(50) = 50, dir 0 and offset 2 give x = -420
    /// - 100 = -520.
    /// </summary>
    private Vector2 InitPostion(int nowDir, int nowPos,int offset)
    {
        Vector2 pos = Vector2.zero;
        switch (nowDir)
        {
            case 0:
                {
                    switch (nowPos)
                    {
                        case 0: pos = new Vector2(-(rec.rect.width + Global.dp2px(40)) / 2 - Global.dp2px(50) * offset, rec.rect.height / 3); break;
                        case 1: pos = new Vector2(-(rec.rect.width + Global.dp2px(40)) / 2 - Global.dp2px(50) * offset, rec.rect.height / 4); break;
                        case 2: pos = new Vector2(-(rec.rect.width + Global.dp2px(40)) / 2 - Global.dp2px(50) * offset, 0); break;
                        case 3: pos = new Vector2(-(rec.rect.width + Global.dp2px(40)) / 2 - Global.dp2px(50) * offset, -rec.rect.height / 4); break;
                        case 4: pos = new Vector2(-(rec.rect.width + Global.dp2px(40)) / 2 - Global.dp2px(50) * offset, -rec.rect.height / 3); break;
                    }
                    break;
                }
            case 1:
                {
                    switch (nowPos)
                    {
                        case 0: pos = new Vector2((rec.rect.width + Global.dp2px(40)) / 2 + Global.dp2px(50) * offset, rec.rect.height / 3.5f); break;
                        case 1: pos = new Vector2((rec.rect.width + Global.dp2px(40)) / 2 + Global.dp2px(50) * offset, rec.rect.height / 4.5f); break;
                        case 2: pos = new Vector2((rec.rect.width + Global.dp2px(40)) / 2 + Global.dp2px(50) * offset, -rec.rect.height / 5.5f); break;
                        case 3: pos = new Vector2((rec.rect.width + Global.dp2px(40)) / 2 + Global.dp2px(50) * offset, -rec.rect.height / 4.5f); break;
                        case 4: pos = new Vector2((rec.rect.width + Global.dp2px(40)) / 2 + Global.dp2px(50) * offset, -rec.rect.height / 3.5f); break;
                    }
                    break;
                }
        }
        return pos;
    }

    /// <summary>
    /// Runs callback after time seconds; InitData uses it to stagger the tank move and the first
    /// spawn.
    /// </summary>
    private IEnumerator yieldCertainTime(float time,CallBack callback)
    {
        yield return new WaitForSeconds(time);
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Shrinks the tank and slides it linearly to the bottom-left corner over TANKMOVETIME.
    /// Per-second rates come from the start and end values, and each frame adds rate times
    /// deltaTime. Example: going from 100 dp to 60 dp in 0.5 s shrinks it at 80 dp per second.
    /// deltaSize.x alone drives both width and height, which keeps the tank square because Init
    /// made it square.
    /// </summary>
    private IEnumerator moveTank()
    {
        bool finish = false;
        float pastTime = 0f;
        Vector2 initSize = frame.rectTransform.sizeDelta;
        Vector2 initPos = frame.rectTransform.anchoredPosition;
        Vector2 targetSize = new Vector2(Global.dp2px(60), Global.dp2px(60));
        Vector2 targetPos = new Vector2(-(rec.rect.width - targetSize.x) / 2 + Global.dp2px(20), -(rec.rect.height - targetSize.y) / 2);

        Vector2 deltaSize = (initSize - targetSize) / TANKMOVETIME;
        Vector2 deltaPos = (initPos - targetPos) / TANKMOVETIME;
        float sizeDelta = 0f;
        float pos_xDelta = 0f;
        float pos_yDelta = 0f;
        while (!finish)
        {
            pastTime += Time.deltaTime;
            sizeDelta += deltaSize.x * Time.deltaTime;
            pos_xDelta += deltaPos.x * Time.deltaTime;
            pos_yDelta += deltaPos.y * Time.deltaTime;
            if (pastTime < TANKMOVETIME)
            {
                frame.rectTransform.sizeDelta = new Vector2(initSize.x - sizeDelta, initSize.y - sizeDelta);
                frame.rectTransform.anchoredPosition = new Vector2(initPos.x - pos_xDelta, initPos.y-pos_yDelta);
            }
            else
            {
                // The last frame sets the exact target, removing the overshoot or shortfall left
                // by summing frame times.
                finish = true;
                frame.rectTransform.sizeDelta = targetSize;
                frame.rectTransform.anchoredPosition = new Vector2(-(rec.rect.width - targetSize.x) / 2 + Global.dp2px(20), -(rec.rect.height - targetSize.y) / 2);
            }
            yield return null;
        }
    }
}
