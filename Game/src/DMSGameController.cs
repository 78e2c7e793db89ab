/*
 * Runs a delayed matching-to-sample test: each trial shows four coloured pictures, may hide them
 * for a delay, then offers four boxes, and the box built from the same picture and colour lists as
 * the sample is scored correct. SpecialSceneInit must fill the picture and colour pools first,
 * because CreatQuestion draws indices from them and ShowSingleQuestion maps those indices back to
 * sprites and colours. StartTest builds the 23-trial JSON through CreatQuestion and hands it to
 * ShowQuestion, which runs ShowSingleQuestion once per trial. StartTest then scores the assessed
 * trials and uploads the recorded answers. Per-trial state lives in the fields below and is reset
 * at the start of each ShowSingleQuestion.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class DMSGameController : AssessmentTest
{
    /// <summary>
    /// Written into every trial as four boxes, all showing stimuli; the display code fills and
    /// reads four images per box whatever these values are.
    /// </summary>
    private const int numchoiceboxes = 4;
    private const int numchoiceboxeswithstimuli = 4;
    /// <summary>
    /// Sample display time in milliseconds, stored in each trial; the presentation itself waits a
    /// fixed 4.5 seconds in ShowSingleQuestion.
    /// </summary>
    private const int stimulusdisplayduration = 4500;
    /// <summary>
    /// Upper bound on picks per trial: the choice loop ends on the first correct pick or after this
    /// many wrong ones.
    /// </summary>
    private const int numchoiceallowed = 4;

    private int trialnumber;//试次
    private string assessed;//是否计算分数
    /// <summary>
    /// Labels naming which stimulus combination each box holds, copied from the trial JSON.
    /// </summary>
    private string Box1, Box2, Box3, Box4;
    /// <summary>
    /// 1-based number of the box that repeats the sample, compared with choosed in the choice loop.
    /// </summary>
    private int correctbox;
    /// <summary>
    /// Milliseconds between hiding the sample and showing the boxes; -1 keeps the sample visible
    /// alongside the boxes.
    /// </summary>
    private int prechoicesdelay;
    /// <summary>
    /// Set to "yes" or "no" by the first pick, so it stays an empty string only when no pick is
    /// made; anychoicecorrect becomes "yes" only on a correct pick and otherwise stays empty.
    /// </summary>
    private string firstchoicecorrect;
    private string anychoicecorrect;

    private int choicenumber;//第几次选择
    private string correct;//选择是否正确
    private int boxchosen;//选择的哪个
    private int choicelatency;//选择时间长度

    //问题刺激集图片集合
    List<string> picturelist = new List<string>();
    //颜色集合
    List<Color32> colorlist = new List<Color32>();


    public GameObject QuestionObj;
    public Button btn1;
    public Button btn2;
    public Button btn3;
    public Button btn4;
    /// <summary>
    /// ShowSingleQuestion fills indices 0 to 3 of this list and of each box list below, so every
    /// list needs at least four images.
    /// </summary>
    public List<Image> qimgs = new List<Image>();
    public List<Image> box1imgs = new List<Image>();
    public List<Image> box2imgs = new List<Image>();
    public List<Image> box3imgs = new List<Image>();
    public List<Image> box4imgs = new List<Image>();
    public Image correctpanel;
    private Sprite rightimg;
    private Sprite wrongimg;


    /// <summary>
    /// Builds 23 trials under jd["question"], each carrying the sample string, four box strings in
    /// shuffled order, the number of the matching box and the pre-choice delay.
    /// </summary>
    public override JsonData CreatQuestion(int index, int mode)
    {
        //创建question节点
        JsonData jd = new JsonData();
        jd["question"] = new JsonData();

        //该测试共计23个题目
        for (var i = 0; i < 23; i++)
        {
            JsonData questionitem = new JsonData();

            questionitem["trialnumber"] = i + 1;//试次
            // The first three trials (i = 0 to 2) run normally but are left out of correctnumber,
            // correcttime and assessquenumber.
            questionitem["assessed"] = (i < 3 ? "no" : "yes");//是否计算分数
            questionitem["numchoiceboxes"] = numchoiceboxes;//选择框的总数
            questionitem["numchoiceboxeswithstimuli"] = numchoiceboxeswithstimuli;//其中呈现图片的选择框的总数

            // This local shadows the correctbox field; it only feeds CreatRandomList, while the
            // stored correct box is derived from combineList further down.
            int correctbox = Random.Range(0, numchoiceboxeswithstimuli);//正确的盒子
            int picutreindex = Random.Range(0, picturelist.Count);//图片库中随机一个图片
            int colorindex = Random.Range(0, colorlist.Count);//随机一个颜色

            //产生一个图片随机列表
            List<int> solutionpicturelist = CreatRandomList(picturelist.Count, 4, correctbox, picutreindex);
            // The solution lists feed the sample and the matching box; the choice lists supply the
            // replacement pictures or colours for the three other combinations.
            List<int> choicepicturelist1 = CreatRandomList(picturelist.Count, 4, correctbox, picutreindex);

            //产生一个颜色随机列表
            List<int> solutioncolorlist = CreatRandomList(colorlist.Count, 4, correctbox, colorindex);
            List<int> choicecolorlist1 = CreatRandomList(colorlist.Count, 4, correctbox, colorindex);

            //随机四种组合
            List<int> combineList = CreatRandomList(4, 4);
            // combineList orders the four combinations across the boxes: box j+1 gets
            // colleclist[combineList[j]] and its label from cooperateList with the same index, so
            // strings and labels stay aligned.
            List<string> colleclist = new List<string>();

            string c100ss100 = string.Empty;
            string c100ss0sc = string.Empty;
            string c0ss100sc = string.Empty;
            string c0ss0sc = string.Empty;

            // Each string holds four picture,colour index pairs with a trailing comma, e.g.
            // "3,0,7,5,1,2,9,8,"; splitting on commas yields nine parts, where parts 0, 2, 4, 6
            // are picture indices and 1, 3, 5, 7 are colour indices.
            for (var j = 0; j < 4; j++)
            {
                //100% ss 100% sc
                c100ss100 += solutionpicturelist[j].ToString();
                c100ss100 += ",";
                c100ss100 += solutioncolorlist[j].ToString();
                c100ss100 += ",";

                //100% ss 0% sc  
                c100ss0sc += solutionpicturelist[j].ToString();
                c100ss0sc += ",";
                c100ss0sc += choicecolorlist1[j].ToString();
                c100ss0sc += ",";

                //0% ss 100% sc
                c0ss100sc += choicepicturelist1[j].ToString();
                c0ss100sc += ",";
                c0ss100sc += solutioncolorlist[j].ToString();
                c0ss100sc += ",";

                //0% ss 0% sc 
                c0ss0sc += choicepicturelist1[j].ToString();
                c0ss0sc += ",";
                c0ss0sc += choicecolorlist1[j].ToString();
                c0ss0sc += ",";

            }

            colleclist.Add(c100ss100);
            colleclist.Add(c100ss0sc);
            colleclist.Add(c0ss100sc);
            colleclist.Add(c0ss0sc);

            // The sample reuses the solution picture and colour string, so the box that receives
            // colleclist[0] shows exactly what the sample showed.
            questionitem["questionbox"] = c100ss100;
            //随机四种盒子内图片（ss为解决方案）
            questionitem["answerbox1"] = colleclist[combineList[0]];
            questionitem["answerbox2"] = colleclist[combineList[1]];
            questionitem["answerbox3"] = colleclist[combineList[2]];
            questionitem["answerbox4"] = colleclist[combineList[3]];

            List<string> cooperateList = new List<string>();
            cooperateList.Add("100% ss 100%");
            cooperateList.Add("100% ss 0% sc");
            cooperateList.Add("0% ss 100% sc");
            cooperateList.Add("0% ss 0% sc");
            //随机四种盒子内匹配（确定ss图片含义） 
            questionitem["Box1"] = cooperateList[combineList[0]];
            questionitem["Box2"] = cooperateList[combineList[1]];
            questionitem["Box3"] = cooperateList[combineList[2]];
            questionitem["Box4"] = cooperateList[combineList[3]];

            //那个正确
            int boxindex = -1;
            // Finds the box holding combination 0; for combineList {2,0,3,1} the loop stops at j =
            // 1 and stores correctbox 2, the 1-based number matched in the choice loop.
            for (var j = 0; j < 4; j++)
            {
                if (combineList[j] == 0)
                {
                    boxindex = j;
                    break;
                }
            }
            questionitem["correctbox"] = boxindex + 1;


            // Fixed delay schedule by trial index: every i from 0 to 22 falls in one case, six
            // trials each at -1, 0 and 12000 ms and five at 4000 ms.
            switch (i)
            {
                case 0:
                case 4:
                case 9:
                case 11:
                case 15:
                case 20:
                    questionitem["prechoicesdelay"] = -1;
                    break;
                case 1:
                case 5:
                case 10:
                case 12:
                case 13:
                case 17:
                    questionitem["prechoicesdelay"] = 0;
                    break;
                case 2:
                case 7:
                case 14:
                case 16:
                case 21:
                case 22:
                    questionitem["prechoicesdelay"] = 12000;
                    break;
                case 3:
                case 6:
                case 8:
                case 18:
                case 19:
                    questionitem["prechoicesdelay"] = 4000;
                    break;
            }


            questionitem["stimulusdisplayduration"] = stimulusdisplayduration;//问题展示继续时间
            questionitem["numchoiceallowed"] = numchoiceallowed;//选择次数
            jd["question"].Add(questionitem);
        }

        return jd;
    }

    /// <summary>
    /// Sets identity and counts for the base class and fills the colour and picture pools; it must
    /// run before CreatQuestion, whose random indices are bounded by the pool sizes.
    /// </summary>
    public override void SpecialSceneInit()
    {
        SceneManager.GetInstance().curscenename = "DMSTest";
        AssessmentID = "1003";
        Assessmentname = "DMS延迟取样匹配";
        // A single block whose mode value 1 is passed to CreatQuestion; totalquenumber matches the
        // 23 generated trials, so the progress bar reaches full after the last one.
        questionlist = new List<int> { 1 };
        totalquenumber = 23;
        rightimg = Global.LoadSprite("Assessment/dmsright");
        wrongimg = Global.LoadSprite("Assessment/dmswrong");
        correctpanel.sprite = rightimg;

        colorlist.Add(new Color32(255, 255, 255, 255));
        colorlist.Add(new Color32(255, 146, 146, 255));
        colorlist.Add(new Color32(249, 229, 104, 255));
        colorlist.Add(new Color32(235, 183, 11, 255));
        colorlist.Add(new Color32(234, 42, 94, 255));
        colorlist.Add(new Color32(98, 48, 147, 255));
        colorlist.Add(new Color32(64, 122, 222, 255));
        colorlist.Add(new Color32(58, 181, 75, 255));
        colorlist.Add(new Color32(16, 201, 201, 255));


        // Pictures are addressed by index 0 to 11 in this list, which hold the resources dms1 to
        // dms12.
        for (var i = 1; i < 13; i++)
        {
            picturelist.Add("Assessment/dms" + i);
        }
    }

    /// <summary>
    /// Runs each block after a 3-second countdown, then computes the results and uploads them
    /// together with the recorded answers.
    /// </summary>
    public override IEnumerator StartTest()
    {
        teststarttime = Global.ComTime();
        qtext.gameObject.SetActive(false);
        for (int index = 0; index < questionlist.Count; index++)
        {
            blockindex = index + 1;

            //测试前预备工作，各种提示说话

            //一个提示
            qtext.gameObject.SetActive(true);
            switch (blockindex)
            {
                case 1: qtext.text = "选择上方出现过的图片"; break;
            }

            if (blockindex == 1)
            {
                Result.gameObject.SetActive(true);
                Result.text = "即将开始，时间：3s";
                yield return new WaitForSeconds(1.0f);
                Result.text = "即将开始，时间：2s";
                yield return new WaitForSeconds(1.0f);
                Result.text = "即将开始，时间：1s";
                yield return new WaitForSeconds(1.0f);
                Result.gameObject.SetActive(false);
            }
            else
            {
                Result.gameObject.SetActive(true);
                Result.text = "即将进入下一阶段，时间：3s";
                yield return new WaitForSeconds(1.0f);
                Result.text = "即将进入下一阶段，时间：2s";
                yield return new WaitForSeconds(1.0f);
                Result.text = "即将进入下一阶段，时间：1s";
                yield return new WaitForSeconds(1.0f);
                Result.gameObject.SetActive(false);
            }

            //预备成功
            qtext.gameObject.SetActive(false);
            GamePanel.SetActive(true);
            // blockindex is 1-based, hence the -1 when reading questionlist.
            CurrentQuestion = CreatQuestion(blockindex, questionlist[blockindex - 1]);
            yield return StartCoroutine(ShowQuestion(CurrentQuestion));
            GamePanel.SetActive(false);
        }

        //总共的耗时
        testendtime = Global.ComTime();
        durationtime = testendtime - teststarttime;
        // Only assessed trials count: with 16 correct out of 20 assessed, correctrate is 0.8 and
        // score is 150 * 0.8 = 120.
        correctrate = correctnumber * 1.0f / assessquenumber;
        score = 150 * correctrate;

        //顺利完成的平均时间
        averagetime = correctnumber > 0 ? correcttime * 1.0f / 1000 / correctnumber : 0;

        //创建请求数据
        JsonData payloaddata = new JsonData();
        payloaddata["assessmentid"] = AssessmentID;
        payloaddata["answerlist"] = new JsonData();
        // Each record collected in operatejson goes into answerlist.
        for (var i = 0; i < operatejson.Count; i++)
        {
            payloaddata["answerlist"].Add(operatejson[i]);
        }
        payloaddata["teststarttime"] = teststarttime;
        payloaddata["testendtime"] = testendtime;
        payloaddata["durationtime"] = durationtime;
        //测试人信息
        payloaddata["gender"] = PlayerPrefs.GetString("AssessTesterGender"); ;
        payloaddata["age"] = PlayerPrefs.GetInt("AssessTesterAges");
        //测试信息
        payloaddata["Assessmentname"] = Assessmentname;
        payloaddata["correctrate"] = correctrate;
        payloaddata["averagetime"] = averagetime;
        payloaddata["score"] = score;

        // The upload is not awaited; its result goes to ResultCallback while the result panel is
        // filled straight away.
        LoginManager.GetInstance().UploadAssessmentData(payloaddata, ResultCallback);
        ResultPanel.SetActive(true);
        scoretext.text = score.ToString("F0");
        percentagetext.text = "0%";
        fillimg.fillAmount = 0;
        avtimetext.text = averagetime.ToString("F1") + "s";
        correctratetext.text = (correctrate * 100).ToString("F1") + "%";
        totalnumbertext.text = totalquenumber + "";
        yield return null;
    }

    /// <summary>
    /// Runs every trial in data["question"] in order, advancing the progress bar after each one and
    /// pausing 4.5 seconds so the feedback can be seen before the next sample.
    /// </summary>
    public override IEnumerator ShowQuestion(JsonData data)
    {
        //建立CurrentAnswer的问题信息
        CurrentAnswer = new JsonData();
        //借用question名字，换一个名字也可以，后面写程序注意就好
        CurrentAnswer["question"] = new JsonData();

        QuestionObj.SetActive(true);
        btn1.gameObject.SetActive(true);
        btn2.gameObject.SetActive(true);
        btn3.gameObject.SetActive(true);
        btn4.gameObject.SetActive(true);

        bool finished = false;
        int n = 0;
        // The loop body runs before any count check, so data["question"] must hold at least one
        // trial; n indexes the next trial to show.
        while (!finished)
        {
            yield return StartCoroutine(ShowSingleQuestion(data["question"][n]));

            n++;
            if (n >= data["question"].Count)
            {
                finished = true;
            }
            curquenumber++;
            ProcessImg.fillAmount = curquenumber * 1.0f / totalquenumber;
            //延迟一会儿，看下反馈
            yield return new WaitForSeconds(4.5f);
        }

        // Copies the accumulated records into CurrentAnswer once all trials are done.
        for (var i = 0; i < operatejson.Count; i++)
        {
            CurrentAnswer["question"].Add(operatejson[i]);
        }

        QuestionObj.SetActive(false);
        btn1.gameObject.SetActive(false);
        btn2.gameObject.SetActive(false);
        btn3.gameObject.SetActive(false);
        btn4.gameObject.SetActive(false);
    }

    //每次问题开始时都会调用
    public override IEnumerator ShowSingleQuestion(JsonData data)
    {
        // All per-trial fields are reset first, because they keep their values from the previous
        // trial.
        trialnumber = (int)data["trialnumber"];
        assessed = data["assessed"].ToString();

        Box1 = data["Box1"].ToString();
        Box2 = data["Box2"].ToString();
        Box3 = data["Box3"].ToString();
        Box4 = data["Box4"].ToString();

        correctbox = (int)data["correctbox"];
        firstchoicecorrect = string.Empty;
        anychoicecorrect = string.Empty;

        choicenumber = 0;
        correct = string.Empty;
        boxchosen = 0;
        choicelatency = 0;

        // Stimulus strings end with a comma, so Split gives a ninth, empty part that is never
        // read.
        char[] charSeparator = new char[] { ',' };

        string q = data["questionbox"].ToString();
        string[] qs = q.Split(charSeparator);
        qimgs[0].gameObject.SetActive(true);
        qimgs[1].gameObject.SetActive(true);
        qimgs[2].gameObject.SetActive(true);
        qimgs[3].gameObject.SetActive(true);
        // Even parts index picturelist and odd parts index colorlist; the colour tints the loaded
        // sprite.
        qimgs[0].sprite = Global.LoadSprite(picturelist[int.Parse(qs[0])]);
        qimgs[1].sprite = Global.LoadSprite(picturelist[int.Parse(qs[2])]);
        qimgs[2].sprite = Global.LoadSprite(picturelist[int.Parse(qs[4])]);
        qimgs[3].sprite = Global.LoadSprite(picturelist[int.Parse(qs[6])]);
        qimgs[0].color = colorlist[int.Parse(qs[1])];
        qimgs[1].color = colorlist[int.Parse(qs[3])];
        qimgs[2].color = colorlist[int.Parse(qs[5])];
        qimgs[3].color = colorlist[int.Parse(qs[7])];

        //展示图片的时间
        yield return new WaitForSeconds(4.5f);
        // -1 leaves the sample on screen while the boxes appear; any other value hides it first
        // and waits that many milliseconds, e.g. 4000 becomes 4.0 s, and 0 hides it with no wait.
        prechoicesdelay= (int)data["prechoicesdelay"];
        //数据中决定，是否要延时展示盒子内容
        if (prechoicesdelay== -1)
        {
        }
        else
        {
            //图片消失
            qimgs[0].gameObject.SetActive(false);
            qimgs[1].gameObject.SetActive(false);
            qimgs[2].gameObject.SetActive(false);
            qimgs[3].gameObject.SetActive(false);
            //延迟
            yield return new WaitForSeconds(prechoicesdelay/ 1000.0f);
        }

        //展示盒子
        btn1.interactable = true;
        // Each box is enabled and filled the same way as the sample, from its own answerbox
        // string.
        box1imgs[0].gameObject.SetActive(true);
        box1imgs[1].gameObject.SetActive(true);
        box1imgs[2].gameObject.SetActive(true);
        box1imgs[3].gameObject.SetActive(true);
        string b1 = data["answerbox1"].ToString();
        string[] b1s = b1.Split(charSeparator);
        box1imgs[0].sprite = Global.LoadSprite(picturelist[int.Parse(b1s[0])]);
        box1imgs[1].sprite = Global.LoadSprite(picturelist[int.Parse(b1s[2])]);
        box1imgs[2].sprite = Global.LoadSprite(picturelist[int.Parse(b1s[4])]);
        box1imgs[3].sprite = Global.LoadSprite(picturelist[int.Parse(b1s[6])]);
        box1imgs[0].color = colorlist[int.Parse(b1s[1])];
        box1imgs[1].color = colorlist[int.Parse(b1s[3])];
        box1imgs[2].color = colorlist[int.Parse(b1s[5])];
        box1imgs[3].color = colorlist[int.Parse(b1s[7])];

        btn2.interactable = true;
        box2imgs[0].gameObject.SetActive(true);
        box2imgs[1].gameObject.SetActive(true);
        box2imgs[2].gameObject.SetActive(true);
        box2imgs[3].gameObject.SetActive(true);
        string b2 = data["answerbox2"].ToString();
        string[] b2s = b2.Split(charSeparator);
        box2imgs[0].sprite = Global.LoadSprite(picturelist[int.Parse(b2s[0])]);
        box2imgs[1].sprite = Global.LoadSprite(picturelist[int.Parse(b2s[2])]);
        box2imgs[2].sprite = Global.LoadSprite(picturelist[int.Parse(b2s[4])]);
        box2imgs[3].sprite = Global.LoadSprite(picturelist[int.Parse(b2s[6])]);
        box2imgs[0].color = colorlist[int.Parse(b2s[1])];
        box2imgs[1].color = colorlist[int.Parse(b2s[3])];
        box2imgs[2].color = colorlist[int.Parse(b2s[5])];
        box2imgs[3].color = colorlist[int.Parse(b2s[7])];

        btn3.interactable = true;
        box3imgs[0].gameObject.SetActive(true);
        box3imgs[1].gameObject.SetActive(true);
        box3imgs[2].gameObject.SetActive(true);
        box3imgs[3].gameObject.SetActive(true);
        string b3 = data["answerbox3"].ToString();
        string[] b3s = b3.Split(charSeparator);
        box3imgs[0].sprite = Global.LoadSprite(picturelist[int.Parse(b3s[0])]);
        box3imgs[1].sprite = Global.LoadSprite(picturelist[int.Parse(b3s[2])]);
        box3imgs[2].sprite = Global.LoadSprite(picturelist[int.Parse(b3s[4])]);
        box3imgs[3].sprite = Global.LoadSprite(picturelist[int.Parse(b3s[6])]);
        box3imgs[0].color = colorlist[int.Parse(b3s[1])];
        box3imgs[1].color = colorlist[int.Parse(b3s[3])];
        box3imgs[2].color = colorlist[int.Parse(b3s[5])];
        box3imgs[3].color = colorlist[int.Parse(b3s[7])];

        btn4.interactable = true;
        box4imgs[0].gameObject.SetActive(true);
        box4imgs[1].gameObject.SetActive(true);
        box4imgs[2].gameObject.SetActive(true);
        box4imgs[3].gameObject.SetActive(true);
        string b4 = data["answerbox4"].ToString();
        string[] b4s = b4.Split(charSeparator);
        box4imgs[0].sprite = Global.LoadSprite(picturelist[int.Parse(b4s[0])]);
        box4imgs[1].sprite = Global.LoadSprite(picturelist[int.Parse(b4s[2])]);
        box4imgs[2].sprite = Global.LoadSprite(picturelist[int.Parse(b4s[4])]);
        box4imgs[3].sprite = Global.LoadSprite(picturelist[int.Parse(b4s[6])]);
        box4imgs[0].color = colorlist[int.Parse(b4s[1])];
        box4imgs[1].color = colorlist[int.Parse(b4s[3])];
        box4imgs[2].color = colorlist[int.Parse(b4s[5])];
        box4imgs[3].color = colorlist[int.Parse(b4s[7])];


        // choosed is an inherited field polled below; resetting it here stops a click from the
        // previous trial from counting as this trial's pick.
        choosed = 0;
        reactiontime = 0;
        bool sloved = false;
        int op = 0;

        //CurrentAnswer["question"]添加此项
        data["choices"] = new JsonData();
        // Polls once per frame until a correct pick or numchoiceallowed wrong picks; the loop has
        // no time limit, so the trial waits as long as no box is chosen.
        while (!sloved && op < numchoiceallowed)
        {
            // reactiontime is not reset within the trial, so each latency counts from when the
            // boxes appeared: a wrong pick at 1200 ms followed by a correct one at 2000 ms records
            // 1200 and then 2000.
            reactiontime += Time.deltaTime * 1000;
            if (choosed == correctbox)
            {
                //第一次选择是否成功
                if (op == 0)
                {
                    firstchoicecorrect = "yes";
                }
                JsonData jd = new JsonData();
                jd["choicenumber"] = op + 1;
                jd["correct"] = "yes";
                jd["boxchosen"] = choosed;
                jd["choicelatency"] = (int)reactiontime;

                data["choices"].Add(jd);
                // Only assessed trials add to the score totals, and correcttime gains only the
                // latency of correct picks.
                if (assessed == "yes")
                {
                    correcttime += reactiontime;
                    correctnumber++;
                }
                anychoicecorrect = "yes";
                // The feedback flash runs alongside and is not awaited, so the loop still exits on
                // this frame.
                StartCoroutine(ShowRightOrWrong(true));
                sloved = true;
            }
            else if (choosed != 0)
            {
                if (op == 0)
                {
                    firstchoicecorrect = "no";
                }
                JsonData jd = new JsonData();
                jd["choicenumber"] = op + 1;
                jd["correct"] = "no";
                jd["boxchosen"] = choosed;
                jd["choicelatency"] = (int)reactiontime;
                //CurrentAnswer["question"]添加此项，试次添加此项
                data["choices"].Add(jd);
                // Counting the wrong pick and clearing choosed lets the next click register;
                // without the reset the same wrong box would be recorded again on every frame.
                op++;
                choosed = 0;
                StartCoroutine(ShowRightOrWrong(false));
            }
            yield return null;
        }
        // Counted after the loop, so every assessed trial adds to assessquenumber whether or not
        // it was solved.
        if (assessed == "yes")
        {
            assessquenumber++;
        }

        //抹去图形
        qimgs[0].gameObject.SetActive(false);
        qimgs[1].gameObject.SetActive(false);
        qimgs[2].gameObject.SetActive(false);
        qimgs[3].gameObject.SetActive(false);

        btn1.interactable = false;
        btn2.interactable = false;
        btn3.interactable = false;
        btn4.interactable = false;
        box1imgs[0].gameObject.SetActive(false);
        box1imgs[1].gameObject.SetActive(false);
        box1imgs[2].gameObject.SetActive(false);
        box1imgs[3].gameObject.SetActive(false);
        box2imgs[0].gameObject.SetActive(false);
        box2imgs[1].gameObject.SetActive(false);
        box2imgs[2].gameObject.SetActive(false);
        box2imgs[3].gameObject.SetActive(false);
        box3imgs[0].gameObject.SetActive(false);
        box3imgs[1].gameObject.SetActive(false);
        box3imgs[2].gameObject.SetActive(false);
        box3imgs[3].gameObject.SetActive(false);
        box4imgs[0].gameObject.SetActive(false);
        box4imgs[1].gameObject.SetActive(false);
        box4imgs[2].gameObject.SetActive(false);
        box4imgs[3].gameObject.SetActive(false);
        // Hides the feedback panel even if a 0.25 s flash is still running.
        correctpanel.gameObject.SetActive(false);

        // The outcome flags and the choices list are written into the trial's own JsonData before
        // RecordOperate receives it.
        data["firstchoicecorrect"] = firstchoicecorrect;
        data["anychoicecorrect"] = anychoicecorrect;
        RecordOperate(data);
        yield return null;
    }

    //展示对错的图像
    IEnumerator ShowRightOrWrong(bool val)
    {
        // Shows the right or wrong sprite on correctpanel for 0.25 s; callers start it without
        // waiting for it to finish.
        correctpanel.gameObject.SetActive(true);
        if (val)
        {
            correctpanel.sprite = rightimg;
        }
        else
        {
            correctpanel.sprite = wrongimg;
        }
        yield return new WaitForSeconds(0.25f);
        correctpanel.gameObject.SetActive(false);
    }

}
