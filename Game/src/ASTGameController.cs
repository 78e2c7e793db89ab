/*
 * Runs a seven-block arrow test in which the tester presses left or right according to an arrow's
 * direction or its screen position, then reports timing measures. StartTest runs the blocks in
 * order. For block n it calls CreatQuestion(n, questionlist[n-1]) to build a JSON list of trials,
 * then ShowQuestion plays them through ShowSingleQuestion, which waits for a press or a timeout
 * and writes the outcome back into the trial. Only blocks 3, 5 and 7 feed the score counters, and
 * blocks 3 and 7 also fill the s3 and s7 sums that StartTest turns into InhibitionQuantity and
 * ConversionQuantity. StartTest then uploads the payload and fills the result panel.
 * SpecialSceneInit must run before StartTest, since it sets questionlist and loads the arrow and
 * button sprites.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class ASTGameController : AssessmentTest
{
    /// <summary>
    /// Times are in milliseconds and are written into every block's JSON as settings.
    /// ShowSingleQuestion scores against the literals 100 and 2100 rather than these fields, so a
    /// change here must be matched there, or the recorded settings will disagree with the scoring.
    /// </summary>
    const int preemptdelay = 100;
    const int responsedurationallowed = 2100;
    /// <summary>
    /// Written into each trial as data only; the gap before each trial comes from the fixed 0.5 s
    /// wait in ShowQuestion.
    /// </summary>
    const int prestimulusdelay = 500;

    /// <summary>
    /// Per-trial state, refilled from the trial JSON at the start of each ShowSingleQuestion call
    /// and written back into it at the end.
    /// </summary>
    private int blocknumber;
    private string assessed;
    private int trialnumber;
    private string trialtype;
    private string trialswitch;
    private string stimuluslocation;
    private string stimulusdisplayed;
    private string correctchoice;
    private string stimuluscondition;
    private string trialoutcome;
    private int correctreactiontime;
    private int incorrectreactiontime;
    private int preemptreactiontime;
    private string buttonpressed;

    private Sprite leftarrow;
    private Sprite rightarrow;
    /// <summary>
    /// Holds whichever of the two arrows the current trial displays, so the same sprite can be put
    /// on any of the three image slots.
    /// </summary>
    private Sprite curtexture;

    private Sprite normalbtn;
    private Sprite lightbtn;

    /// <summary>
    /// Each generated trial shows one of these three slots, the one named by its stimuluslocation.
    /// </summary>
    public Image leftimg;
    public Image centerimg;
    public Image rightimg;
    public GameObject btn1;
    public GameObject btn2;

    /// <summary>
    /// id 1001数据变量
    /// </summary>
	int InhibitionQuantity;
	/// <summary>
	/// The s3cn fields count correct block-3 trials per stimulus condition, and the s3t fields sum
	/// their reaction times in ms. StartTest divides each sum by its count and uses 0 when the
	/// count is 0.
	/// </summary>
	int s3cn_inconsistent;
	int s3t_inconsistent;
	int s3cn_nuetral;
	int s3t_nuetral;
	int s3cn_consistent;
	int s3t_consistent;
	int ConversionQuantity;
	/// <summary>
	/// Same pattern for block 7, split by whether trialswitch is yes or no; ConversionQuantity is
	/// the switch average minus the non-switch average.
	/// </summary>
	int s7cn_trialswitch;
	int s7cn_untrialswitch;
	int s7t_trialswitch;
	int s7t_untrialswitch;
    public ASTGameController()
    {
    }
    //创建题目
    public override JsonData CreatQuestion(int index, int mode)
    {
        // Builds one block: index becomes blocknumber and mode picks the trial recipe. Modes 1 to
        // 3 are answered by arrow direction, 4 and 5 by arrow side, and 6 and 7 mix both; modes 3,
        // 5 and 7 are marked assessed. Any other mode returns only the header fields with no
        // trials.
        JsonData paperdata = new JsonData();
        paperdata["preemptdelay"] = preemptdelay;
        paperdata["responsedurationallowed"] = responsedurationallowed;
        int count = 0;
        paperdata["blocknumber"] = index;
        paperdata["question"] = new JsonData();
        // Mode 1 has 8 practice trials with the arrow always centered, so the condition is always
        // neutral.
        if (mode == 1)
        {
            paperdata["assessed"] = "no";
            count = 8;
            for (int i = 0; i < count; i++)
            {
                JsonData quenner = new JsonData();//单个题目
                quenner["trialnumber"] = i + 1;
                quenner["trialtype"] = "direction";
                quenner["trialswitch"] = "no";
				quenner["stimuluslocation"] ="center";
				// Random.Range with int arguments excludes the upper bound, so this yields 1 or 2:
				// 1 gives a left arrow with answer left, 2 a right arrow with answer right.
				int ssindex = Random.Range(1,3);
				quenner["stimulusdisplayed"] =ssindex==1?"leftarrow":"rightarrow";
				quenner["prestimulusdelay"] =  prestimulusdelay;
				quenner["correctchoice"] = ssindex==1?"left":"right";
				quenner["stimuluscondition"] ="neutral";
                paperdata["question"].Add(quenner);
            }
        }
        else if (mode == 2)
        {
            paperdata["assessed"] = "no";
            count = 8;
            for (int i = 0; i < count; i++)
            {
                JsonData quenner = new JsonData();//单个题目
                quenner["trialnumber"] = i + 1;
                quenner["trialtype"] = "direction";
                quenner["trialswitch"] = "no";
                // Side and arrow are drawn independently. A trial is consistent when the arrow
                // points toward its own side: scindex 1 (left) with ssindex 1 (leftarrow) is
                // consistent, and scindex 1 with ssindex 2 is inconsistent.
                int scindex = Random.Range(1,3);
                quenner["stimuluslocation"] = scindex==1?"left":"right";
                int ssindex = Random.Range(1,3);
                quenner["stimulusdisplayed"] = ssindex==1?"leftarrow":"rightarrow";
                quenner["prestimulusdelay"] =  prestimulusdelay;
                quenner["correctchoice"] = ssindex==1?"left":"right";
                quenner["stimuluscondition"] =ssindex==scindex?"consistent":"inconsistent";
                paperdata["question"].Add(quenner);
            }
        }
        else if(mode==3)
		{
			paperdata["assessed"] = "yes";
			// 60 assessed trials; the side draw has three outcomes, so about a third of the arrows
			// land in the center.
			count = 60;
			for (int i = 0; i < count; i++)
			{
				JsonData quenner = new JsonData();//单个题目
				quenner["trialnumber"] = i + 1;
				quenner["trialtype"] = "direction";
                quenner["trialswitch"] = "no";
                // 1 means left, 2 right and 3 center. Center is always neutral; otherwise the same
                // consistency rule as mode 2 applies.
                int scindex = Random.Range(1,4);
                quenner["stimuluslocation"] = scindex==1?"left":scindex==2?"right":"center";
				int ssindex = Random.Range(1,3);
				quenner["stimulusdisplayed"] = ssindex==1?"leftarrow":"rightarrow";
				quenner["prestimulusdelay"] =  prestimulusdelay;
                quenner["correctchoice"] = ssindex==1?"left":"right";
                quenner["stimuluscondition"] =scindex==3?"neutral":(ssindex==scindex?"consistent":"inconsistent");
				paperdata["question"].Add(quenner);
			}
		}
        else if (mode == 4)
        {
            paperdata["assessed"] = "no";
            count = 8;
            for (int i = 0; i < count; i++)
            {
                JsonData quenner = new JsonData();//单个题目
                quenner["trialnumber"] = i + 1;
                quenner["trialtype"] = "side";
                quenner["trialswitch"] = "no";
                int scindex = Random.Range(1,3);
                quenner["stimuluslocation"] =  scindex==1?"left":"right";
                int ssindex = Random.Range(1,3);
                quenner["stimulusdisplayed"] =  ssindex==1?"leftarrow":"rightarrow";
                quenner["prestimulusdelay"] =  prestimulusdelay;
                // On side trials the answer follows where the arrow is shown, not where it points.
                // So scindex 2 with a left arrow expects right and counts as inconsistent.
                quenner["correctchoice"] =  scindex==1?"left":"right";
                quenner["stimuluscondition"] = ssindex==scindex?"consistent":"inconsistent";
                paperdata["question"].Add(quenner);
            }
        }
        else if (mode == 5)
        {
            paperdata["assessed"] = "yes";
            // 40 assessed side trials, built the same way as mode 4.
            count = 40;
            for (int i = 0; i < count; i++)
            {
                JsonData quenner = new JsonData();//单个题目
                quenner["trialnumber"] = i + 1;
                quenner["trialtype"] = "side";
                quenner["trialswitch"] = "no";
                int scindex = Random.Range(1,3);
                quenner["stimuluslocation"] = scindex==1?"left":"right";
                int ssindex = Random.Range(1,3);
                quenner["stimulusdisplayed"] =  ssindex==1?"leftarrow":"rightarrow";
                quenner["prestimulusdelay"] =  prestimulusdelay;
                quenner["correctchoice"] =  scindex==1?"left":"right";
                quenner["stimuluscondition"] =ssindex==scindex?"consistent":"inconsistent";
                paperdata["question"].Add(quenner);
            }
        }
        else if (mode == 6)
        {
            paperdata["assessed"] = "no";
            count = 16;
            // Remembers the previous trial's type so that a change of type can be marked as a
            // switch; trial 1 has no predecessor and is always marked no.
            int lasttrialflag = 0;
            for (int i = 0; i < count; i++)
            {
                JsonData quenner = new JsonData();//单个题目
                quenner["trialnumber"] = i + 1;
                    // 1 means direction, 2 means side.
                    int curtrials = Random.Range(1,3);
                    quenner["trialtype"] =  curtrials==1?"direction":"side";
                    if (i > 0)
                    {
                        if (lasttrialflag != curtrials)
                        {
                            quenner["trialswitch"] = "yes";
                        }
                        else
                        {
                            quenner["trialswitch"] = "no";
                        }
                    }
                    else
                    {
                        quenner["trialswitch"] = "no";
                    }
                    lasttrialflag = curtrials;
                int scindex = Random.Range(1,3);
                quenner["stimuluslocation"] = scindex==1?"left":"right";
                int ssindex = Random.Range(1,3);
                quenner["stimulusdisplayed"] =ssindex==1?"leftarrow":"rightarrow";
                quenner["prestimulusdelay"] =  prestimulusdelay;
                // Direction trials are answered by the arrow and side trials by the location. For
                // example, curtrials 2, scindex 1 and ssindex 2 show a right arrow on the left and
                // expect left.
                quenner["correctchoice"] = curtrials==1?(ssindex==1?"left":"right"):(scindex==1?"left":"right");
                quenner["stimuluscondition"] =ssindex==scindex?"consistent":"inconsistent";
                paperdata["question"].Add(quenner);
            }
        }
        else if (mode == 7)
        {
            paperdata["assessed"] = "yes";
            // 80 assessed mixed trials, the only source of the switch averages reported as
            // ConversionQuantity.
            count = 80;
            int lasttrialflag = 0;
            for (int i = 0; i < count; i++)
            {
                JsonData quenner = new JsonData();//单个题目
                quenner["trialnumber"] = i + 1;
                    int curtrials = Random.Range(1,3);
                    quenner["trialtype"] =  curtrials==1?"direction":"side";
                    if (i > 0)
                    {
                        if (lasttrialflag != curtrials)
                        {
                            quenner["trialswitch"] = "yes";
                        }
                        else
                        {
                            quenner["trialswitch"] = "no";
                        }
                    }
                    else
                    {
                        quenner["trialswitch"] = "no";
                    }
                    lasttrialflag = curtrials;
                int scindex = Random.Range(1,3);
                quenner["stimuluslocation"] = scindex==1?"left":"right";
                int ssindex = Random.Range(1,3);
                quenner["stimulusdisplayed"] = ssindex==1?"leftarrow":"rightarrow";
                quenner["prestimulusdelay"] =  prestimulusdelay;
                quenner["correctchoice"] = curtrials==1?(ssindex==1?"left":"right"):(scindex==1?"left":"right");
                quenner["stimuluscondition"] =ssindex==scindex?"consistent":"inconsistent";
                paperdata["question"].Add(quenner);
            }
        }
        return paperdata;
    }

    public override void SpecialSceneInit()
    {
        SceneManager.GetInstance().curscenename = "ASTTest";
        AssessmentID = "1001";
        Assessmentname = "AST注意力切换任务";
        // Equals 8+8+60+8+40+16+80 trials from modes 1 to 7, and serves as the denominator of the
        // progress bar.
        totalquenumber = 220;
        // Block n uses mode questionlist[n-1], so this list sets both the order and the number of
        // blocks that StartTest runs.
        questionlist = new List<int> { 1, 2, 3, 4, 5, 6, 7 };

        leftarrow = Global.LoadSprite("Assessment/abgleftarrow");
        rightarrow = Global.LoadSprite("Assessment/abgrightarrow");

        normalbtn = Global.LoadSprite("Assessment/abgbtn");
        lightbtn = Global.LoadSprite("Assessment/abgbtnl");
    }

    public override IEnumerator StartTest()
    {
        //初始化时间
        teststarttime = Global.ComTime();
        qtext.gameObject.SetActive(false);
        for (int i = 0; i < questionlist.Count; i++)
        {
            blockindex = i + 1;
            qtext.gameObject.SetActive(true);
            // The instruction text matches each mode's rule: direction for blocks 1 to 3, side for
            // 4 and 5, and cued for 6 and 7.
            switch (blockindex)
            {
                case 1:
                case 2:
                case 3:
                    qtext.text = "根据箭头方向点击按钮";
                    break;
                case 4:
                case 5:
                    qtext.text = "根据箭头位置点击按钮";
                    break;
                case 6:
                case 7:
                    qtext.text = "根据提示，点击正确的按钮";
                    break;
            }

            // A 3-second countdown runs before every block, with different wording for the first
            // one.
            if (blockindex == 1)
            {
                Result.gameObject.SetActive(true);
                Result.text = "即将开始，时间：3s";
                yield return new WaitForSeconds(1f);
                Result.text = "即将开始，时间：2s";
                yield return new WaitForSeconds(1f);
                Result.text = "即将开始，时间：1s";
                yield return new WaitForSeconds(1f);
                Result.gameObject.SetActive(false);
            }
            else
            {
                Result.gameObject.SetActive(true);
                Result.text = "即将进入下一阶段，时间：3s";
                yield return new WaitForSeconds(1f);
                Result.text = "即将进入下一阶段，时间：2s";
                yield return new WaitForSeconds(1f);
                Result.text = "即将进入下一阶段，时间：1s";
                yield return new WaitForSeconds(1f);
                Result.gameObject.SetActive(false);
            }
            qtext.gameObject.SetActive(false);

            GamePanel.SetActive(true);
            // Passing blockindex as index makes blocknumber in the JSON equal the loop position.
            // ShowQuestion and ShowSingleQuestion rely on it to pick out the scored blocks 3, 5
            // and 7.
            CurrentQuestion = CreatQuestion((blockindex), questionlist[blockindex - 1]);
            yield return StartCoroutine(ShowQuestion(CurrentQuestion));
            GamePanel.SetActive(false);
        }
        testendtime = Global.ComTime();
        durationtime = testendtime - teststarttime;
        // Scales the correct share of assessed trials to 150; for example, 144 correct out of 180
        // assessed gives 150*144/180 = 120.
        score = ((float)(150 * correctnumber)) / (float)assessquenumber;
        // correcttime sums the reaction times in ms of correct assessed trials, so this is their
        // mean in seconds: 72000 ms over 120 correct gives 0.6 s.
        averagetime = (float)(correcttime * 1.0f / 1000f / correctnumber);
        correctrate = ((float)correctnumber) / ((float)assessquenumber);
        JsonData payloaddata = new JsonData();
        payloaddata["assessmentid"] = AssessmentID;
        payloaddata["answerlist"] = new JsonData();
        for (int i = 0; i < AnswerList.Count; i++)
        {
            payloaddata["answerlist"].Add(AnswerList[i]);
        }
        payloaddata["teststarttime"] = teststarttime;
        payloaddata["testendtime"] = testendtime;
        payloaddata["durationtime"] = durationtime;
        payloaddata["gender"] = PlayerPrefs.GetString("AssessTesterGender");
        payloaddata["age"] = PlayerPrefs.GetInt("AssessTesterAges");
        payloaddata["Assessmentname"] = Assessmentname;
        payloaddata["correctrate"] = correctrate;
        payloaddata["averagetime"] = averagetime;
        payloaddata["score"] = score;
		// Integer division in ms, with 0 when a condition had no correct trials.
		int inconsistentavtime = s3cn_inconsistent > 0 ? s3t_inconsistent/s3cn_inconsistent : 0;
		int consistentavtime = s3cn_consistent > 0 ? s3t_consistent/s3cn_consistent : 0;
		int nuetralavtime = s3cn_nuetral > 0 ? s3t_nuetral/s3cn_nuetral : 0;
		payloaddata["inconsistentavtime"] = inconsistentavtime;
		payloaddata["consistentavtime"] = consistentavtime;
		payloaddata["nuetralavtime"] = nuetralavtime;
		// Example: inconsistent 9000 ms over 15 trials averages 600 and neutral 10000 ms over 20
		// averages 500, giving 100.
		InhibitionQuantity = inconsistentavtime-nuetralavtime;
		payloaddata["InhibitionQuantity"] =  InhibitionQuantity;
		ConversionQuantity = (s7cn_trialswitch > 0 ? s7t_trialswitch/s7cn_trialswitch : 0) - (s7cn_untrialswitch > 0 ? s7t_untrialswitch/s7cn_untrialswitch : 0);
		payloaddata["ConversionQuantity"] = ConversionQuantity;
        print(payloaddata.ToJson());
        // ResultCallback receives the upload's reply; the panel below is filled without waiting
        // for it.
        LoginManager.GetInstance().UploadAssessmentData(payloaddata, ResultCallback);

        ResultPanel.SetActive(true);
        scoretext.text = score.ToString("F0");
        // The percentage text and fill image are set to zero here.
        percentagetext.text = "0%";
        fillimg.fillAmount = 0;
        avtimetext.text = averagetime.ToString("F2") + "s";
        correctratetext.text = (correctrate * 100f).ToString("F1") + "%";
        totalnumbertext.text = totalquenumber + string.Empty;
        yield return null;
    }

    /// <summary>
    /// These swap between the pressed and normal button sprites on press and release.
    /// </summary>
    public void PointDown(Image img)
    {
        img.sprite = lightbtn;
    }
    public void PointUp(Image img)
    {
        img.sprite = normalbtn;
    }


    public override IEnumerator ShowQuestion(JsonData data)
    {
        btn1.SetActive(true);
        btn2.SetActive(true);
        blocknumber = (int)data["blocknumber"];

        // Clears the block 3 inconsistent and neutral sums and the block 7 switch sums right
        // before those blocks run.
        if (blocknumber == 3)
        {
            s3cn_inconsistent = 0;
            s3t_inconsistent = 0;
            s3cn_nuetral = 0;
            s3t_nuetral = 0;
        }
        else if (blocknumber == 7)
        {
            s7cn_trialswitch = 0;
            s7cn_untrialswitch = 0;
            s7t_trialswitch = 0;
            s7t_untrialswitch = 0;
        }
        assessed = data["assessed"].ToString();
        // CurrentAnswer copies the block header and, after all trials, collects the operatejson
        // entries. It is then appended to AnswerList, which StartTest uploads.
        CurrentAnswer = new JsonData();//初始化的时候才需要创建实例
        CurrentAnswer["preemptdelay"] = data["preemptdelay"];
        CurrentAnswer["responsedurationallowed"] = data["responsedurationallowed"];
        CurrentAnswer["blocknumber"] = data["blocknumber"];
        CurrentAnswer["assessed"] = data["assessed"];
        CurrentAnswer["question"] = new JsonData();
        operatejson = new JsonData();
        bonus = 0;
        bool finished = false;//是否完成练习
        int n = 0;//第几题

        while (!finished)
        {
            // Puts a 0.5 s gap before every trial.
            yield return new WaitForSeconds(0.5f);

            yield return StartCoroutine(ShowSingleQuestion(data["question"][n]));
            n++;
            if (n >= data["question"].Count)
            {
                finished = true;
            }
            // curquenumber counts trials across all blocks, so the bar reaches 1 after the 220th
            // trial.
            curquenumber++;

            ProcessImg.fillAmount = (float)curquenumber / (float)totalquenumber;
            yield return null;
        }
        for (int i = 0; i < operatejson.Count; i++)
        {
            CurrentAnswer["question"].Add(operatejson[i]);
        }
        AnswerList.Add(CurrentAnswer);
    }

    public override IEnumerator ShowSingleQuestion(JsonData data)
    {
        trialnumber = (int)data["trialnumber"];
        trialtype = data["trialtype"].ToString();
        stimuluslocation = data["stimuluslocation"].ToString();
        stimulusdisplayed = data["stimulusdisplayed"].ToString();
        correctchoice = data["correctchoice"].ToString();
        trialswitch = data["trialswitch"].ToString();
        stimuluscondition = data["stimuluscondition"].ToString();
        trialoutcome = string.Empty;
        buttonpressed = string.Empty;
        correctreactiontime = 0;
        incorrectreactiontime = 0;
        preemptreactiontime = 0;
        if (stimulusdisplayed == "leftarrow")
        {
            curtexture = leftarrow;
        }
        else
        {
            curtexture = rightarrow;
        }
        // An unrecognized location leaves all three slots as the previous trial left them, which
        // is hidden.
        if (stimuluslocation == "left")
        {
            leftimg.gameObject.SetActive(true);
            rightimg.gameObject.SetActive(false);
            centerimg.gameObject.SetActive(false);
            leftimg.sprite = curtexture;
        }
        else if (stimuluslocation == "right")
        {
            leftimg.gameObject.SetActive(false);
            rightimg.gameObject.SetActive(true);
            centerimg.gameObject.SetActive(false);
            rightimg.sprite = curtexture;
        }
        else if (stimuluslocation == "center")
        {
            leftimg.gameObject.SetActive(false);
            rightimg.gameObject.SetActive(false);
            centerimg.gameObject.SetActive(true);
            centerimg.sprite = curtexture;
        }
        qtext.gameObject.SetActive(true);
        if (trialtype == "direction")
        {
            qtext.text = "方向";
        }
        else if (trialtype == "side")
        {
            qtext.text = "位置";
        }
        // choosed stays 0 until a press sets it to 1 (left) or 2 (right). Each frame adds its
        // duration in ms, and reaching 2100 sets choosed to -1 as a timeout.
        choosed = 0;
        reactiontime = 0f;
        while (choosed == 0)
        {
            reactiontime += Time.deltaTime * 1000;
            if (reactiontime >= 2100)
            {
                choosed = -1;
                reactiontime = 2100;
            }
            yield return null;
        }
        if (choosed == 1)
        {
            buttonpressed = "left";
        }
        else if (choosed == 2)
        {
            buttonpressed = "right";
        }
        else if (choosed == -1)
        {
            buttonpressed = "none";
        }
        // A timeout is set to exactly 2100, which is not greater than 2100, so it falls through and
        // is judged against correctchoice. "none" never matches, so a timeout records as
        // incorrect.
        if (reactiontime < 100 || reactiontime > 2100)
        {
            // Presses under 100 ms are anticipations. They are never judged right or wrong and
            // never add to assessquenumber, so they change neither the score nor its denominator.
            trialoutcome = "commissionerror";
            if (reactiontime < 100)
            {
                preemptreactiontime = (int)reactiontime;
            }
        }
        else
        {
            if (buttonpressed == correctchoice)
            {
                trialoutcome = "correct";
                correctreactiontime = (int)reactiontime;
				// Only correct trials feed the block 3 and block 7 averages, so the derived
				// measures ignore errors and timeouts.
				if(blocknumber==3)
				{
					if(stimuluscondition=="inconsistent")
					{
						s3t_inconsistent+=correctreactiontime;
						s3cn_inconsistent++;
					}
					else if(stimuluscondition=="neutral")
					{
						s3t_nuetral+=correctreactiontime;
						s3cn_nuetral++;
					}
					else if(stimuluscondition=="consistent")
					{
						s3t_consistent+=correctreactiontime;
						s3cn_consistent++;
					}
				}
				else if(blocknumber==7)
				{
					if(trialswitch=="yes")
					{
						s7t_trialswitch+=correctreactiontime;
						s7cn_trialswitch++;
					}
					else if(trialswitch=="no")
					{
						s7t_untrialswitch+=correctreactiontime;
						s7cn_untrialswitch++;
					}
				}
                // Blocks 3, 5 and 7 are the assessed ones; a correct trial adds to both the
                // numerator and the denominator of the score.
                if (blocknumber == 3 || blocknumber == 5 || blocknumber == 7)
                {
                    correctnumber++;
                    correcttime += reactiontime;
                    assessquenumber +=1;
                }
            }
            else
            {
                trialoutcome = "incorrect";
                incorrectreactiontime = (int)reactiontime;
                // Wrong presses and timeouts add only to the denominator.
                if (blocknumber == 3 || blocknumber == 5 || blocknumber == 7)
                {
                    assessquenumber += 1;
                }
            }
        }
        // The outcome is written into the trial JSON passed in and handed to RecordOperate;
        // ShowQuestion later copies operatejson into the block's answer.
        data["trialoutcome"] = trialoutcome;
        data["buttonpressed"] = buttonpressed;
        data["correctreactiontime"] = correctreactiontime;
        data["incorrectreactiontime"] = incorrectreactiontime;
        data["preemptreactiontime"] = preemptreactiontime;
        RecordOperate(data);
        // Hides the stimulus so that the 0.5 s gap before the next trial shows nothing.
        leftimg.gameObject.SetActive(false);
        rightimg.gameObject.SetActive(false);
        centerimg.gameObject.SetActive(false);
        qtext.text = string.Empty;
        yield return null;
    }

}
