/*
 * Runs a two-block picture recognition memory test. StartTest loops over the blocks: for each one,
 * CreatQuestion builds twelve trials, and StartTest then awaits ShowQuestion. ShowQuestion first
 * shows every target picture in turn, then awaits ShowSingleQuestion for each forced choice
 * between a target and its paired distractor. Each trial updates the shared counters
 * correctnumber, assessquenumber and correcttime. After both blocks, StartTest turns those
 * counters into the score, the average time and the uploaded payload. ShowQuestion only reads the
 * JsonData that CreatQuestion returns, so a block must be built before it is shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using LitJson;

public class PRMGameController: AssessmentTest
{
	/// <summary>
	/// Milliseconds each picture stays up in the presentation phase. It is stored on every trial
	/// and added to the elapsed-time count in ShowSingleQuestion, while the presentation loop
	/// itself waits a literal 3 seconds.
	/// </summary>
	const int displayduration = 3000;
	const int choicenumber = 12;
	const int picturenumber = 18;
	int problem;

	int choice;
	int presentationorder;
	string correctlocation;
	int correctstimulus;
	int distractorstimulus;

	string correct;
	int choiceduration;
	int timesincepresentation;
	public Image centerimg;
	public Image centerpanel;
	public Image btn1;
	public Image btn2;
	public GameObject btnobj1;
	public GameObject btnobj2;
	public Image correctpanel;
	float sincereactiontime;

	//每次测试的时候生成的题目内容并不发送，等到测试内容展示结束之后，向openapi提交相关数据
	public override JsonData CreatQuestion(int index, int mode)
	{
		JsonData ques = new JsonData();
		ques["problem"] = index;
		ques["question"] = new JsonData();
		// Each pair has two neighbouring ids, entry*2+1 and entry*2+2, so the target and
		// distractor of a trial always come from the same pair. For example, an entry of 5 with
		// the target side rolled as 2 gives target 12 and distractor 11.
		List<int> rnarr = CreatRandomList(picturenumber,choicenumber);
		for(int i=0; i< choicenumber; i++)
		{
			JsonData sinques = new JsonData();
			sinques["choice"] = i+1;
			sinques["displayduration"] = displayduration;
			// Index 0 gets presentation order 12 and index 11 gets 1. ShowQuestion shows the list
			// from the last index down, so the first trial tested is the picture shown last.
			sinques["presentationorder"] = choicenumber-i;
			//正确图片左右是随机的
			int correct = UnityEngine.Random.Range(1,3);
			sinques["correctstimulus"] = rnarr[i]*2 + correct;
			//干扰图片与正确图片左右相反
			int distractor = (correct == 1) ?2 :1;
			sinques["distractorstimulus"] = rnarr[i]*2 + distractor;
			//正确答案是左右是随机的
			int leftright = UnityEngine.Random.Range(1,3);
			string str = (leftright == 1) ?"left" :"right";
			sinques["correctlocation"] = str;
			ques["question"].Add(sinques);
		}
		return ques;
	}
	public override void SpecialSceneInit()
	{
		SceneManager.GetInstance().curscenename = "PRMTest";
		AssessmentID = "1006";
		Assessmentname = "PRM图案识别记忆";
		// Two blocks of twelve choices; ShowQuestion divides curquenumber by this to fill the
		// progress bar.
		totalquenumber = 24;
		// Each entry is one block, and its value is passed to CreatQuestion as the mode argument.
		questionlist = new List<int>{1, 1};//2个阶段
		btnobj1.GetComponent<Image>().sprite = Global.LoadSprite("Assessment/prmframe");
		btnobj2.GetComponent<Image>().sprite = Global.LoadSprite("Assessment/prmframe");
		centerpanel.sprite = Global.LoadSprite("Assessment/prmframe");
	}
	public override IEnumerator StartTest()
	{
		teststarttime = Global.ComTime();
	//一共2个阶段。
		qtext.gameObject.SetActive(false);
		for(int i=0; i<questionlist.Count; i++)
		{
			blockindex = i+1;//阶段的序号
            qtext.gameObject.SetActive(true);
			switch(blockindex)
			{
			case 1:
				qtext.text = "记住图片，选择出现过的图片";
				break;
			case 2:
				qtext.text = "记住图片，选择出现过的图片";
				break;
			}
            //显示出提示计时
            if(blockindex == 1)
            {
                // Only the first block gets this start countdown; later blocks take the next-stage
                // wording. Both run three one-second steps before the trials begin.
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
			// The block is regenerated here with fresh random draws. The coroutine is awaited, so
			// the next block's countdown starts only after every choice of this one is answered.
			CurrentQuestion = CreatQuestion(blockindex, questionlist[blockindex-1]);
			yield return StartCoroutine(ShowQuestion(CurrentQuestion));
			GamePanel.SetActive(false);
		}
		
		testendtime = Global.ComTime();
		durationtime = testendtime - teststarttime;
		// Trace: 20 correct of 24 gives a rate of about 0.833 and a score of 125. With 30000 ms of
		// summed correct reaction time, the average is 30000 / 1000 / 20 = 1.5 s.
		correctrate = (float)correctnumber*1.0f/ (float)assessquenumber;
		score = 150.0f*correctrate;
		averagetime = ((float)correcttime*1.0f/ (float)1000.0)/ (float)correctnumber;
		JsonData payloaddata = new JsonData();
		payloaddata["assessmentid"] = AssessmentID;
		payloaddata["answerlist"] = new JsonData();
		for(int i=0; i<AnswerList.Count; i++)
		{
			payloaddata["answerlist"].Add(AnswerList[i]);
		}
		payloaddata["teststarttime"] = teststarttime; 
		payloaddata["testendtime"] = testendtime;
		payloaddata["durationtime"] = durationtime;
        payloaddata["gender"] = PlayerPrefs.GetString("AssessTesterGender");
        payloaddata["age"] = PlayerPrefs.GetInt("AssessTesterAges");
        payloaddata["Assessmentname"] = Assessmentname;
		payloaddata["correctrate"] = (double)correctrate;
        payloaddata["averagetime"] = (double)averagetime;
        payloaddata["score"] = (double)score;
        LoginManager.GetInstance().UploadAssessmentData(payloaddata, ResultCallback);
        //显示结果界面 
		ResultPanel.SetActive(true);
		scoretext.text = score.ToString("F0");
		percentagetext.text = "0%";
		fillimg.fillAmount = 0.0f;
		avtimetext.text = averagetime.ToString("F1")+"s";
		correctratetext.text = (correctrate*100.0f).ToString("F1")+"%";
		totalnumbertext.text = totalquenumber+"";
		yield return null;
	}
	
	public override IEnumerator ShowQuestion(JsonData data)
	{
		problem = (int)data["problem"];
		// CurrentAnswer is appended to AnswerList only after all twelve choices, so a block
		// stopped partway adds no entry.
		CurrentAnswer = new JsonData();
		CurrentAnswer["problem"] = data["problem"];
		CurrentAnswer["question"] = new JsonData();
        qtext.gameObject.SetActive(true);
        #region presentation

		qtext.text = "记住图片";
        centerpanel.gameObject.SetActive(true);
		// Walks the trials from the last index to the first at 3 s per picture, so twelve pictures
		// take 36 s. Distractors are not shown in this phase.
		for(int i=data["question"].Count-1; i>=0; i--)
		{
			centerimg.sprite = Global.LoadSprite("Assessment/prm"+(int)data["question"][i]["correctstimulus"]);
			yield return new WaitForSeconds(3);
		}
        centerpanel.gameObject.SetActive(false);
        qtext.text = "选择出现过的图片";

		yield return new WaitForSeconds(2);
		
		#endregion presentation
        #region start choice
		operatejson = new JsonData();
		bonus = 0.0f;
		bool finished = false;
		int n = 0;
		// Starts at 2000 ms to cover the 2-second pause just before the first choice.
		sincereactiontime = 2000;
		while(!finished)
		{
			yield return StartCoroutine(ShowSingleQuestion(data["question"][n]));
			n++;
			if(n>= data["question"].Count)
			{
				finished = true;
			}
			// curquenumber is not reset here, so after the first block the bar stands at 12/24 and
			// reaches 24/24 at the end.
			curquenumber++;
			ProcessImg.fillAmount = (float)curquenumber*1.0f/ (float)totalquenumber;
			yield return null;
		}
		//复制一份操作数据，放到记录中
		for(int i=0; i<operatejson.Count; i++)
		{
			CurrentAnswer["question"].Add(operatejson[i]);
		}
		AnswerList.Add(CurrentAnswer);

		#endregion start choice
        qtext.gameObject.SetActive(false);

    }
	
	public override IEnumerator ShowSingleQuestion(JsonData data)
	{
		choice = (int)data["choice"];
		presentationorder = (int)data["presentationorder"];
		correct = string.Empty;
		choiceduration = 0;
		correctlocation = data["correctlocation"].ToString();
		correctstimulus = (int)data["correctstimulus"];
		distractorstimulus = (int)data["distractorstimulus"];
		btnobj1.SetActive(true);
		btnobj2.SetActive(true);
		// "left" puts the target on btn1 and the distractor on btn2; any other value puts the
		// target on btn2, which matches the right-hand check below.
		if(correctlocation == "left")
		{
			btn1.sprite = Global.LoadSprite("Assessment/prm"+correctstimulus);
			btn2.sprite = Global.LoadSprite("Assessment/prm"+distractorstimulus);
		}
		else
		{
			btn1.sprite = Global.LoadSprite("Assessment/prm"+distractorstimulus);
			btn2.sprite = Global.LoadSprite("Assessment/prm"+correctstimulus);
		}
		choosed = 0;
		reactiontime = 0.0f;
		// choosed is cleared to 0 and set outside this method. The loop advances one frame at a
		// time, adding frame time in ms, until choosed becomes nonzero.
		while(choosed == 0)
		{
			reactiontime += Time.deltaTime*1000.0f;
			sincereactiontime += Time.deltaTime*1000.0f;
			yield return null;
		}
		choiceduration = (int)reactiontime;
		// Trace for the first trial: a 2000 ms start plus a 1500 ms choice gives 3500, plus 3000
		// gives 6500 recorded. The 100 ms added after feedback then carries 6600 into the next
		// trial.
		sincereactiontime += displayduration;
		timesincepresentation = (int)sincereactiontime;
		// 1 is the left button and 2 the right. Any other nonzero value leaves correct empty,
		// which takes the wrong-answer branch below and still counts toward assessquenumber.
		if(choosed == 1)
		{
			if(correctlocation == "left")
			{
				correct = "yes";
			}
			else
			{
				correct = "no";
			}
		}
		else if(choosed == 2)
		{
			if(correctlocation == "right")
			{
				correct = "yes";
			}
			else
			{
				correct = "no";
			}
		}

		
		correctpanel.gameObject.SetActive(true);
		// Only correct answers add their reaction time to correcttime, so averagetime in StartTest
		// is the mean over correct choices.
		if(correct == "yes")
		{
			correctpanel.sprite = Global.LoadSprite("Assessment/dmsright");
			correctnumber ++;
			correcttime += reactiontime;
		}
		else
		{
			correctpanel.sprite = Global.LoadSprite("Assessment/dmswrong");
		}
		assessquenumber ++;
		// The response fields are written onto the trial's own JsonData before RecordOperate, so
		// the recorded entry carries both the stimulus setup and the answer.
		data["correct"] = correct;
		data["choiceduration"] = choiceduration;
		data["timesincepresentation"] = timesincepresentation;
		RecordOperate(data);
		


		yield return new WaitForSeconds(0.1f);
		sincereactiontime += 100;
		btnobj1.SetActive(false);
		btnobj2.SetActive(false);
		correctpanel.gameObject.SetActive(false);
		yield return null;
	}
}
