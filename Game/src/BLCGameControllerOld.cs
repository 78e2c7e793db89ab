/*
 * Runs a four-block two-choice task where the player taps whichever of two same-coloured hexagon
 * buttons has the smaller or larger centre, then scores and uploads the session. StartTest runs
 * the blocks in order: it shows a countdown, builds each block's 20 items with CreatQuestion and
 * awaits ShowQuestion. ShowQuestion in turn awaits ShowSingleQuestion once per item. The
 * correctcircle field is shared state: ShowQuestion sets it from the block data before any item
 * runs, and ShowSingleQuestion reads it to choose which sprite goes on which button. Each item
 * waits until choosed becomes nonzero and records its outcome through RecordOperate, and each
 * block's records are collected into AnswerList for the final payload.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class BLCGameControllerOld : AssessmentTest
{
    private int stage; //界面类型
    private string correctcircle;
    /// <summary>
    /// Items per block; four blocks of 20 match the 80 set as totalquenumber in SpecialSceneInit.
    /// </summary>
    private const int choicecount = 20;
    private int choice; //选择的圆圈
    private string correctbox; //正确选项
    private string correct;
    private int choiceduration;

    /// <summary>
    /// Palette picked from once per item; both buttons get the same entry, so only the centre size
    /// tells them apart.
    /// </summary>
    List<Color32> colormap = new List<Color32>();

    private Sprite bigpoint;
    private Sprite littlepoint;

    public Image btn1;
    public Image btn2;

    /// <summary>
    /// Mode 1 targets the little centre and mode 2 the big one; any other mode leaves correctcircle
    /// at its previous value. Each of the 20 items is numbered from 1 and gets a random side, left
    /// or right, where the target will appear. The index argument is not read.
    /// </summary>
    public override JsonData CreatQuestion(int index, int mode)
    {
        JsonData tempdata = new JsonData();

        tempdata["stage"] = mode;

        if (mode == 1)
        {
            correctcircle = "little";
        }
        else if (mode == 2)
        {
            correctcircle = "big";
        }
        tempdata["correctcircle"] = correctcircle;
        tempdata["question"] = new JsonData();

        for (int j = 0; j < choicecount; j++)
        {
            JsonData itemdata = new JsonData();
            itemdata["choice"] = j + 1;
            string temp = string.Empty;
            int tempindex = 0;
            // With int bounds the upper bound is excluded, so this yields 0 or 1 with equal odds.
            tempindex = UnityEngine.Random.Range(0, 2);

            if (tempindex == 0)
            {
                temp = "left";
            }
            else
            {
                temp = "right";
            }

            itemdata["correctbox"] = temp;
            tempdata["question"].Add(itemdata);
        }

        return tempdata;
    }

    public override void SpecialSceneInit()
    {
        SceneManager.GetInstance().curscenename = "BLCTest";

        AssessmentID = "1002";
        Assessmentname = "BLC大/小圈";

        // Block modes in play order are little, big, little, big; StartTest reads entry
        // blockindex-1.
        questionlist = new List<int>() { 1, 2, 1, 2 };

        totalquenumber = 80;

        colormap.Add(new Color32(44, 231, 233, 255));
        colormap.Add(new Color32(176, 59, 244, 255));
        colormap.Add(new Color32(186, 205, 17, 255));
        colormap.Add(new Color32(235, 183, 11, 255));
        colormap.Add(new Color32(255, 146, 146, 255));

        bigpoint = Global.LoadSprite("Assessment/abgbigpot");
        littlepoint = Global.LoadSprite("Assessment/abgsmallpot");

        // Both buttons start on the big sprite until the first item assigns its own pair.
        btn1.sprite = bigpoint;
        btn2.sprite = bigpoint;
    }

    public override IEnumerator StartTest()
    {
        teststarttime = Global.ComTime();

        qtext.gameObject.SetActive(false);

        for (int i = 0; i < questionlist.Count; i++)
        {
            blockindex = i + 1;
            qtext.gameObject.SetActive(true);

            // The prompt follows questionlist: blocks 1 and 3 ask for the smaller centre, blocks 2
            // and 4 for the larger.
            switch (blockindex) {
                case 1:
                case 3:
                    qtext.text = "点击中心较小的六边形";
                    break;
                case 2:
                case 4:
                    qtext.text = "点击中心较大的六边形";
                    break;
            }
            
            // The first block gets a start countdown and later blocks a next-stage countdown, each
            // made of three one-second steps before the panel opens.
            if (blockindex == 1)
            {
                Result.gameObject.SetActive(true);
                Result.text = "即将开始，时间：3s";
                yield return new WaitForSeconds(1);
                Result.text = "即将开始，时间：2s";
                yield return new WaitForSeconds(1);
                Result.text = "即将开始，时间：1s";
                yield return new WaitForSeconds(1);
                Result.gameObject.SetActive(false);
            }
            else {
                Result.gameObject.SetActive(true);
                Result.text = "即将进入下一阶段，时间：3s";
                yield return new WaitForSeconds(1);
                Result.text = "即将进入下一阶段，时间：2s";
                yield return new WaitForSeconds(1);
                Result.text = "即将进入下一阶段，时间：1s";
                yield return new WaitForSeconds(1);
                Result.gameObject.SetActive(false);
            }
            qtext.gameObject.SetActive(false);
            GamePanel.SetActive(true);
            // The block is generated only at this point, so each run gets a fresh left/right
            // sequence per block.
            CurrentQuestion = CreatQuestion(blockindex, questionlist[blockindex-1]);

            yield return StartCoroutine(ShowQuestion(CurrentQuestion));

            GamePanel.SetActive(false);
        }

        testendtime = Global.ComTime();
        durationtime = testendtime - teststarttime;

        // Replaces the per-item score total with a proportional score: 64 correct of 80 gives
        // 150*64/80 = 120.
        score = 150f * correctnumber / totalquenumber;
        // correcttime holds milliseconds from correct items only; 40000 ms over 50 correct gives
        // 0.8 s.
        averagetime = correcttime * 1.0f / 1000 / correctnumber;
        correctrate = correctnumber * 1.0f / totalquenumber;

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
        payloaddata["score"] = (float)score;

        LoginManager.GetInstance().UploadAssessmentData(payloaddata, ResultCallback);

        ResultPanel.SetActive(true);
        scoretext.text = score.ToString("F0");
        // The percentage text and fill start at zero here; nothing in this class advances them.
        percentagetext.text = "0%";
        fillimg.fillAmount = 0;

		avtimetext.text = averagetime.ToString("F1") + "s";

        correctratetext.text = (correctrate * 100).ToString("F1") + "%";
        totalnumbertext.text = totalquenumber + "";

        yield return null;
    }

    public override IEnumerator ShowQuestion(JsonData data)
    {
        // correctcircle is set before any item runs, because ShowSingleQuestion reads it to place
        // the sprites.
        stage = (int)data["stage"];
        CurrentAnswer = new JsonData();
        CurrentAnswer["stage"] = data["stage"];
        correctcircle = data["correctcircle"].ToString();
        CurrentAnswer["correctcircle"] = correctcircle;
        CurrentAnswer["question"] = new JsonData();
        qtext.gameObject.SetActive(true);

        if (correctcircle == "little")
        {
            qtext.text = "点击中心较小的六边形";

        }
        else
        {
            qtext.text = "点击中心较大的六边形";
        }

        operatejson = new JsonData();
        // bonus restarts at zero each block, so a streak does not carry across blocks.
        bonus = 0;
        bool finished = false;
        int n = 0;
        while (!finished)
        {
            yield return StartCoroutine(ShowSingleQuestion(data["question"][n]));
            // One-second pause after each answer before the next item.
            yield return new WaitForSeconds(1);

            n++;
            if (n >= data["question"].Count)
            {
                finished = true;
            }

            curquenumber++;
            // Progress spans all blocks: with 80 total, each item adds 1/80 to the bar.
            ProcessImg.fillAmount = curquenumber * 1.0f / totalquenumber;
            yield return null;
        }

        int i = 0;

        // operatejson holds what RecordOperate stored during this block's items; its entries are
        // copied into this block's answer.
        while (i < operatejson.Count)
        {
            CurrentAnswer["question"].Add(operatejson[i]);
            i++;
        }

        AnswerList.Add(CurrentAnswer);
        qtext.gameObject.SetActive(false);
    }

    public override IEnumerator ShowSingleQuestion(JsonData data)
    {
        choice = (int)data["choice"];
        correctbox = data["correctbox"].ToString();

        correct = string.Empty;
        choiceduration = 0;

        btn1.gameObject.SetActive(true);
        btn2.gameObject.SetActive(true);

        // correctbox names the side that holds the target. In little mode, left puts the little
        // sprite on btn1; in big mode, left puts the big sprite on btn1.
        if (correctcircle == "little")
        {
            //little mode
            if (correctbox == "left")
            {
                btn1.sprite = littlepoint;
                btn2.sprite = bigpoint;
            }
            else
            {
                btn1.sprite = bigpoint;
                btn2.sprite = littlepoint;
            }
        }
        else
        {
            //big mode
            if (correctbox == "left")
            {
                btn1.sprite = bigpoint;
                btn2.sprite = littlepoint;
            }
            else
            {
                btn1.sprite = littlepoint;
                btn2.sprite = bigpoint;
            }
        }

        int tind = UnityEngine.Random.Range(0, colormap.Count);
        btn1.color = (Color)colormap[tind];
        btn2.color = (Color)colormap[tind];

		choosed	    = 0;
        reactiontime = 0;

        // Checks every frame until choosed becomes nonzero and adds each frame's time in
        // milliseconds, so the reaction time is only as fine as the frame rate.
        while (choosed == 0)
        {
            reactiontime += Time.deltaTime * 1000;
            yield return null;
        }

        //反应时间统计
        choiceduration = (int)reactiontime;

        // choosed 1 is scored as the left button and 2 as the right; any other nonzero value
        // leaves correct empty, which counts as wrong below.
        if (choosed == 1)
        {
            if (correctbox == "left")
            {
                correct = "yes";     
            }
            else
            {
                correct = "no";
            }
        }
        else if (choosed == 2)
        {
            if (correctbox == "right")
            {
                correct = "yes";
            }
            else
            {
                correct = "no";
            }
        }

        // A correct answer earns itemscore plus the running bonus, then raises the bonus by
        // itembonus; a wrong answer halves it, so a bonus of 6 drops to 3.
        if (correct == "yes")
        {
            score += (itemscore + bonus);
            bonus += itembonus;

            correctnumber++;
            correcttime += reactiontime;
        }
        else
        {
            bonus /= 2;
        }

        // Writes the outcome onto the item's own JsonData before RecordOperate stores it.
        data["correct"] = correct;

        data["choiceduration"] = choiceduration;

        RecordOperate(data);
        btn1.gameObject.SetActive(false);
        btn2.gameObject.SetActive(false);
        yield return null;
    }

}
