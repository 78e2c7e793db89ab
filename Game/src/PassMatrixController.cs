/*
 * Runs a timed multi-question matrix assessment and reports its results. StartTest walks the
 * randomly drawn question numbers. For each one it shows a three-second countdown, builds the
 * question and waits for ShowQuestion. ShowQuestion plays each sub-question through
 * ShowSingleQuestion, advances the progress bar and files the recorded operations into AnswerList.
 * After the last block, StartTest derives the timing and accuracy figures, uploads them as a JSON
 * payload and fills the result panel. InitLineList and ChangeRule fill shared segment lists and a
 * permutation table from fields declared elsewhere in the class.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public partial class PassMatrixController : AssessmentTest
{
    /// <summary>
    /// Lists 0 to 4 are fans of segments from the array's first point to each later point, so a
    /// five-point array gives four segments and an array of one point gives none. Each list is
    /// cleared first so repeated calls don't stack duplicates.
    /// </summary>
    private void InitLineList()
    {
        listline0.Clear();
        for (int i = 1; i < posline0.Length; i++)
        {
            Segment temp;
            temp=new Segment();
            temp.startpoint = posline0[0];
            temp.endpoint = posline0[i];
            listline0.Add(temp);
        }
        listline1.Clear();
        for (int i = 1; i < posline1.Length; i++)
        {
            Segment temp;
            temp=new Segment();
            temp.startpoint = posline1[0];
            temp.endpoint = posline1[i];
            listline1.Add(temp);

        }
        listline2.Clear();
        for (int i = 1; i < posline2.Length; i++)
        {
            Segment temp;
            temp=new Segment();
            temp.startpoint = posline2[0];
            temp.endpoint = posline2[i];
            listline2.Add(temp);

        }
        listline3.Clear();
        for (int i = 1; i < posline3.Length; i++)
        {
            Segment temp;
            temp=new Segment();
            temp.startpoint = posline3[0];
            temp.endpoint = posline3[i];
            listline3.Add(temp);

        }
        listline4.Clear();
        for (int i = 1; i < posline4.Length; i++)
        {
            Segment temp;
            temp=new Segment();
            temp.startpoint = posline4[0];
            temp.endpoint = posline4[i];
            listline4.Add(temp);

        }
        // listline5 pairs consecutive points instead (0–1, 2–3, 4–5, 6–7), always four segments,
        // so posline5 needs at least eight points or indexing throws.
        listline5.Clear();
        for (int i = 0; i < 4; i++)
        {
            Segment temp;
            temp=new Segment();
            temp.startpoint = posline5[2 * i];
            temp.endpoint = posline5[2 * i + 1];
            listline5.Add(temp);

        }

        // Same pairing with a fixed count of twenty, so posline6 needs at least forty points.
        listline6.Clear();
        for (int i=0;i<20;i++)
        {
            Segment temp;
            temp=new Segment();
            temp.startpoint=posline6[i*2];
            temp.endpoint=posline6[i*2+1];
            listline6.Add(temp);
        }
    }

    private void ChangeRule()
    {
        /*{0,1,2,3 即{0:1,1:2,2:3,3:0}
        0:1 {1,2,3,0}
        0:2 {1,3,0,2}
        1:0 {2,0,3,1}
        1:2 {2,3,1,0}
        2:0 {3,0,1,2}
        2:1 {3,2,0,1}*/

        changerule.Add(new List<int> {1, 2, 3, 0});
        // Entries are appended without clearing, so each call to ChangeRule adds another six
        // lists; the order matches the cases in the comment above.
        changerule.Add(new List<int> {1, 3, 0, 2});
        changerule.Add(new List<int> {2, 0, 3, 1});
        changerule.Add(new List<int> {2, 3, 1, 0});
        changerule.Add(new List<int> {3, 0, 1, 2});
        changerule.Add(new List<int> {3, 2, 0, 1});
    }

    public override void SpecialSceneInit()
    {
        SceneManager.GetInstance().curscenename="ExpressiveMatrix";
        AssessmentID = "1018";
        Assessmentname = "PASS矩阵";

        totalquenumber = 15;
        // Draws 15 entries from a range of 27, then adds one to each, so a drawn 0 becomes
        // question number 1.
        questionlist = Global.CreatRandomList(27, totalquenumber);
        for (int i = 0; i < totalquenumber; i++)
        {
            questionlist[i]++;
        }
    }


    public override IEnumerator StartTest()
    {
        teststarttime = Global.ComTime();

        qtext.gameObject.SetActive(false);

        // blockindex is one-based and drives both the countdown wording (start vs. next stage) and
        // which drawn entry is used.
        for (int i = 0; i < questionlist.Count; i++)
        {
            blockindex = i + 1;

            qtext.gameObject.SetActive(true);
            qtext.text = "根据所给提示，推断问号处的内容";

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

            // Waiting on ShowQuestion keeps the panel visible until every sub-question of this
            // block has finished.
            yield return StartCoroutine(ShowQuestion(CurrentQuestion));
            GamePanel.SetActive(false);
        }

        testendtime = Global.ComTime();

        durationtime = testendtime - teststarttime;
        // For example, 12 correct out of 15 gives 0.8. averagetime is correcttime divided by 1000,
        // then by correctnumber. Because this is float division, zero correct answers yields NaN
        // or infinity rather than an exception.
        correctrate = correctnumber * 1f / totalquenumber;
        averagetime = correcttime * 1f / 1000f / correctnumber;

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
        payloaddata["score"] = (double)score;

        // The upload is started with a callback and not awaited; the result panel is filled
        // immediately afterward.
        LoginManager.GetInstance().UploadAssessmentData(payloaddata, ResultCallback);

        ResultPanel.SetActive(true);

        scoretext.text = score.ToString("F0");

        // The percentage text and fill image are only reset to zero here, not computed.
        percentagetext.text = "0%";
        fillimg.fillAmount = 0;

        avtimetext.text = averagetime.ToString("F1") + "s";
        correctratetext.text = (correctrate * 100f).ToString("F1") + "%";
        totalnumbertext.text = totalquenumber + "";

        yield return null;
    }


    public override IEnumerator ShowQuestion(JsonData data)
    {
        assessed = data["assessed"].ToString();
        problemnumber = (int)data["problemnumber"];

        CurrentAnswer = new JsonData();
        CurrentAnswer["problemnumber"] = problemnumber;
        CurrentAnswer["assessed"] = assessed;
        CurrentAnswer["operation"] = new JsonData();

        operatejson = new JsonData();

        bool finished = false;
        int n = 0;
        // The first entry of data["question"] is played before the count is checked.
        while (!finished)
        {
            yield return StartCoroutine(ShowSingleQuestion(data["question"][n]));

            yield return new WaitForSeconds(0f);

            n++;
            if (n >= data["question"].Count)
            {
                finished = true;
            }

            // curquenumber counts sub-questions across all blocks, while the bar divides by
            // totalquenumber. For example, three sub-questions give a fill of 3/15 = 0.2.
            curquenumber++;

            ProcessImg.fillAmount = curquenumber * 1f / totalquenumber;
            yield return null;
        }

        // operatejson was reset at the start of this method, so only operations recorded during
        // this block are copied before the answer is appended.
        for (int i = 0; i < operatejson.Count; i++)
        {
            CurrentAnswer["operation"].Add(operatejson[i]);
        }

        AnswerList.Add(CurrentAnswer);
    }
}
