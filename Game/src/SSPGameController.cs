/*
 * Runs a spatial span memory test as a chain of coroutines. SpecialSceneInit shuffles the box
 * layout once. StartTest then loops over blocks of growing span, ShowQuestion gives each block up
 * to three attempts, and ShowSingleQuestion flashes a random sequence of boxes and then collects
 * the same number of clicks. Choose, Press, Press2, Release and Release2 are UI callbacks that
 * write the shared choosed field and swap box visuals; they act only while btninteractable is
 * true, which ShowSingleQuestion sets after the presentation. Click records go through
 * RecordOperate into operatejson, are grouped per block into AnswerList, and StartTest uploads
 * them with the summary scores.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;


/**********************************

File Name:  SSPGameController.cs 


Attach this script as a parent to the game object. 

 *********************************/




/// <summary>
/// SSP空间跨度
/// </summary>
public class SSPGameController : AssessmentTest  
{
	/// <summary>
	/// The clock time displayed (ms).
	/// </summary>
	const int displayduration = 3000;
	
	/// <summary>
	/// The span.
	/// </summary>
	int span;

	/// <summary>
	/// The assessed.
	/// </summary>
	string assessed;

	/// <summary>
	/// The spanpassed.
	/// </summary>
	string spanpassed;

	/// <summary>
	/// The seconds response required.
	/// </summary>
	int memorydelay;

	/// <summary>
	/// The attemptpassed.
	/// </summary>
	string attemptpassed;

	/// <summary>
	/// The choice.
	/// </summary>
	int choice;

	/// <summary>
	/// The presentationorder.
	/// </summary>
	int presentationorder;

	/// <summary>
	/// The correctbox.
	/// </summary>
	int correctbox;

	/// <summary>
	/// The chosenbox.
	/// </summary>
	int chosenbox;

	/// <summary>
	/// The choicetype.
	/// </summary>
	string choicetype;

	/// <summary>
	/// The choicelatency.
	/// </summary>
	int choicelatency;

	/// <summary>
	/// The presentationmode.
	/// </summary>
	string presentationmode;

	/// <summary>
	/// The boxeslist.
	/// </summary>
	public List<RectTransform> boxeslist=new List<RectTransform>();

	/// <summary>
	/// The boxeslist2.
	/// </summary>
	public List<RectTransform> boxeslist2=new List<RectTransform>();

	/// <summary>
	/// The imgeslist.
	/// </summary>
	public List<Image> imgeslist=new List<Image>();

	/// <summary>
	/// The imgeslist2.
	/// </summary>
	public List<Image> imgeslist2=new List<Image>();

	/// <summary>
	/// The locationorders.
	/// </summary>
	List<int> locationorders=new List<int>();

	/// <summary>
	/// The offsets.
	/// </summary>
	List<Vector2> offsets=new List<Vector2>();

	/// <summary>
	/// The bgcolor.
	/// </summary>
	Color32 bgcolor=new Color32(24,53,61,255);

	/// <summary>
	/// The btninteractable.
	/// </summary>
	bool btninteractable;

	/// <summary>
	/// The imgcover.
	/// </summary>
	Sprite imgcover;

	/// <summary>
	/// The imgrecover.
	/// </summary>
	Sprite imgrecover;

	/// <summary>
	/// Pass this time's test?
	/// </summary>
	bool passed;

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

		data["question"]=new JsonData();

		// Modes 1 and 3 expect recall in the shown order and 2 and 4 in reverse; 1 and 2 pause
		// 1000 ms before input, 3 and 4 pause 500 ms. Any other mode leaves presentationmode and
		// memorydelay as the previous call set them.
		switch (mode) 
		{
		case 1:
			presentationmode = "order";
			memorydelay = 1000;
			break;
		case 2:
			presentationmode = "reverse";
			memorydelay = 1000;
			break;
		case 3:
			presentationmode = "order";
			memorydelay = 500;
			break;
		case 4:
			presentationmode = "reverse";
			memorydelay = 500;
			break;
		}

		// The block's span comes straight from index, and ShowQuestion reads it back from the
		// returned JSON.
		span = index;

		data["span"] = span;
		data["presentationmode"] = presentationmode;
		data["memorydelay"] = memorydelay;

		return data;
	}

	#endregion

	#region SpecialSceneInit

	/// <summary>
	/// Initialize the assessment.
	/// </summary>
	public override void SpecialSceneInit()
	{
		SceneManager.GetInstance ().curscenename = "SSPTest";

		AssessmentID = "1010";
		Assessmentname = "SSP空间跨度";

		//生成本次测试的地址列表
		locationorders=CreatRandomList(15,12);

		imgcover=Global.LoadSprite("Assessment/sspbg");
		imgrecover=Global.LoadSprite("Assessment/sspag");

		//将图片与本次地址绑定
		for (int i = 0; i < locationorders.Count; i++) 
		{
			// locationorders maps stimulus slot i to a box index, so sprite ssp0 goes on box
			// locationorders[0] and so on; later code reaches boxes only through this mapping.
			imgeslist2[locationorders[i]].sprite=Global.LoadSprite("Assessment/ssp"+i.ToString());
		}

		//随机块偏移位置[-15%,15%]
		offsets.Clear ();
		// Each box gets one random offset of up to 15% of its parent panel's width and height. The
		// offset is kept in offsets by box index so StartTest can restore the same position in
		// every block.
		for (int i = 0; i < boxeslist2.Count; i++) 
		{
			RectTransform boxpanel=boxeslist2[i].parent.GetComponent<RectTransform>();

			offsets.Add(new Vector2(UnityEngine.Random.Range(-0.15f,0.15f)*boxpanel.rect.width,UnityEngine.Random.Range(-0.15f,0.15f)*boxpanel.rect.height));
			boxeslist2[i].anchoredPosition=offsets[i];

			boxeslist2[i].GetComponent<Image>().sprite=imgcover;
		}

		// totalquenumber starts at 3 and ShowQuestion raises it on passed blocks, so it works as
		// the progress-bar denominator rather than a fixed count.
		totalquenumber=3;

		// questionlist[0] is the starting span and questionlist[1] is the mode passed to
		// CreatQuestion; with 2 and 3 the test starts at span 2, ordered recall, 500 ms delay.
		questionlist=new List<int>{2,3};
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

		int index=0;
		int spannumber=questionlist[0];

		// Modes 3 and 4 allow 12 blocks and the others 9; the loop also ends early on the first
		// block that ShowQuestion reports as not passed.
		int spantotal=9;
		if(questionlist[1]==3||questionlist[1]==4)
		{
			spantotal=12;
		}

		passed = true;

		while(index<spantotal&&passed)
		{
			blockindex=index+1;
			
			// The first two blocks are practice at the starting span. From block 3 on, the span
			// grows by one per block, so with a start of 2, block 3 has span 3 and block 12 has
			// span 12.
			if(blockindex>2)
			{//供分析数据
				spannumber++;
				
				assessed="yes";
			}
			else
			{
				assessed="no";
			}

			qtext.gameObject.SetActive(true);
			switch(questionlist[1])
			{
			case 1:
				qtext.text="记住显示顺序，以同样的顺序点击方块，当前块数: "+spannumber;
				break;
			case 2:
				qtext.text="记住显示顺序，以相反的顺序点击方块，当前块数: "+spannumber;
				break;
			case 3:
				qtext.text="记住显示顺序，以同样的顺序点击方块，当前块数: "+spannumber;
				break;
			case 4:
				qtext.text="记住显示顺序，以相反的顺序点击方块，当前块数: "+spannumber;
				break;
			}

			// The first block shows a 3 second start countdown; later blocks show a 3 second
			// countdown to the next stage.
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

			// The first nine boxes in locationorders are always visible. Boxes beyond those appear
			// only while their slot is below the current span; at span 11, slots 9 and 10 show and
			// slot 11 hides. Every branch restores the position from offsets.
			for(int i=0;i<locationorders.Count;i++)
			{
				int key=locationorders[i];

				if(i<9)
				{
					boxeslist2[key].gameObject.SetActive(true);
					boxeslist2[key].anchoredPosition=offsets[key];
				}
				else if(i<spannumber)
				{
					boxeslist2[key].gameObject.SetActive(true);
					boxeslist2[key].anchoredPosition=offsets[key];
				}
				else
				{
					boxeslist2[key].gameObject.SetActive(false);
					boxeslist2[key].anchoredPosition=offsets[key];
				}
			}
			
			// CreatQuestion also sets the span, presentationmode and memorydelay fields, and
			// ShowQuestion reads the same values back from this JSON.
			CurrentQuestion = CreatQuestion(spannumber,questionlist[1]);

			yield return StartCoroutine(ShowQuestion(CurrentQuestion));

			GamePanel.SetActive(false);
			
			index++;
		}



		//测试结束
		testendtime=Global.ComTime();
		durationtime=testendtime-teststarttime;

		// These figures count only clicks from assessed blocks, tallied in ShowSingleQuestion.
		// They are float divisions, so zero assessed or zero correct clicks yields NaN or infinity
		// instead of an exception.
		correctrate = correctnumber * 1.0f / assessquenumber;
		// spannumber here is the span of the last block run; a correct rate of 0.8 with a final
		// span of 9 gives 150*0.8*9/12 = 90.
		score = 150 * correctrate * spannumber / 12.0f;
		averagetime=correcttime*1.0f/1000/correctnumber;

		#region analysis
		
		// The upload payload holds one answerlist entry per block from ShowQuestion, the tester's
		// gender and age from PlayerPrefs, and the summary figures.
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
		
		LoginManager.GetInstance().UploadAssessmentData(payloaddata, ResultCallback);
		
		#endregion
		
		
		
		// The result panel shows the score rounded to a whole number and the average time and
		// correct rate to one decimal.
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
	/// Choose the specified obj.
	/// </summary>
	/// <param name="obj">Object.</param>
	public void Choose(RectTransform obj)
	{
		// A click counts only after the presentation has ended (btninteractable) and only on a box
		// whose button is enabled.
		if(btninteractable&&obj.GetComponentInParent<Button>().interactable)
		{
			// Writing choosed releases the wait loop in ShowSingleQuestion, which resets it to -1
			// before each click.
			choosed=boxeslist2.IndexOf(obj);
			
			// All boxes are re-enabled and then only the chosen one is disabled, so the same box
			// can't be clicked twice in a row but can be chosen again later.
			for(int i=0;i<boxeslist2.Count;i++)
			{
				boxeslist2[i].GetComponent<Button>().interactable=true;
			}
			
			boxeslist2[choosed].GetComponent<Button>().interactable=false;
		}
	}

	/// <summary>
	/// Press the specified img.
	/// </summary>
	/// <param name="img">Image.</param>
	public void Press(Image img)
	{
		// Press and Release switch the overlay image between fully opaque and fully transparent
		// while a box is held.
		if(btninteractable&&img.GetComponentInParent<Button>().interactable)
		{
			img.color=new Color32(255,255,255,255);
		}
	}

	/// <summary>
	/// Press2 the specified bgimg.
	/// </summary>
	/// <param name="bgimg">Bgimg.</param>
	public void Press2(Image bgimg)
	{
		// Press2 and Release2 swap the box background between imgrecover and imgcover, the same
		// sprites that highlight a box during the presentation.
		if(btninteractable&&bgimg.GetComponent<Button>().interactable)
		{
			bgimg.sprite=imgrecover;
		}
	}

	/// <summary>
	/// Release the specified img.
	/// </summary>
	/// <param name="img">Image.</param>
	public void Release(Image img)
	{
		if(btninteractable&&img.GetComponentInParent<Button>().interactable)
		{
			img.color=new Color32(255,255,255,0);
		}
	}

	/// <summary>
	/// Release2 the specified bgimg.
	/// </summary>
	/// <param name="bgimg">Bgimg.</param>
	public void Release2(Image bgimg)
	{
		if(btninteractable&&bgimg.GetComponent<Button>().interactable)
		{
			bgimg.sprite=imgcover;
		}
	}

	/// <summary>
	/// 展示题目.
	/// </summary>
	/// <returns>The question.</returns>
	/// <param name="data">数据.</param>
	public override IEnumerator ShowQuestion(JsonData data)
	{
		
		span=(int)data["span"];
		
		presentationmode=data["presentationmode"].ToString();
		
		memorydelay=(int)data["memorydelay"];
		
		CurrentAnswer = new JsonData ();
		CurrentAnswer["span"] = span;
		// Blocks 1 and 2 are practice, which matches the assessed value StartTest set for the same
		// block.
		if(blockindex<3)
		{
			assessed="no";
		}
		else
		{
			assessed="yes";
		}
		CurrentAnswer["assessed"] = assessed;
		CurrentAnswer["question"]=new JsonData();
		operatejson=new JsonData();
		
		bool finished = false;
		int n=0;
		
		// Each pass is one attempt with a fresh random sequence; passed is cleared first so only
		// ShowSingleQuestion can set it.
		while(!finished)
		{
			passed=false;
			JsonData js = new JsonData ();
			
			//start test
			
			yield return new WaitForSeconds(1f);
			
			yield return StartCoroutine(ShowSingleQuestion(js));

			n++;
			
			if(assessed=="yes")
			{
				// An assessed block fails after three failed attempts, and a pass on any attempt
				// ends it.
				if(n>=3&&passed==false)
				{
					finished=true;
				}
				
				if(passed==true)
				{
					// With a 500 ms delay the count grows on every passed block; with a 1000 ms
					// delay it grows only while it is below 9.
					if(memorydelay!=1000||totalquenumber<9||(memorydelay==500&&totalquenumber>=20))
					{
						totalquenumber++;
					}
					
					finished=true;
					
					// The block score shrinks with the attempt number: with span 5, a pass on
					// attempt 1 adds 5*itemscore and a pass on attempt 3 adds 5*itemscore/3.
					score+=span*itemscore*(4-n)/3.0f;
				}
			}
			else
			{
				// Practice blocks get one attempt and always count as passed, so StartTest never
				// stops on them.
				finished=true;
				passed=true;
			}
			
			yield return null;
		}
		
		// curquenumber grows once per block and is shown against the current totalquenumber.
		curquenumber++;
		ProcessImg.fillAmount = curquenumber*1.0f / totalquenumber;
		
		spanpassed=passed?"yes":"no";
		CurrentAnswer["spanpassed"] = spanpassed;
		// operatejson collects the records that RecordOperate wrote during this block's attempts,
		// and they are copied into the block answer.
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
		
		// For spans up to 9, the sequence is drawn from the first nine slots of locationorders,
		// the ones always visible. Above 9 it is drawn from span slots, which matches the boxes
		// StartTest shows.
		List<int> stimulusorder=new List<int>();
		
		if(span<=9)
		{
			stimulusorder=CreatRandomList(9,span);
		}
		else
		{
			stimulusorder=CreatRandomList(span,span);
		}
		
		// All boxes are locked and the overlays hidden, so clicks during the presentation are
		// ignored.
		for(int i=0;i<boxeslist2.Count;i++)
		{
			boxeslist2[i].GetComponent<Button>().interactable=false;
		}
		
		for(int i=0;i<imgeslist2.Count;i++)
		{
			imgeslist2[i].color=new Color32(255,255,255,0);
		}
		
		btninteractable=false;
		
		List<int> selectedboxes=new List<int>();
		
		// In reverse mode the list is shown from its end, but clicks are still scored against
		// stimulusorder from its start, so the expected clicks run opposite to what was shown.
		if(presentationmode=="order")
		{
			
			for(int i=0;i<stimulusorder.Count;i++)
			{
				int key=locationorders[stimulusorder[i]];
				
				selectedboxes.Add(key);
				
				// Each box stays lit for 3 seconds, matching displayduration, and is then covered
				// again.
				boxeslist2[key].GetComponent<Image>().sprite=imgrecover;
				imgeslist2[key].color=new Color(255,255,255,255);
				yield return new WaitForSeconds(3);
				imgeslist2[key].color=new Color(255,255,255,0);
				boxeslist2[key].GetComponent<Image>().sprite=imgcover;
			}
			
		}
		else if(presentationmode=="reverse")
		{
			for(int i = stimulusorder.Count-1;i>=0;i--)
			{
				int key=locationorders[stimulusorder[i]];
				
				selectedboxes.Add(key);
				
				boxeslist2[key].GetComponent<Image>().sprite=imgrecover;
				imgeslist2[key].color=new Color(255,255,255,255);
				yield return new WaitForSeconds(3);
				imgeslist2[key].color=new Color(255,255,255,0);
				boxeslist2[key].GetComponent<Image>().sprite=imgcover;
			}
		}
		
		qtext.gameObject.SetActive(true);
		if(presentationmode=="order")
		{
			qtext.text="该按顺序点了~";
		}
		else if(presentationmode=="reverse")
		{
			qtext.text="该按相反的顺序点了~";
		}
		
		// The memory delay from CreatQuestion is the pause between the prompt and the moment input
		// opens.
		yield return new WaitForSeconds(memorydelay/1000.0f);
		
		qtext.gameObject.SetActive(false);
		
		for(int i=0;i<boxeslist2.Count;i++)
		{
			boxeslist2[i].GetComponent<Button>().interactable=true;
		}
		btninteractable=true;
		
		// passed starts true and turns false on the first wrong click. It never turns back, and
		// all span clicks are still collected.
		passed=true;
		int n=0;
		data["memorydelay"]=memorydelay;
		data["operate"]=new JsonData();
		
		// reactiontime is zeroed once per attempt, not per click, so each choicelatency counts
		// from when input opened; clicks at 800 ms and 1500 ms record 800 and 1500.
		reactiontime=0;
		
		while(n<span)
		{
			JsonData operate = new JsonData ();
			
			choosed=-1;
			
			// Polls once per frame until Choose writes a box index, adding the frame time in
			// milliseconds.
			while(choosed==-1)
			{
				reactiontime+=Time.deltaTime*1000;
				yield return null;
			}
			
			choice=n+1;
			
			operate["choice"] = choice;
			
			operate["displayduration"] = displayduration;
			
			if(presentationmode=="order")
			{
				presentationorder=n+1;
			}
			else if(presentationmode=="reverse")
			{
				// In reverse mode the nth click matches the (span-n)th box shown; with span 4, the
				// first click should be the fourth box shown.
				presentationorder=span-n;
			}
			operate["presentationorder"] = presentationorder;
			
			correctbox=locationorders[stimulusorder[n]];
			operate["correctbox"] = correctbox;
			
			chosenbox=choosed;
			operate["chosenbox"] = chosenbox;
			
			if(correctbox==chosenbox)
			{
				choicetype="correct";
				if(assessed=="yes")
				{
					correctnumber++;
					correcttime+=reactiontime;
				}
			}
			else
			{
				// A wrong click on a box from this sequence counts as wrongorder, and a click on
				// any other box counts as invalidbox.
				if(selectedboxes.Contains(chosenbox))
				{
					choicetype="wrongorder";

				}
				else
				{
					choicetype="invalidbox";
				}
				passed=false;
			}
			// Only assessed blocks add to the counts that StartTest divides for correctrate.
			if(assessed=="yes")
			{
				assessquenumber++;
			}
			operate["choicetype"] = choicetype;
			
			choicelatency=(int)reactiontime;
			operate["choicelatency"] = choicelatency;
			
			attemptpassed=passed?"yes":"no";
			operate["attemptpassed"] = attemptpassed;
			
			data["operate"].Add(operate);
			
			
			n++;
		}
		
		// The attempt record, holding every click, goes to RecordOperate, which fills operatejson
		// for ShowQuestion.
		RecordOperate(data);
		
		
		// Overlays and covers are reset so the next attempt or block starts with every box hidden.
		for(int i=0;i<imgeslist2.Count;i++)
		{
			imgeslist2[i].color=new Color32(255,255,255,0);
		}
		
		for(int i=0;i<boxeslist2.Count;i++)
		{
			boxeslist2[i].GetComponent<Image>().sprite=imgcover;
		}
		yield return null;
	}
}
