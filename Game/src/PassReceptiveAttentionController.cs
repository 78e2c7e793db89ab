/*
 * Runs a four-block receptive-attention test in which each trial shows a two-letter pair and the
 * player answers yes or no to whether the pair matches. StartTest drives the blocks: for each
 * entry of questionlist it shows a countdown, calls CreatQuestion to build a block of 32 pairs as
 * JSON, and awaits ShowQuestion. ShowQuestion hands the block's single question entry to
 * ShowSingleQuestion, which plays the trials in order. StartTest reads the questionlist that
 * SpecialSceneInit sets. Base-class counters and the per-mode counters declared here accumulate
 * across all blocks and are only turned into rates after the last block.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine.UI;

public class PassReceptiveAttentionController : AssessmentTest 
{
    const int spacetime = 0;//ms;

    /// <summary>
    /// Each block has 32 trials; halfnumber folds a random value of 16..31 onto 0..15, so every
    /// value can be split into two indices 0..3.
    /// </summary>
    const int quenumber = 32;
    const int halfnumber = 16;
    const int singlelistnum = 4;
    /// <summary>
    /// In namesame mode, indices below 2 select the two forms of A in store2 and indices 2..3
    /// select the two forms of B.
    /// </summary>
    const int halflistnum = 2;

    const int choicenumber = 2;

    int problemnumber;
    string assessed, assessmode;
    string textorder, answerorder;

    string questiontext, choicetext;
    int choiceduration;
    int choiceindex;
    int durationtolastresponse;

    string operatecorrect;
    float tolastresponse;


    public Image queImage;
    public Text queText;

    /// <summary>
    /// A folded value v picks its first letter as store[v / 4] and its second as store[v % 4].
    /// store1 serves exactlysame mode and store2 serves namesame mode.
    /// </summary>
    char[] store1 = new char[4] { 'H', 'N', 'V', 'K'};
    char[] store2 = new char[4] { 'A', 'a', 'B', 'b' };
    /// <summary>
    /// Index 0 is the yes label and index 1 the no label. Answer codes and the player's choice both
    /// index this array, and SpecialSceneInit writes it onto the buttons, so btntext may hold at
    /// most two entries.
    /// </summary>
    string[] textstore = new string[2] { "是", "否"};



    List<int> textlist = new List<int>();
    List<int> answerlist = new List<int>();
    List<string> questringlist = new List<string>();
    public List<Text> btntext = new List<Text>();
    public List<Image> btnimg = new List<Image>();

    /// <summary>
    /// Totals for the exactlysame trials and the namesame trials. Times are summed reaction
    /// milliseconds and are reported separately in the upload.
    /// </summary>
    private float escorrectrate;
    private int escorrectcount, escorrecttime, esaveragetime;

    private float nscorrectrate;
    private int nscorrectcount, nscorrecttime, nsaveragetime;

    /// <summary>
    /// Builds one block: index becomes problemnumber, and mode 1 or 2 picks the matching rule. The
    /// shared lists are cleared first because they persist between blocks.
    /// </summary>
    public override JsonData CreatQuestion(int index, int mode)
    {
        JsonData data = new JsonData();
        data["problemnumber"] = index;

        assessed = "yes";
        data["assessed"] = assessed;
        textlist.Clear();
        answerlist.Clear();
        questringlist.Clear();
        switch (mode)
        {
            case 1:
                assessmode = "exactlysame";
                // Values of 16 or more are shifted down once, so the 32 values land on the 16
                // letter pairs.
                textlist = CreatRandomList(quenumber, quenumber);
                for (int i = 0; i < textlist.Count; i++)
                {
                    if (textlist[i] >= halfnumber)
                    {
                        textlist[i] -= halfnumber;
                    }

                    // A pair matches only when both indices are equal. For example, 21 folds to 5
                    // and gives 1 and 1, so "NN" has answer 0 (yes). A value of 6 gives 1 and 2,
                    // so "NV" has answer 1 (no).
                    if (textlist[i] / 4 == textlist[i] % 4)
                    {
                        answerlist.Add(0);
                    }
                    else
                    {
                        answerlist.Add(1);
                    }

                    questringlist.Add(store1[textlist[i] / 4].ToString() + store1[textlist[i] % 4].ToString());
                }

                textorder = Global.ArrayToString(questringlist);
                answerorder = Global.ArrayToString(answerlist);
                break;
            case 2:
                assessmode = "namesame";
                textlist = CreatRandomList(quenumber, quenumber);
                for (int i = 0; i < textlist.Count; i++)
                {
                    if (textlist[i] >= halfnumber)
                    {
                        textlist[i] -= halfnumber;
                    }

                    // A pair matches when both letters fall in the same half. For example, 1 gives
                    // 0 and 1, so "Aa" has answer 0. A value of 9 gives 2 and 1, so "Ba" has
                    // answer 1.
                    if ((textlist[i] / 4 < halflistnum && textlist[i] % 4 < halflistnum) || (textlist[i] / 4 >= halflistnum && textlist[i] % 4 >= halflistnum))
                    {
                        answerlist.Add(0);
                    }
                    else
                    {
                        answerlist.Add(1);
                    }

                    questringlist.Add(store2[textlist[i] / 4].ToString() + store2[textlist[i] % 4].ToString());
                }

                textorder = Global.ArrayToString(questringlist);
                answerorder = Global.ArrayToString(answerlist);
                break;
           
        }
        // Any mode other than 1 or 2 adds no case, so assessmode, textorder and answerorder keep
        // the previous block's values.
        JsonData quedata = new JsonData();

        quedata["textorder"] = textorder;
        quedata["answerorder"] = answerorder;

        data["assessmode"] = assessmode;
        data["quenumber"] = quenumber;
        data["choicenumber"] = choicenumber;
        // The question array holds one entry, which ShowQuestion walks through.
        data["question"] = new JsonData();
        data["question"].Add(quedata);

        return data;
    }

    public override void SpecialSceneInit()
    {
        SceneManager.GetInstance().curscenename = "ReceptiveAttentionTest";
        AssessmentID = "1016";
        Assessmentname = "PASS接受性注意";
        for (int i = 0; i < btntext.Count; i++)
        {
            btntext[i].fontSize = (int)Global.dp2px(23);
            btntext[i].text = textstore[i];
        }
        for (int i = 0; i < btnimg.Count; i++)
        {
            btnimg[i].sprite = Global.LoadSprite("Assessment/pfnbgsmall");
        }

        queText.fontSize = (int)Global.dp2px(60);
        queImage.sprite = Global.LoadSprite("Assessment/pfnbgbig");

        // 128 is 4 blocks of 32 trials and is the denominator of the progress bar.
        totalquenumber = 128;
        questionlist = new List<int> { 1, 1, 2, 2 };//第一个参数表示相同, 第二个表示名字相同 
    }

    public override IEnumerator StartTest()
    {
        teststarttime = Global.ComTime();
        qtext.gameObject.SetActive(false);
        for (int i = 0; i < questionlist.Count; i++)
        {
            // blockindex is 1-based. It is used as the problemnumber and as the position in
            // questionlist.
            blockindex = i + 1;

            qtext.gameObject.SetActive(true);
            if (blockindex == 1)
            {
                qtext.text = "标记完全相同的字符，根据题目选择是否标记";
            }
            else if (blockindex == 2)
            {
                qtext.text = "标记完全相同的字符，根据题目选择是否标记";
            }
            else if (blockindex == 3)
            {
                qtext.text = "标记名字相同的字符，根据题目选择是否标记";
            }
            else if (blockindex == 4)
            {
                qtext.text = "标记名字相同的字符，根据题目选择是否标记";
            }

            // Three one-second waits make a visible 3, 2, 1 countdown before each block.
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
            CurrentQuestion = CreatQuestion(blockindex, questionlist[blockindex - 1]);
            yield return StartCoroutine(ShowQuestion(CurrentQuestion));   
            GamePanel.SetActive(false);
        }
        testendtime = Global.ComTime();
        durationtime = testendtime - teststarttime;
        // correctrate divides by every trial answered in all four blocks, and the score scales it
        // to at most 150.
        correctrate = correctnumber * 1f / assessquenumber;
        score = 150f * correctrate;
        // correcttime is in milliseconds, so dividing by 1000 gives seconds per correct trial.
        averagetime = correcttime * 1.0f / 1000 / correctnumber;

        // The divisor 32 * 2 covers the two blocks of each mode. For example, 48 correct
        // exactlysame trials give 0.75.
        escorrectrate = escorrectcount * 1f / 32 / 2;
        nscorrectrate = nscorrectcount * 1f / 32 / 2;
        // These averages are whole milliseconds, and the zero check keeps a mode with no correct
        // trials at 0.
        esaveragetime = escorrectcount > 0 ? escorrecttime / escorrectcount : 0;
        nsaveragetime = nscorrectcount > 0 ? nscorrecttime / nscorrectcount : 0;

        JsonData data = new JsonData();
        data["assessmentid"] = AssessmentID;
        data["answerlist"] = new JsonData();
        for (int i = 0; i < AnswerList.Count; i++)
        {
            data["answerlist"].Add(AnswerList[i]);
        }
        data["teststarttime"] = teststarttime;
        data["testendtime"] = testendtime;
        data["durationtime"] = durationtime;
        data["gender"] = PlayerPrefs.GetString("AssessTesterGender");
        data["age"] = PlayerPrefs.GetInt("AssessTesterAges");
        data["Assessmentname"] = Assessmentname;
        data["correctrate"] = correctrate;
        data["averagetime"] = averagetime;
        data["score"] = score;
        data["exactlysamecorrectrate"] = escorrectrate;
        data["exactlysameaveragetime"] = esaveragetime;
        data["namesamecorrectrate"] = nscorrectrate;
        data["namesameaveragetime"] = nsaveragetime;

        LoginManager.GetInstance().UploadAssessmentData(data, ResultCallback);

        ResultPanel.SetActive(true);
        scoretext.text = score.ToString("F0");
        percentagetext.text = "0%";
        fillimg.fillAmount = 0;
        avtimetext.text = averagetime.ToString("F1") + "s";
        correctratetext.text = (correctrate * 100).ToString("F1") + "%";
        totalnumbertext.text = totalquenumber + "";
        yield return null;
    }

    public override IEnumerator ShowQuestion(JsonData data)
    {
        assessed =  data["assessed"].ToString();
        problemnumber = (int)data["problemnumber"];
        assessmode = data["assessmode"].ToString();

        // CurrentAnswer collects the header of this block and later its operations, and is
        // appended to AnswerList at the end.
        CurrentAnswer = new JsonData();
        CurrentAnswer["problemnumber"] = problemnumber;
        CurrentAnswer["assessed"] = assessed;
        CurrentAnswer["assessmode"] =assessmode;
        CurrentAnswer["operation"] = new JsonData();

        operatejson = new JsonData();
        // tolastresponse is reset only here, so it sums the waiting time of every trial in the
        // block.
        tolastresponse = 0;

        bool finished = false;
        int n = 0;
        while(!finished)
        {
            yield return StartCoroutine(ShowSingleQuestion(data["question"][n]));
            yield return new WaitForSeconds(0);
            n++;
            if (n >= data["question"].Count)
            {
                finished = true;
            }
            yield return null;
        }
        durationtolastresponse = (int)tolastresponse;
        CurrentAnswer["durationtolastresponse"] = durationtolastresponse;
        // The operations are copied in from whatever operatejson holds once all trials have run.
        for (int i = 0; i < operatejson.Count; i++)
        {
            CurrentAnswer["operation"].Add(operatejson[i]);
        }
        AnswerList.Add(CurrentAnswer);
    }

    public override IEnumerator ShowSingleQuestion(JsonData data)
    {
        textorder = data["textorder"].ToString();
        answerorder = data["answerorder"].ToString();
        operatecorrect = "no";
        // The two lists are parallel by position. The loop stops at aslist's count, so tslist must
        // be at least as long.
        List<string> aslist = Global.StringToArray(answerorder);
        List<string> tslist = Global.StringToArray(textorder);

        data["operation"] = new JsonData();

        bool finished = false;
        int op = 0;
        while(!finished)
        {
            queText.text = tslist[op];
            questiontext = tslist[op];
            JsonData operate = new JsonData();
            int searchnumber = 0;
            searchnumber = op + 1;
            operate["searchnumber"] = searchnumber;

            operate["inspections"] = new JsonData();
            reactiontime = 0;
            // -1 marks "no answer yet". The wait loop below ends only when code outside it sets
            // choosed.
            choosed = -1;
            JsonData choices = new JsonData();
            while (choosed == -1)
            {
                // Frame times are accumulated in milliseconds until the answer arrives.
                reactiontime += Time.deltaTime * 1000;
                tolastresponse += Time.deltaTime * 1000;
                yield return null;
            }
            choiceduration = (int)reactiontime;
            // The stored answer code is compared with the chosen button index, and a match counts
            // toward both the overall totals and the totals for the current mode.
            if (choosed == int.Parse(aslist[op]))
            {
                operatecorrect = "correct";
                correctnumber++;
                correcttime += reactiontime;
                if (assessmode == "exactlysame")
                {
                    escorrectcount++;
                    escorrecttime += (int)reactiontime;
                }
                else if (assessmode == "namesame")
                {
                    nscorrectcount++;
                    nscorrecttime += (int)reactiontime;
                }
            }
            else
            {
                operatecorrect = "incorrect";
            }
            assessquenumber++;
            choiceindex = choosed;
            // choosed indexes textstore here, so it must be 0 or 1.
            choicetext = textstore[choosed];
            choices["questiontext"] = questiontext;
            choices["choicetext"] = choicetext;
            choices["choiceindex"] = choiceindex;
            choices["choiceduration"] = choiceduration;
            choices["operatecorrect"] = operatecorrect;
            operate["inspections"].Add(choices);

            data["operation"].Add(operate);
            op++;
            if (op >=aslist.Count)
            {
                finished = true;
            }
            // The question text is cleared one frame after the answer is recorded, and then the
            // progress bar advances by one of 128 trials.
            yield return null;   
            queText.text = string.Empty;
            curquenumber++;
            ProcessImg.fillAmount = curquenumber * 1f/totalquenumber;
        }
        // RecordOperate receives the question entry with its filled operation array after the last
        // trial.
        RecordOperate(data);
        yield return null;
    }
}
