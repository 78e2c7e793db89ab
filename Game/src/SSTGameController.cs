/*
 * Runs a stop-signal test: the player taps the button matching a left or right arrow, and on some
 * trials a sound plays after a set delay telling them not to respond. StartTest runs 21 blocks.
 * For each block, CreatQuestion builds 16 trials and their stop-signal delays, ShowQuestion steps
 * through them, and ShowSingleQuestion shows the arrow, times the response and scores the trial.
 * The ssd list is shared between CreatQuestion and the trials it builds, and ShowSingleQuestion
 * polls the choosed field, reading 1 as left and 2 as right. Records go through RecordOperate into
 * operatejson, are grouped per block into AnswerList, and are uploaded at the end.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;
/**********************************

File Name:  SSTGameController.cs 


Attach this script as a parent to the game object. 

 *********************************/




/// <summary>
/// SST停止信号任务
/// </summary>
public class SSTGameController : AssessmentTest  
{
	/// <summary>
	/// The preemptdelay(ms).
	/// </summary>
	const int preemptdelay=100;

	/// <summary>
	/// The responsedurationallowed(ms).
	/// </summary>
	const int responsedurationallowed=2100;
	
	/// <summary>
	/// The prestimulusdelay(ms).
	/// </summary>
	const int prestimulusdelay=500;

	/// <summary>
	/// The subblockid.
	/// </summary>
	int subblocknumber;

	/// <summary>
	/// The assessed.
	/// </summary>
	string assessed;

	/// <summary>
	/// The trialnumber.
	/// </summary>
	int trialnumber;

	/// <summary>
	/// The rstarttrial.
	/// </summary>
	string restartedtrial;

	/// <summary>
	/// The GOstimulus.
	/// </summary>
	string GOstimulus;

	/// <summary>
	/// The buttonresponse.
	/// </summary>
	string buttonresponse;

	/// <summary>
	/// The trial response.
	/// </summary>
	string trialresponse;

	/// <summary>
	/// The reaction time.
	/// </summary>
	int treactiontime;

	/// <summary>
	/// The stoptrialseries.
	/// </summary>
	int stoptrialseries;

	/// <summary>
	/// The nominalssd.
	/// </summary>
	int nominalssd;

	/// <summary>
	/// The measuredssd.
	/// </summary>
	int measuredssd;

	/// <summary>
	/// The falsedstop.
	/// </summary>
	string falledstop;

	#region 界面

	/// <summary>
	/// The leftarrow.
	/// </summary>
	Sprite leftarrow;

	/// <summary>
	/// The rightarrow.
	/// </summary>
	Sprite rightarrow;
	
	/// <summary>
	/// The curtexture.
	/// </summary>
	Sprite curtexture;

	/// <summary>
	/// The normalbtn.
	/// </summary>
	Sprite normalbtn;

	/// <summary>
	/// The lightbtn.
	/// </summary>
	Sprite lightbtn;

	/// <summary>
	/// The cente rimg.
	/// </summary>
	public Image centerimg;
	
	/// <summary>
	/// The bt n1.
	/// </summary>
	public GameObject btn1;
	
	/// <summary>
	/// The bt n2.
	/// </summary>
	public GameObject btn2;
	
	#endregion
	/// <summary>
	/// The ssd.
	/// </summary>
	List<int> ssd=new List<int>{-1,-1,-1,-1};
	
	#region CreatQuestion
	
	/// <summary>
	/// 生成题目.
	/// </summary>
	/// <returns>The question.</returns>
	/// <param name="index">题目numner.</param>
	/// <param name="mode">生成题目的模式.</param>
	public override JsonData CreatQuestion (int index,int mode)
	{
		JsonData data = new JsonData ();
		
		data["preemptdelay"]=preemptdelay;
		data["responsedurationallowed"]=responsedurationallowed;
		
		//16个试次
		int trialcount=16;
		// Eight of the 16 trial slots are picked for a left arrow and four for stop trials; the
		// two draws are separate, so a stop trial can have either arrow.
		List<int> stimulusorder=CreatRandomList(trialcount,trialcount/2);
		List<int> stoporder=CreatRandomList(trialcount,ssd.Count);
		
		data["subblocknumber"] = index;
		
		data["question"]=new JsonData();
		
		//本区块是否供SSD分析
		assessed="yes";

		// Mode 0 is the practice block, with no stop trials and no assessment.
		if(mode==0)
		{
			assessed="no";
			ssd[0]=-1;
			ssd[1]=-1;
			ssd[2]=-1;
			ssd[3]=-1;
		}
		else if(mode==1&&index<12)
		{
			// Mode 1 gives a fixed ladder that starts 50 ms earlier each block: block 2 gets 100,
			// 200, 400, 500 and block 11 gets -350, -250, -50, 50.
			ssd[0]=preemptdelay-(index-2)*50;
			ssd[1]=ssd[0]+preemptdelay;
			ssd[2]=ssd[1]+200;
			ssd[3]=ssd[2]+preemptdelay;
		}
		else
		{
			// Otherwise the first delay is a multiple of 50 from -250 to 150, since Range excludes
			// 4, and each later delay steps from the one before it through GetRandomValue.
			ssd[0]=UnityEngine.Random.Range(-5,4);
			ssd[0]*=50;
			ssd[1]=GetRandomValue(ssd[0]);
			ssd[2]=GetRandomValue(ssd[1]);
			ssd[3]=GetRandomValue(ssd[2]);
		}
		
		for(int i=0;i<trialcount;i++)
		{
			JsonData js = new JsonData ();
			
			js["trialnumber"]=i+1;

			js["GOstimulus"]=stimulusorder.Contains(i)?"left":"right";
			
			js["prestimulusdelay"]=prestimulusdelay;
			
			
			stoptrialseries=-1;
			nominalssd=-1;
			
			if(mode!=0&&stoporder.Contains(i))
			{
				// A stop trial's position in stoporder picks which of the four delays it uses; go
				// trials keep -1 in both fields.
				stoptrialseries=stoporder.IndexOf(i);
				nominalssd=ssd[stoptrialseries];
			}
			
			// This key is read back under the same spelling in ShowSingleQuestion, so both places
			// must change together.
			js["stopptrialseries"]=stoptrialseries;
			
			//predefined
			js["nominalssd"]=nominalssd;
			
			data["question"].Add(js);
		}
		
		data["assessed"]=assessed;
		
		return data;
	}
	#endregion

	/// <summary>
	/// 获取一个随机的ssd.
	/// </summary>
	/// <returns>The random value.</returns>
	/// <param name="val">The value.</param>
	private int GetRandomValue(int val)
	{
		// ran runs from 0 to 9: 9 adds 200 ms, 8 adds 50, 7 subtracts preemptdelay, and 0 to 6 add
		// preemptdelay, so a 100 ms step up is the likeliest result at 7 in 10.
		int ran=UnityEngine.Random.Range(0,10);
		if(ran>8)
		{
			return val+200;
			
		}
		else if(ran>7)
		{
			return val+50;
		}
		else if(ran>6)
		{
			return val-preemptdelay;
		}
		else
		{
			return val+preemptdelay;
		}
	}
	
	#region SpecialSceneInit
	
	/// <summary>
	/// Initialize the assessment.
	/// </summary>
	public override void SpecialSceneInit ()
	{
		AssessmentID = "1012";
		Assessmentname = "SST停止信号任务";

		leftarrow=Global.LoadSprite("Assessment/abgleftarrow");
		rightarrow=Global.LoadSprite("Assessment/abgrightarrow");

		normalbtn=Global.LoadSprite("Assessment/abgbtn");
		lightbtn=Global.LoadSprite("Assessment/abgbtnl");
		//试次区块数目
		questionlist=new List<int>{0,1,1,1,1,1,1,1,1,1,1,2,2,2,2,2,2,2,2,2,2};
		//21个区块,每块16个试次
		totalquenumber=336;
	}
	#endregion
	
	/// <summary>
	/// 开始测试
	/// </summary>
	public override IEnumerator StartTest ()
	{
		//开始计时
		teststarttime = Global.ComTime();
		
		//问题显示条
		qtext.gameObject.SetActive(false);
		
		// questionlist holds one mode per block: block 1 is practice, blocks 2 to 11 use mode 1
		// and blocks 12 to 21 use mode 2.
		for(int i=0;i<questionlist.Count;i++)
		{
			blockindex=i+1;
			qtext.gameObject.SetActive(true);
			
			if(blockindex==1)
			{
				qtext.text="根据箭头方向点击按钮";
			}
			else
			{
				qtext.text="根据箭头方向点击按钮，听到声音，停止本次操作";
			}
			if(blockindex==1)
			{
				Result.gameObject.SetActive(true);
				Result.text="即将开始，时间：3s";
				yield return new WaitForSeconds(1f);
				Result.text="即将开始，时间：2s";
				yield return new WaitForSeconds(1f);
				Result.text="即将开始，时间：1s";
				yield return new WaitForSeconds(1f);
				Result.gameObject.SetActive(false);
			}
			else
			{
				Result.gameObject.SetActive(true);
				Result.text="即将进入下一阶段，时间：3s";
				yield return new WaitForSeconds(1f);
				Result.text="即将进入下一阶段，时间：2s";
				yield return new WaitForSeconds(1f);
				Result.text="即将进入下一阶段，时间：1s";
				yield return new WaitForSeconds(1f);
				Result.gameObject.SetActive(false);
			}
			
			qtext.gameObject.SetActive(false);
			
			GamePanel.SetActive(true);

			//生成程序数据
			CurrentQuestion = CreatQuestion (blockindex,questionlist[blockindex-1]);
			
			// Each block's JSON from CreatQuestion drives ShowQuestion, and the panel is hidden
			// again between blocks.
			yield return StartCoroutine(ShowQuestion(CurrentQuestion));
			
			GamePanel.SetActive(false);
		}
		
		//测试结束
		testendtime=Global.ComTime();
		durationtime=testendtime-teststarttime;
		
		// Score and correct rate count every trial in all 21 blocks, practice included, over the
		// fixed 336; 300 correct gives a score of about 133.9. averagetime is a float division, so
		// zero correct trials gives infinity rather than an exception.
		score = 150f*correctnumber / totalquenumber;
		averagetime=correcttime*1.0f/1000/correctnumber;
		correctrate = correctnumber*1.0f / totalquenumber;

		
		#region analysis
		
		JsonData payloaddata=new JsonData();
		payloaddata["assessmentid"]=AssessmentID;
		payloaddata["answerlist"]=new JsonData();
		for(int i=0;i<AnswerList.Count;i++)
		{
			payloaddata["answerlist"].Add(AnswerList[i]);
		}
		payloaddata["teststarttime"]=teststarttime;
		payloaddata["testendtime"]=testendtime;
		payloaddata["durationtime"]=durationtime;	
		payloaddata["gender"]=PlayerPrefs.GetString("AssessTesterGender");
		payloaddata["age"]=PlayerPrefs.GetInt("AssessTesterAges");
		payloaddata["Assessmentname"]=Assessmentname;
		payloaddata["correctrate"]=correctrate;
		payloaddata["averagetime"]=averagetime;
		payloaddata["score"]=score;
		
		// The payload has the same shape as the spatial span test's: per-block answers, timing,
		// tester profile and summary figures.
		LoginManager.GetInstance().UploadAssessmentData(payloaddata, ResultCallback);
		
		#endregion
		
		
		
		
		ResultPanel.SetActive(true);
		
		scoretext.text=score.ToString("F0");
		percentagetext.text="0%";
		fillimg.fillAmount=0;
		
		avtimetext.text=averagetime.ToString("F1")+"s";
		correctratetext.text=(correctrate*100).ToString("F1")+"%";
		totalnumbertext.text=totalquenumber+string.Empty;
		yield return null;
		
	}
	
	/// <summary>
	/// Points the down.
	/// </summary>
	/// <param name="img">Image.</param>
	public void PointDown(Image img)
	{
		// PointDown and PointUp swap a button between its lit and normal sprites.
		img.sprite=lightbtn;
	}
	
	/// <summary>
	/// Points the up.
	/// </summary>
	/// <param name="img">Image.</param>
	public void PointUp(Image img)
	{
		img.sprite=normalbtn;
	}
	/// <summary>
	/// 展示题目.
	/// </summary>
	/// <returns>The question.</returns>
	/// <param name="data">数据.</param>
	public override IEnumerator ShowQuestion(JsonData data)
	{
		
		//生成箭头和按键位置等		
		btn1.SetActive(true);
		btn2.SetActive(true);
		
		
		subblocknumber=(int)data["subblocknumber"];
		
		// assessed comes from the block JSON, so it follows the mode CreatQuestion was given.
		assessed=data["assessed"].ToString();
		
		CurrentAnswer = new JsonData ();
		CurrentAnswer["preemptdelay"] = data["preemptdelay"];
		CurrentAnswer["responsedurationallowed"] = data["responsedurationallowed"];
		CurrentAnswer["subblocknumber"] = subblocknumber;
		CurrentAnswer["assessed"] = assessed;
		CurrentAnswer["question"]=new JsonData();
		operatejson=new JsonData();
		
		bonus=0;
		
		bool finished = false;
		int n=0;
		
		while(!finished)
		{

			//start test
			yield return new WaitForSeconds(0.5f);
			
			// Each trial's JSON object from CreatQuestion is passed in, and its results are
			// written into it before RecordOperate.
			yield return StartCoroutine(ShowSingleQuestion(data["question"][n]));
			
			// The trial index moves on only when restartedtrial is "no", which ShowSingleQuestion
			// sets at the start of each trial.
			if(restartedtrial=="no")
			{
				n++;
			}
			
			
			if(n>=data["question"].Count)
			{
				finished=true;
			}
			
			// Progress counts every trial run against the fixed total of 336.
			curquenumber++;
			
			ProcessImg.fillAmount = curquenumber*1.0f / totalquenumber;
			yield return null;
		}
		
		for(int i=0;i<operatejson.Count;i++)
		{
			CurrentAnswer["question"].Add (operatejson[i]);
		}
		AnswerList.Add (CurrentAnswer);
	}
	/// <summary>
	/// Shows the single question.
	/// </summary>
	/// <returns>The single question.</returns>
	/// <param name="data">Data.</param>
	public override IEnumerator ShowSingleQuestion(JsonData data)
	{

		trialnumber=(int)data["trialnumber"];
		restartedtrial="no";
		GOstimulus=data["GOstimulus"].ToString();
		stoptrialseries=(int)data["stopptrialseries"];
		nominalssd=(int)data["nominalssd"];
		measuredssd=-1;

		//prestimulusdelay后在中心显示箭头
		centerimg.gameObject.SetActive(false);
		// A 500 ms blank screen comes before each arrow.
		yield return new WaitForSeconds((int)data["prestimulusdelay"]/1000f);
		curtexture=GOstimulus=="left"?leftarrow:rightarrow;
		centerimg.sprite=curtexture;
		centerimg.gameObject.SetActive(true);

		//wait for user response

		choosed=0;
		reactiontime=0;

		// Runs once per frame until choosed changes or the 2100 ms limit passes, adding the frame
		// time in milliseconds after the stop check.
		while(choosed==0)
		{
			//停止试次：到nominalssd响停止信号(负的ssd随箭头响)，measuredssd记实际时刻
			if(stoptrialseries>=0&&measuredssd==-1&&reactiontime>=nominalssd)
			{
				// The check runs before reactiontime advances, so a delay of zero or less sounds
				// on the first frame with measuredssd 0. Otherwise measuredssd is the first frame
				// time at or past the nominal delay, which can overshoot it by up to one frame.
				SoundManager.GetInstance().Ticks();
				measuredssd=(int)reactiontime;
			}
			reactiontime+=Time.deltaTime*1000;
			
			//trail长达2100ms未响应,记为未按键
			if(reactiontime>=responsedurationallowed)
			{
				// -1 marks a trial with no button press.
				choosed=-1;
			}
			yield return null;
		}

		//1左键,2右键
		buttonresponse=choosed==1?"left":choosed==2?"right":"none";
		treactiontime=(int)reactiontime;
		// falledstop is "yes" only when a stop trial got a press.
		falledstop=stoptrialseries>=0&&choosed!=-1?"yes":"no";
		//go试次按箭头方向为正确,停止试次不按为正确
		trialresponse=(stoptrialseries>=0?choosed==-1:buttonresponse==GOstimulus)?"correct":"incorrect";
		// A timeout on a go trial gives "none", which never matches the arrow, so it is scored
		// incorrect. A correctly withheld stop trial adds its full wait of at least 2100 ms to
		// correcttime.
		if(trialresponse=="correct")
		{
			correctnumber++;
			correcttime+=reactiontime;
		}
		// The results are written into the same trial node that CreatQuestion built, so each
		// record holds both the plan and the outcome.
		data["restartedtrial"]=restartedtrial;
		data["buttonresponse"]=buttonresponse;
		data["treactiontime"]=treactiontime;
		data["trialresponse"]=trialresponse;
		data["measuredssd"]=measuredssd;
		data["falledstop"]=falledstop;
		RecordOperate(data);

		//隐藏中心区域
		centerimg.gameObject.SetActive(false);

		qtext.text=string.Empty;

		yield return null;

	}

}
