/*
 * Runs a three-block colour-word attention test. StartTest counts down before each block, builds
 * it with CreatQuestion using the mode from questionlist (1 word, 2 colour patch, 3 word in a
 * differing ink), and awaits ShowQuestion. Each block is one question entry whose order strings
 * hold an answer index per trial. ShowQuestion hands that entry to ShowSingleQuestion, which shows
 * each stimulus, waits for a choice and scores it. The assessmode field, set in ShowQuestion,
 * decides how ShowSingleQuestion draws and tallies each trial. The per-mode counters feed the
 * extra rates and times that StartTest uploads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using LitJson;
using UnityEngine.SceneManagement;

public class PassExpressiveAttentionController : AssessmentTest
{
	const int spacetime = 0;
	const int quenumber = 40;
	const int choicenumber = 4;
	int problemnumber;
	string assessed;//此题是否作为评估驱动题目预留分析数据
	string assessmode;//3种难度，text，color，mixture
	string textorder;//char array（存储0，1，2，3，对应颜色文字的显示）
	string colororder;//char array（存储0，1，2，3，对应颜色文字的显示）
	string answerorder;//char array（存储0，1，2，3，对应颜色文字的显示）
	/// <summary>
	/// Indices 0 to 3 line up across colorstore and textstore, so one index in an order string
	/// names the same colour for both the ink and the word.
	/// </summary>
	UnityEngine.Color32[] colorstore = {new UnityEngine.Color32(236,77,94,255),new UnityEngine.Color32(247,175,33,255),new UnityEngine.Color32(34,166,222,255),new UnityEngine.Color32(58,177,75,255)};
	string[] textstore = {"红","黄","蓝","绿"};
	//点击按钮产生的
	string questiontext;//点击时刻题干展示字符
	string questioncolor;//点击时刻
	string choicetext;//点击的按钮显示的字符
	int choiceduration;
	int choiceindex;//选择的结果
	int durationtolastresponse;//与上一题的开始和下一题开始的时间差（由于无效时间的存在，会大于选择时间choiceduration）
	string operatecorrect;//操作是否正确
	
	//运行中
	float tolastresponse;
	List<int> textlist = new List<int>();//选项随机出现的内容索引
	List<int> colorlist = new List<int>();//选项随机出现的内容索引
	//题干相关的物体
	public Image queImage;
	public Text queText;
	public List<Text> btntext = new List<Text>();
	//report
	float textcorrectrate;
	int textcorrectcount;
	int textcorrecttime;
	int textaveragetime;
	float colorcorrectrate;
	int colorcorrectcount;
	int colorcorrecttime;
	int coloraveragetime;
	float mixturecorrectrate;
	int mixturecorrectcount;
	int mixturecorrecttime;
	int mixtureaveragetime;
	public override JsonData CreatQuestion(int index, int mode)
	{
		JsonData ques = new JsonData();
		ques["problemnumber"] = index;
		// index is the block number 1 to 3, so the first two blocks are marked "no" and only the
		// third is "yes".
		if(index<3)
		{
			assessed = "no";
		}
		else
		{
			assessed = "yes";
		}
		ques["assessed"] = assessed;
		switch(mode)
		{
		case 1:
			assessmode = "text";
			// Each drawn value is reduced modulo 4 to an index into textstore; in text mode the
			// answer is the same index as the word shown.
			textlist = CreatRandomList(quenumber, quenumber);
			for(int i=0; i< textlist.Count; i++)
			{
				textlist[i] = textlist[i]%4;
			}
			textorder = Global.ArrayToString(textlist);
			colororder = "none";
			answerorder = textorder;
			break;
		case 2:
			assessmode = "color";
			textorder = "none";
			colorlist = CreatRandomList(quenumber, quenumber);
			for(int i=0; i< colorlist.Count; i++)
			{
				colorlist[i] = colorlist[i]%4;
			}
			colororder = Global.ArrayToString(colorlist);
			// In colour mode the answer is the colour index of the patch.
			answerorder = colororder;
			break;
		case 3:
			assessmode = "mixture";
			colorlist = CreatRandomList(quenumber, quenumber);
			textlist.Clear();
			for(int i=0; i< colorlist.Count; i++)
			{
				colorlist[i] = colorlist[i]%4;
				// Picks a word index different from the ink colour: ran is 0 to 2, and values at
				// or above the colour shift up by one. For colour 1, the draws 0, 1, 2 become 0,
				// 2, 3. The answer is the ink colour, so it never equals the word.
				int ran = UnityEngine.Random.Range(0,3);
				if(ran >= colorlist[i])
				{
					ran ++;
				}
				textlist.Add(ran);
			}
			textorder = Global.ArrayToString(textlist);
			colororder = Global.ArrayToString(colorlist);
			answerorder = colororder;
			break;
		}
		JsonData quesdetail = new JsonData();
		quesdetail["textorder"] = textorder;
		quesdetail["colororder"] = colororder;
		quesdetail["answerorder"] = answerorder;
		ques["assessmode"] = assessmode;
		ques["quenumber"] = quenumber;
		ques["choicenumber"] = choicenumber;
		ques["question"] = new JsonData();
		// The whole block goes in as a single entry, so ShowQuestion's loop runs once and
		// ShowSingleQuestion handles every trial of the block.
		ques["question"].Add(quesdetail);
		return ques;
	}
	public override void SpecialSceneInit()
	{
		SceneManager.GetInstance().curscenename = "ExpressiveAttentionTest";
		AssessmentID = "1014";
		Assessmentname = "PASS表达性注意";
		for(int i=0; i<btntext.Count; i++)
		{
			btntext[i].fontSize = (int)Global.dp2px(23);
			btntext[i].text = textstore[i];
		}
		queText.fontSize = (int)Global.dp2px(30);
		queImage.sprite = Global.LoadSprite("Assessment/passeastumuls");
		// Three blocks of 40 trials; the progress bar in ShowSingleQuestion divides curquenumber
		// by this.
		totalquenumber = 120;
		// Block i gets mode questionlist[i-1]: 1 text, 2 colour, 3 mixture.
		questionlist = new List<int>{1, 2, 3};
	}
	
	public override IEnumerator StartTest()
	{
		teststarttime = Global.ComTime();
		qtext.gameObject.SetActive(false);
		for(int i=0; i<questionlist.Count; i++)
		{
			blockindex = i+1;
			qtext.gameObject.SetActive(true);
			if(blockindex == 1)
			{
				qtext.text = "选出与顶部文字相同的文字";
			}
			else if(blockindex == 2)
			{
				qtext.text = "选出能正确表达图片颜色的文字";
			}
			else if(blockindex == 3)
			{
				qtext.text = "选出与顶部字体颜色对应的文字";
			}

            if(blockindex == 1)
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
			CurrentQuestion = CreatQuestion(blockindex, questionlist[blockindex-1]);
			yield return StartCoroutine(ShowQuestion(CurrentQuestion));
			GamePanel.SetActive(false);
		}
		
		testendtime = Global.ComTime();
		durationtime = testendtime - teststarttime;
		// The rate covers all trials of all blocks. For example, 90 correct of 120 gives 0.75 and
		// a score of 112.5.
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

		// Per-mode rates divide by a fixed 40, and per-mode average times stay in whole
		// milliseconds, unlike averagetime above, which is in seconds. For example, 30 correct
		// text trials summing 45000 ms give 0.75 and 1500.
		textcorrectrate = (float)textcorrectcount/(float)40;
		colorcorrectrate = (float)colorcorrectcount/(float)40;
		mixturecorrectrate = (float)mixturecorrectcount/(float)40;
		// The guard sends 0 instead of dividing when a mode had no correct answers.
		textaveragetime = textcorrectcount > 0 ? textcorrecttime/textcorrectcount : 0;
		coloraveragetime = colorcorrectcount > 0 ? colorcorrecttime/colorcorrectcount : 0;
		mixtureaveragetime = mixturecorrectcount > 0 ? mixturecorrecttime/mixturecorrectcount : 0;
		payloaddata["textcorrectrate"] = (double)textcorrectrate;
		payloaddata["textaveragetime"] = textaveragetime;
		payloaddata["colorcorrectrate"] = (double)colorcorrectrate;
		payloaddata["coloraveragetime"] = coloraveragetime;
		payloaddata["mixturecorrectrate"] = (double)mixturecorrectrate;
		payloaddata["mixtureaveragetime"] = mixtureaveragetime;	
		
		//上传答案
		LoginManager.GetInstance().UploadAssessmentData(payloaddata,ResultCallback);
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
		//存储相关的参数
		assessed = data["assessed"].ToString();
		problemnumber = (int)data["problemnumber"];
		// Must be set before ShowSingleQuestion runs, because that method reads assessmode to
		// choose how to draw and tally each trial.
		assessmode = data["assessmode"].ToString();
		CurrentAnswer = new JsonData();
		CurrentAnswer["problemnumber"] = problemnumber;
		CurrentAnswer["assessed"] = assessed;
		CurrentAnswer["assessmode"] = assessmode;
		CurrentAnswer["operation"] = new JsonData();
		operatejson = new JsonData();
		// Reset once per block; ShowSingleQuestion adds every waiting frame to it, so after the
		// block it holds the total response wait in ms.
		tolastresponse = 0.0f;
		bool finished = false;
		int n = 0;
		while(!finished)
		{
			yield return StartCoroutine(ShowSingleQuestion(data["question"][n]));
			// spacetime is 0, so this wait adds no real delay between entries.
			yield return new WaitForSeconds(spacetime);
			n++;
			if(n>= data["question"].Count){
				finished = true;
			}
			yield return null;
		}
		
		durationtolastresponse = (int)tolastresponse;
		CurrentAnswer["durationtolastresponse"] = durationtolastresponse;
		//复制一份操作数据，放到记录中
		for(int i=0; i<operatejson.Count; i++)
		{
			CurrentAnswer["operation"].Add(operatejson[i]);
		}
		AnswerList.Add(CurrentAnswer);
	}
	
	public override IEnumerator ShowSingleQuestion(JsonData data)
	{
		textorder = data["textorder"].ToString();
		colororder = data["colororder"].ToString();
		answerorder = data["answerorder"].ToString();
		operatecorrect = "no";
		// The three strings are split back into lists, and only the lists the current mode reads
		// are indexed, so "none" entries are never parsed as numbers.
		List<string> aslist = Global.StringToArray(answerorder);
		List<string> tslist = Global.StringToArray(textorder);
		List<string> cslist = Global.StringToArray(colororder);
		data["operation"] = new JsonData();
		
		bool finished = false;
		int op = 0;
		while(!finished)
		{
			if(assessmode == "text")
			{
				int t = int.Parse(tslist[op])%4;
				queText.text = textstore[t];
				// Text mode shows the word in one fixed dark colour and hides the image with zero
				// alpha; questioncolor is "none" because colour is not part of this stimulus.
				queText.color = new UnityEngine.Color32(50,86,91,255);
				queImage.color = new UnityEngine.Color32(255,255,255,0);
				questiontext = textstore[t];
				questioncolor = "none";
			}
			else if(assessmode == "color")
			{
				int c = int.Parse(cslist[op])%4;
				queText.text = string.Empty;
				// Colour mode shows only the coloured image with empty text, so the recorded
				// question text is "none".
				queImage.color = colorstore[c];
				questiontext = "none";
				questioncolor = textstore[c];
			}
			else if(assessmode == "mixture")
			{
				int t = int.Parse(tslist[op])%4;
				int c = int.Parse(cslist[op])%4;
				queText.text = textstore[t];
				queText.color = colorstore[c];
				queImage.color = new UnityEngine.Color32(255,255,255,0);
				questiontext = textstore[t];
				questioncolor = textstore[c];
			}
			
			JsonData operate = new JsonData();
			int searchnumber = 0;
			//检索次数和操作记录的检索序号并不是绑定的关系
			searchnumber = op+1;
			operate["searchnumber"] = searchnumber;
			operate["inspections"] = new JsonData();
			
			reactiontime = 0.0f;
			// -1 marks no choice yet. choosed is set outside this method, and the loop adds each
			// frame's time to both the trial and the block counters until it changes.
			choosed = -1;
			JsonData choices = new JsonData();
			while(choosed == -1)
			{
				reactiontime += Time.deltaTime*1000.0f;
				tolastresponse += Time.deltaTime*1000.0f;
				yield return null;
			}
			choiceduration = (int)reactiontime;
			// A trial is correct when the chosen index equals the answer index at this position.
			// In mixture mode, choosing the printed word's own index is scored wrong, because
			// CreatQuestion keeps word and ink apart.
			if(choosed == int.Parse(aslist[op]))
			{
				operatecorrect = "correct";
				correctnumber += 1;
				correcttime += reactiontime;
				if(assessmode == "text")
				{
					textcorrectcount += 1;
					textcorrecttime += (int)reactiontime;
				}
				else if(assessmode == "color")
				{
					colorcorrectcount += 1;
					colorcorrecttime += (int)reactiontime;
				}
				else if(assessmode == "mixture")
				{
					mixturecorrectcount += 1;
					mixturecorrecttime += (int)reactiontime;
				}
			}
			else
			{
				operatecorrect = "incorrect";
			}
			assessquenumber ++;
			choiceindex = choosed;
			// textstore has four entries, so choosed must be 0 to 3 here.
			choicetext = textstore[choosed];
			//选择和记录内容分开存储
			choices["questiontext"] = questiontext;
			choices["questioncolor"] = questioncolor;
			choices["choicetext"] = choicetext;
			choices["choiceindex"] = choiceindex;//选择的结果
			choices["choiceduration"] = choiceduration;
			choices["operatecorrect"] = operatecorrect;
			operate["inspections"].Add(choices);
			data["operation"].Add(operate);
			op++;
			if(op>=aslist.Count){
				finished = true;
			}
			// Waits one frame before blanking the stimulus, so the next trial's word or colour
			// appears on a later frame.
			yield return null;
			queText.text = string.Empty;
			queImage.color = new UnityEngine.Color32(255,255,255,0);
			#region progress
			curquenumber++;
			ProcessImg.fillAmount = (float)curquenumber*1.0f/ (float)totalquenumber;
			#endregion progress
		}
		// RecordOperate gets the whole block's entry once, with every per-trial result inside
		// data["operation"].
		RecordOperate(data);
		yield return null;
	}
}
