/*
 * Runs two timed tapping tests on a pool of jittered boxes. In visual search the player finds the
 * box matching a highlighted one, or the one token left without a copy. In planned connections
 * numbers, letters or both are tapped in a fixed order. SpecialSceneInit picks the mode list and
 * places the boxes once; StartTest then walks the blocks, building each with CreatQuestion and
 * playing it through ShowQuestion, which plays each sub-question through ShowSingleQuestion. Taps
 * arrive through Press, which writes the tapped text into findtoken, and ShowSingleQuestion polls
 * that field every frame. Fields such as locationlist, letterlist, answer and assessmode are
 * scratch state overwritten by each step in turn, and after the last block the counters updated
 * during play give the score that is uploaded and shown.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System.Linq;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class PassVisualSearchController : AssessmentTest
{
    /// <summary>
    /// Stored in milliseconds; ShowQuestion multiplies it by 0.001, so the pause after each
    /// sub-question is 2 s.
    /// </summary>
    private const int spacetime = 2000; //间隔时间
    /// <summary>
    /// First argument to CreatRandomList for box locations in every mode; the drawn values index
    /// boxeslist2 and offsets directly, so they must stay below boxeslist2.Count.
    /// </summary>
    private const int totalboxnumber = 50;
    /// <summary>
    /// Sub-questions per block for modes 4–9; modes 10–12 use quenumber2 instead, and modes 1–3
    /// build a single sub-question.
    /// </summary>
    private const int quenumber = 5;
    private const int quenumber2 = 3;

    private int problemnumber;
    private string assessed;
    private string assessmode;
    private int boxnumber;
    private string locationorder;
    private int letternumber;
    private string letterorder;
    private string answer;
    private int choiceduration;
    private string searchstring;
    private int durationtolastresponse;
    private string operatecorrect;
    /// <summary>
    /// Milliseconds spent waiting for taps across a whole block; reset at the start of ShowQuestion
    /// and truncated into durationtolastresponse at its end.
    /// </summary>
    private float tolastresponse;

    private List<int> locationlist = new List<int>();
    private List<string> letterlist = new List<string>();

    /// <summary>
    /// Box views addressed by location index; ShowSingleQuestion activates only the entries named
    /// in locationlist.
    /// </summary>
    public List<RectTransform> boxeslist2 = new List<RectTransform>();
    /// <summary>
    /// Per-box jitter, parallel to boxeslist2, drawn once in SpecialSceneInit and re-applied each
    /// time a box is shown, so a box keeps the same position for the whole session.
    /// </summary>
    private List<Vector2> offsets = new List<Vector2>();
    private List<int> map = new List<int>();

    private List<JsonData> revealedlist = new List<JsonData>();


    public enum GameStyle
    {
        visualsearch,
        plannedconnections,
    }

    public GameStyle gamestyle;

    private Sprite bgpress;
    private Sprite bgnormal;
    /// <summary>
    /// Text of the last tapped box, written by Press and polled by ShowSingleQuestion; an empty
    /// value means no tap has arrived yet.
    /// </summary>
    private string findtoken;

    /// <summary>
    /// Builds one block's JSON: metadata plus a "question" array of sub-questions, each holding
    /// locationorder, letterorder and answer strings. Only index 1 is marked unassessed, since
    /// StartTest passes a one-based blockindex. Modes 1–3 add one sub-question, modes 4–9 add
    /// quenumber, and modes 10–12 add quenumber2. For a mode outside 1–12 no case matches, so the
    /// fields keep earlier values and no sub-question is added.
    /// </summary>
    public override JsonData CreatQuestion(int index, int mode)
    {
        JsonData question = new JsonData();
        question["problemnumber"] = index;
        if (index < 2)
        {
            assessed = "no";
        }
        else
        {
            assessed = "yes";
        }
        question["assessed"] = assessed;


        // In modes 1–9 the box count is twice the token count because ShowSingleQuestion labels
        // box i with letterlist[i % count]: with 30 boxes and 15 tokens, positions i and i+15
        // carry the same token, so each token is placed twice.
        switch (mode)
        {
            case 1:
                assessmode = "findthesameinsamenumbermap";
                boxnumber = 30;
                letternumber = 15;
                break;

            case 2:
                assessmode = "findthesameinsamelettermap";
                boxnumber = 30;
                letternumber = 15;
                break;

            case 3:
                assessmode = "findthesameinsamemap";
                boxnumber = 32;
                letternumber = 16;
                break;

            case 4:
                assessmode = "findthesamenumber";
                boxnumber = 30;
                letternumber = 15;
                break;

            case 5:
                assessmode = "findthesameletter";
                boxnumber = 30;
                letternumber = 15;
                break;

            case 6:
                assessmode = "findthesame";
                boxnumber = 32;
                letternumber = 16;
                break;

            case 7:
                assessmode = "findtheuniquenumber";
                boxnumber = 30;
                letternumber = 15;
                break;

            case 8:
                assessmode = "findtheuniqueletter";
                boxnumber = 30;
                letternumber = 15;
                break;

            case 9:
                assessmode = "findtheunique";
                boxnumber = 32;
                letternumber = 16;
                break;

            // Sequencing modes use one box per token (26 of each), so no token is placed twice.
            case 10:
                assessmode = "linkthenumber";
                boxnumber = 26;
                letternumber = 26;
                break;

            case 11:
                assessmode = "linktheletter";
                boxnumber = 26;
                letternumber = 26;
                break;

            case 12:
                assessmode = "linkthenumberandletter";
                boxnumber = 26;
                letternumber = 26;
                break;
        }

        question["assessmode"] = assessmode;
        question["boxnumber"] = boxnumber;
        question["letternumber"] = letternumber;

        question["question"] = new JsonData();
        switch (mode)
        {
            case 1:
                // Mode 1 has a single sub-question whose answer is the whole letterorder, so the
                // player performs one match per token, in the order letterorder gives.
                locationlist = CreatRandomList(totalboxnumber, boxnumber);
                locationorder = Global.ArrayToString(locationlist);

                letterlist = CreatStringList(1, letternumber, 0);
                letterorder = Global.ArrayToString(letterlist);
                answer = letterorder;
                JsonData q = new JsonData();
                q["locationorder"] = locationorder;
                q["letterorder"] = letterorder;
                q["answer"] = answer;
                question["question"].Add(q);
                break;

            case 2:
                locationlist = CreatRandomList(totalboxnumber, boxnumber);
                locationorder = Global.ArrayToString(locationlist);
                letterlist = CreatStringList(2, 0, letternumber);
                letterorder = Global.ArrayToString(letterlist);
                answer = letterorder;
                JsonData q1 = new JsonData();
                q1["locationorder"] = locationorder;
                q1["letterorder"] = letterorder;
                q1["answer"] = answer;
                question["question"].Add(q1);
                break;

            case 3:
                locationlist = CreatRandomList(totalboxnumber, boxnumber);
                locationorder = Global.ArrayToString(locationlist);
                // Half numbers and half letters: 16 tokens split into 8 and 8.
                letterlist = CreatStringList(3, letternumber / 2, letternumber / 2);
                letterorder = Global.ArrayToString(letterlist);
                answer = letterorder;
                JsonData q2 = new JsonData();
                q2["locationorder"] = locationorder;
                q2["letterorder"] = letterorder;
                q2["answer"] = answer;
                question["question"].Add(q2);
                break;

            case 4:
                for (var i = 0; i < quenumber; i++)
                {
                    locationlist = CreatRandomList(totalboxnumber, boxnumber);
                    locationorder = Global.ArrayToString(locationlist);
                    letterlist = CreatStringList(1, letternumber, 0);
                    letterorder = Global.ArrayToString(letterlist);
                    // Only the first token is asked for. In the "same" modes its box is
                    // highlighted. In the "unique" modes its box is hidden, leaving its other copy
                    // at locationlist[15], or [16] in the 32-box modes.
                    answer = letterlist[0] + string.Empty;
                    JsonData q3 = new JsonData();
                    q3["locationorder"] = locationorder;
                    q3["letterorder"] = letterorder;
                    q3["answer"] = answer;
                    question["question"].Add(q3);
                }
                break;

            case 5:
                for (var i = 0; i < quenumber; i++)
                {
                    locationlist = CreatRandomList(totalboxnumber, boxnumber);
                    locationorder = Global.ArrayToString(locationlist);
                    letterlist = CreatStringList(2, 0, letternumber);
                    letterorder = Global.ArrayToString(letterlist);
                    answer = letterlist[0] + string.Empty;
                    JsonData q4 = new JsonData();
                    q4["locationorder"] = locationorder;
                    q4["letterorder"] = letterorder;
                    q4["answer"] = answer;
                    question["question"].Add(q4);
                }
                break;

            case 6:
                for (var i = 0; i < quenumber; i++)
                {
                    locationlist = CreatRandomList(totalboxnumber, boxnumber);
                    locationorder = Global.ArrayToString(locationlist);
                    letterlist = CreatStringList(3, letternumber / 2, letternumber / 2);
                    letterorder = Global.ArrayToString(letterlist);
                    answer = letterlist[0] + string.Empty;
                    JsonData q5 = new JsonData();
                    q5["locationorder"] = locationorder;
                    q5["letterorder"] = letterorder;
                    q5["answer"] = answer;
                    question["question"].Add(q5);
                }
                break;

            case 7:
                for (var i = 0; i < quenumber; i++)
                {
                    locationlist = CreatRandomList(totalboxnumber, boxnumber);
                    locationorder = Global.ArrayToString(locationlist);
                    letterlist = CreatStringList(1, letternumber, 0);
                    letterorder = Global.ArrayToString(letterlist);
                    answer = letterlist[0] + string.Empty;
                    JsonData q6 = new JsonData();
                    q6["locationorder"] = locationorder;
                    q6["letterorder"] = letterorder;
                    q6["answer"] = answer;
                    question["question"].Add(q6);
                }
                break;

            case 8:
                for (var i = 0; i < quenumber; i++)
                {
                    locationlist = CreatRandomList(totalboxnumber, boxnumber);
                    locationorder = Global.ArrayToString(locationlist);
                    letterlist = CreatStringList(2, 0, letternumber);
                    letterorder = Global.ArrayToString(letterlist);
                    answer = letterlist[0] + string.Empty;
                    JsonData q7 = new JsonData();
                    q7["locationorder"] = locationorder;
                    q7["letterorder"] = letterorder;
                    q7["answer"] = answer;
                    question["question"].Add(q7);
                }
                break;

            case 9:
                for (var i = 0; i < quenumber; i++)
                {
                    locationlist = CreatRandomList(totalboxnumber, boxnumber);
                    locationorder = Global.ArrayToString(locationlist);
                    letterlist = CreatStringList(3, letternumber / 2, letternumber / 2);
                    letterorder = Global.ArrayToString(letterlist);
                    answer = letterlist[0] + string.Empty;
                    JsonData q8 = new JsonData();
                    q8["locationorder"] = locationorder;
                    q8["letterorder"] = letterorder;
                    q8["answer"] = answer;
                    question["question"].Add(q8);
                }
                break;

            case 10:
                // The expected tap order is fixed; letterorder only decides which box shows which
                // token.
                answer = "0;1;2;3;4;5;6;7;8;9;10;11;12;13;14;15;16;17;18;19;20;21;22;23;24;25";
                for (var i = 0; i < quenumber2; i++)
                {
                    locationlist = CreatRandomList(totalboxnumber, boxnumber);
                    locationorder = Global.ArrayToString(locationlist);
                    letterlist = CreatStringList(1, letternumber, 0);
                    letterorder = Global.ArrayToString(letterlist);
                    JsonData q9 = new JsonData();
                    q9["locationorder"] = locationorder;
                    q9["letterorder"] = letterorder;
                    q9["answer"] = answer;
                    question["question"].Add(q9);
                }
                break;

            case 11:
                answer = "A;B;C;D;E;F;G;H;I;J;K;L;M;N;O;P;Q;R;S;T;U;V;W;X;Y;Z";
                for (var i = 0; i < quenumber2; i++)
                {
                    locationlist = CreatRandomList(totalboxnumber, boxnumber);
                    locationorder = Global.ArrayToString(locationlist);
                    letterlist = CreatStringList(4, 0, letternumber);
                    letterorder = Global.ArrayToString(letterlist);
                    JsonData q10 = new JsonData();
                    q10["locationorder"] = locationorder;
                    q10["letterorder"] = letterorder;
                    q10["answer"] = answer;
                    question["question"].Add(q10);
                }
                break;

            case 12:
                // Alternates 13 numbers with 13 letters, matching the 13 + 13 tokens
                // CreatStringList mode 5 produces for letternumber 26.
                answer = "0;A;1;B;2;C;3;D;4;E;5;F;6;G;7;H;8;I;9;J;10;K;11;L;12;M";
                for (var i = 0; i < quenumber2; i++)
                {
                    locationlist = CreatRandomList(totalboxnumber, boxnumber);
                    locationorder = Global.ArrayToString(locationlist);
                    letterlist = CreatStringList(5, letternumber / 2, letternumber / 2);
                    letterorder = Global.ArrayToString(letterlist);
                    JsonData q11 = new JsonData();
                    q11["locationorder"] = locationorder;
                    q11["letterorder"] = letterorder;
                    q11["answer"] = answer;
                    question["question"].Add(q11);
                }
                break;
        }

        return question;
    }

    /// <summary>
    /// Builds the token list for a sub-question. Mode 1 turns the values from
    /// CreatRandomList(number, number) into strings. Modes 2 and 4 turn each drawn value into a
    /// character by adding 65, so 0 becomes "A" and 2 becomes "C". Modes 3 and 5 concatenate
    /// numbers then letters and reorder the combined list. The letter draw in modes 2 and 3 is
    /// CreatRandomList(24, letter), and in modes 4 and 5 it is CreatRandomList(letter, letter). Any
    /// other mode returns an empty list.
    /// </summary>
    private List<string> CreatStringList(int mode, int number, int letter)
    {
        List<string> tempstringlist = new List<string>();
        if (mode == 1)
        {
            List<int> templist = CreatRandomList(number, number);
            for (var i = 0; i < templist.Count; i++)
            {
                tempstringlist.Add(templist[i] + string.Empty);
            }
        }
        else if (mode == 2)
        {
            List<int> templist2 = CreatRandomList(24, letter);
            for (var i = 0; i < templist2.Count; i++)
            {
                char s = (char)(templist2[i] + 65);
                tempstringlist.Add(s + string.Empty);
            }
        }
        else if (mode == 3)
        {
            List<string> tempstringlist2 = new List<string>();
            List<int> templist = CreatRandomList(number, number);
            for (var i = 0; i < templist.Count; i++)
            {
                tempstringlist2.Add(templist[i] + string.Empty);
            }

            List<int> templist2 = CreatRandomList(24, letter);
            for (var i = 0; i < templist2.Count; i++)
            {
                char s = (char)(templist2[i] + 65);
                tempstringlist2.Add(s + string.Empty);
            }

            // templist3 supplies the positions used to pick from the combined list, so each of its
            // values must be below number + letter; for mode 3 with letternumber 16 that is 16
            // picks from 8 numbers and 8 letters.
            List<int> templist3 = CreatRandomList(number + letter, number + letter);
            for (var i = 0; i < templist3.Count; i++)
            {
                tempstringlist.Add(tempstringlist2[templist3[i]]);
            }
        }
        else if (mode == 4)
        {
            List<int> templist2 = CreatRandomList(letter, letter);
            for (var i = 0; i < templist2.Count; i++)
            {
                char s = (char)(templist2[i] + 65);
                tempstringlist.Add(s + string.Empty);
            }
        }
        else if (mode == 5)
        {
            List<string> tempstringlist2 = new List<string>();
            List<int> templist = CreatRandomList(number, number);
            for (var i = 0; i < templist.Count; i++)
            {
                tempstringlist2.Add(templist[i] + string.Empty);
            }

            List<int> templist2 = CreatRandomList(letter, letter);
            for (var i = 0; i < templist2.Count; i++)
            {
                char s = (char)(templist2[i] + 65);
                tempstringlist2.Add(s + string.Empty);
            }

            List<int> templist3 = CreatRandomList(number + letter, number + letter);
            for (var i = 0; i < templist3.Count; i++)
            {
                tempstringlist.Add(tempstringlist2[templist3[i]]);
            }
        }

        return tempstringlist;
    }

    /// <summary>
    /// Configures the scene for gamestyle and lays out every box once. totalquenumber equals the
    /// number of correct taps the blocks require and serves as the progress denominator. Visual
    /// search needs 15 + 15 + 16 for modes 1–3 plus 3 × 5 for modes 4–6, giving 61. Planned
    /// connections needs 3 modes × 3 sub-questions × 26 taps, giving 234.
    /// </summary>
    public override void SpecialSceneInit()
    {
        switch (gamestyle)
        {
            case GameStyle.visualsearch:
                SceneManager.GetInstance().curscenename = "VisualSearchTest";
                AssessmentID = "1012";
                Assessmentname = "PASS视觉搜索";
                totalquenumber = 61;
                // Each entry is the mode for one block, in play order; StartTest reads entry
                // blockindex - 1.
                questionlist = new List<int>() {1, 2, 3, 4, 5, 6};
                break;

            case GameStyle.plannedconnections:
                SceneManager.GetInstance().curscenename = "PlannedConnectionsTest";
                AssessmentID = "1013";
                Assessmentname = "PASS计划连接";
                totalquenumber = 234;
                questionlist = new List<int>() {10, 11, 12};
                break;
        }

        bgpress = Global.LoadSprite("Assessment/passbgpress");
        bgnormal = Global.LoadSprite("Assessment/passbgnormal");

        // Offsets are appended in box order, so offsets[i] lines up with boxeslist2[i] only while
        // this runs once on an empty offsets list.
        for (var i = 0; i < boxeslist2.Count; i++)
        {
            RectTransform prent = boxeslist2[i].parent.GetComponent<RectTransform>();
            // Jitter is up to ±15% of the parent's size on each axis; with a 200-unit-wide parent
            // the x offset falls between -30 and 30.
            offsets.Add(new Vector2(Random.Range(-0.15f, 0.15f) * prent.rect.width,
                Random.Range(-0.15f, 0.15f) * prent.rect.height));
            boxeslist2[i].localScale = Vector3.one;
            boxeslist2[i].anchoredPosition = offsets[i];
            boxeslist2[i].GetComponent<Image>().sprite = bgnormal;
            boxeslist2[i].GetComponentInChildren<Text>().fontSize = (int) Global.dp2px(30);
        }
    }

    /// <summary>
    /// Runs the blocks in questionlist order, each preceded by a prompt and a three-second
    /// countdown, then computes the summary, uploads it with ResultCallback and fills the result
    /// panel. blockindex is one-based and doubles as the problem number passed to CreatQuestion.
    /// </summary>
    public override System.Collections.IEnumerator StartTest()
    {
        teststarttime = Global.ComTime();
        qtext.gameObject.SetActive(false);
        for (var i = 0; i < questionlist.Count; i++)
        {
            blockindex = i + 1;
            qtext.gameObject.SetActive(true);
            // Prompt text is chosen by block position, so it must stay in step with the modes
            // listed in questionlist.
            switch (gamestyle)
            {
                case GameStyle.visualsearch:
                    if (blockindex == 1 || blockindex == 4)
                    {
                        qtext.text = "找到与目标相同的数字";
                    }
                    else if (blockindex == 2 || blockindex == 5)
                    {
                        qtext.text = "找到与目标相同的字母";
                    }
                    else if (blockindex == 3 || blockindex == 6)
                    {
                        qtext.text = "找到与目标相同的字符";
                    }
                    break;

                case GameStyle.plannedconnections:
                    if (blockindex == 1 || blockindex == 4)
                    {
                        qtext.text = "以0-1-2顺序点击字符";
                    }
                    else if (blockindex == 2 || blockindex == 5)
                    {
                        qtext.text = "以A-B-C顺序点击字符";
                    }
                    else if (blockindex == 3 || blockindex == 6)
                    {
                        qtext.text = "以0-A-1-B方式点击字符";
                    }
                    break;
            }
            // The first block shows a start countdown and later blocks a next-stage countdown;
            // both take three one-second steps.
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
            else
            {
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
            // The generated block is kept in CurrentQuestion, and StartTest waits for the
            // ShowQuestion coroutine to finish before hiding the panel.
            CurrentQuestion = CreatQuestion(blockindex, questionlist[blockindex - 1]);
            yield return StartCoroutine(ShowQuestion(CurrentQuestion));
            GamePanel.SetActive(false);
        }
        testendtime = Global.ComTime();
        durationtime = testendtime - teststarttime;
        // With 48 correct taps out of 60 recorded taps, the rate is 0.8 and the score is 150 × 0.8
        // = 120. assessquenumber counts every tap, wrong ones included, so misses lower the rate.
        correctrate = correctnumber*1.0f/assessquenumber;
        score = 150*correctrate;
        // correcttime is in milliseconds, so 30000 ms over 20 correct taps gives 1.5 s. Both lines
        // use float division, so a zero count yields infinity or NaN instead of throwing.
        averagetime = correcttime*1.0f/1000/correctnumber;

        JsonData payloaddata = new JsonData();
        payloaddata["assessmentid"] = AssessmentID;
        payloaddata["answerlist"] = new JsonData();
        for (var i = 0; i < AnswerList.Count; i++)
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

        // The result panel below is filled right after this call with the locally computed values.
        LoginManager.GetInstance().UploadAssessmentData(payloaddata, ResultCallback);

        ResultPanel.SetActive(true);
        scoretext.text = score.ToString("F0");
        percentagetext.text = "0%";
        fillimg.fillAmount = 0;
        avtimetext.text = averagetime.ToString("F1") + "s";
        correctratetext.text = (correctrate*100).ToString("F1") + "%";
        totalnumbertext.text = totalquenumber + string.Empty;

        yield return null;
    }

    /// <summary>
    /// Runs one block. It copies the block's metadata into CurrentAnswer and plays each
    /// sub-question in turn, with a spacetime pause after each. Then it appends the collected
    /// operations and the waiting time to AnswerList. The loop plays the first sub-question before
    /// checking the count, so a block needs at least one entry in its question array.
    /// </summary>
    public override System.Collections.IEnumerator ShowQuestion(JsonData data)
    {
        assessed = data["assessed"].ToString();
        problemnumber = (int) data["problemnumber"];
        assessmode = data["assessmode"].ToString();
        boxnumber = (int) data["boxnumber"];
        letternumber = (int) data["letternumber"];

        CurrentAnswer = new JsonData();
        CurrentAnswer["problemnumber"] = problemnumber;
        CurrentAnswer["assessed"] = assessed;
        CurrentAnswer["assessmode"] = assessmode;
        CurrentAnswer["boxnumber"] = boxnumber;
        CurrentAnswer["letternumber"] = letternumber;
        CurrentAnswer["operation"] = new JsonData();

        // operatejson and tolastresponse are per block: reset here and read after the loop.
        operatejson = new JsonData();
        tolastresponse = 0;
        bool finished = false;
        int j = 0;
        while (!finished)
        {
            yield return StartCoroutine(ShowSingleQuestion(data["question"][j]));
            yield return new WaitForSeconds(spacetime*0.001f);
            j++;
            if (j >= data["question"].Count)
            {
                finished = true;
            }
            yield return null;
        }
        durationtolastresponse = (int) tolastresponse;
        CurrentAnswer["durationtolastresponse"] = durationtolastresponse;
        for (var i = 0; i < operatejson.Count; i++)
        {
            CurrentAnswer["operation"].Add(operatejson[i]);
        }
        AnswerList.Add(CurrentAnswer);
    }

    /// <summary>
    /// Tap handler for a box. Boxes with raycastTarget off are ignored, which keeps the locked
    /// source box in the "same" modes from counting as an answer. Otherwise the pressed sprite is
    /// shown and the box text becomes findtoken, ending the wait in ShowSingleQuestion.
    /// </summary>
    public void Press(Image img)
    {
        if (img.raycastTarget)
        {
            img.sprite = bgpress;
            findtoken = img.GetComponentInChildren<Text>().text;
        }
    }

    public void Press2(Text text)
    {
    }

    /// <summary>
    /// Restores the normal sprite after 0.4 s, but only for boxes that still accept raycasts, so a
    /// locked, highlighted box keeps its pressed look.
    /// </summary>
    public void Release(Image bgimg)
    {
        if (bgimg.raycastTarget)
        {
            StartCoroutine(easyrelease(bgimg));
        }
    }

    private System.Collections.IEnumerator easyrelease(Image bgimg)
    {
        yield return new WaitForSeconds(0.4f);
        bgimg.sprite = bgnormal;
    }

    /// <summary>
    /// Plays one sub-question: shows the boxes named in locationlist with their tokens, then waits
    /// on each answer token until a tap matches it, logging every tap. In the six "same" modes, box
    /// locationlist[op] is locked and highlighted while its token is sought, so the player must
    /// find its twin. In the three "unique" modes, box locationlist[0] is hidden, which leaves its
    /// token's other copy unmatched. Afterwards it hands the data to RecordOperate and clears every
    /// box.
    /// </summary>
    public override System.Collections.IEnumerator ShowSingleQuestion(JsonData data)
    {
        locationorder = data["locationorder"].ToString();
        List<string> tempstringlist = Global.StringToArray(locationorder);
        locationlist = Global.StringArrayToIntArray(tempstringlist);
        letterorder = data["letterorder"].ToString();
        letterlist = Global.StringToArray(letterorder);
        answer = data["answer"].ToString();

        // All boxes are hidden first so that boxes from the previous sub-question do not stay on
        // screen.
        for (var i = 0; i < boxeslist2.Count; i++)
        {
            boxeslist2[i].gameObject.SetActive(false);
        }

        for (var i = 0; i < locationlist.Count; i++)
        {
            int index = locationlist[i];
            boxeslist2[index].gameObject.SetActive(true);
            boxeslist2[index].anchoredPosition = offsets[index];
            boxeslist2[index].GetComponent<Image>().raycastTarget = true;
            boxeslist2[index].GetComponent<Image>().sprite = bgnormal;
            // Tokens repeat modulo their count: with 30 locations and 15 tokens, the boxes at
            // locationlist[3] and locationlist[18] both show letterlist[3].
            boxeslist2[index].GetComponentInChildren<Text>().text = letterlist[i%letterlist.Count];
        }
        operatecorrect = "no";
        // Hiding the first placed box leaves letterlist[0] visible only at locationlist[15], or
        // [16] when there are 32 boxes.
        if (assessmode == "findtheuniquenumber" || assessmode == "findtheuniqueletter" || assessmode == "findtheunique")
        {
            boxeslist2[locationlist[0]].gameObject.SetActive(false);
        }

        data["operation"] = new JsonData();
        List<string> aslist = Global.StringToArray(answer);
        bool finished = false;
        // reactiontime is reset only here, so within one sub-question it keeps growing across
        // searches. Each choiceduration and each correcttime addition is measured from the start
        // of the sub-question.
        reactiontime = 0;
        int op = 0;
        while (!finished)
        {
            //*************************一部分是高亮显示
            if (assessmode == "findthesameinsamenumbermap" ||
                assessmode == "findthesameinsamelettermap" || assessmode == "findthesameinsamemap" ||
                assessmode == "findthesamenumber" || assessmode == "findthesameletter" || assessmode == "findthesame")
            {
                // Locking the highlighted box stops Press from accepting it, so the player cannot
                // answer with the source box itself.
                boxeslist2[locationlist[op]].GetComponent<Image>().raycastTarget = false;
                boxeslist2[locationlist[op]].GetComponent<Image>().sprite = bgpress;
            }
            //***************************************************************
            JsonData operate = new JsonData();
            int searchnumber = 0;
            searchnumber = op + 1;
            operate["searchnumber"] = searchnumber;
            searchstring = string.Empty;
            bool correct = false;

            operate["inspections"] = new JsonData();
            List<int> choicelist = new List<int>();
            int falsetimes = 0;
            while (!correct)
            {
                JsonData choices = new JsonData();
                findtoken = string.Empty;
                // Polls once per frame. Only frames spent waiting add to reactiontime and
                // tolastresponse, so the 2 s gaps between sub-questions are not counted.
                while (string.IsNullOrEmpty(findtoken))
                {
                    reactiontime += (Time.deltaTime*1000);
                    tolastresponse += (Time.deltaTime*1000);
                    yield return null;
                }

                choiceduration = (int) reactiontime;
                // Matching compares displayed text with this step's answer token, so any box
                // carrying that token counts as correct.
                if (findtoken == aslist[op])
                {
                    correct = true;
                    operatecorrect = "correct";
                    correctnumber++;
                    correcttime += reactiontime;
                    curquenumber++;
                    // Progress advances only on correct taps, matching how totalquenumber is set
                    // in SpecialSceneInit.
                    ProcessImg.fillAmount = curquenumber*1.0f/totalquenumber;
                }
                else
                {
                    operatecorrect = "incorrect";
                    falsetimes++;
                    // Every third wrong tap in a search (3rd, 6th, ...) flashes each box whose
                    // text equals the expected token. The lookup includes inactive children
                    // because hidden boxes are inactive, and Release then restores the flashed
                    // boxes after 0.4 s.
                    if (falsetimes%3 == 0)
                    {
                        for (int m = 0; m < boxeslist2.Count; m++)
                        {
                            if (boxeslist2[m].GetComponentInChildren<Text>(true).text == aslist[op])
                            {
                                boxeslist2[m].GetComponent<Image>().sprite = bgpress;
                                Release(boxeslist2[m].GetComponent<Image>());
                            }
                        }
                    }
                }
                // Counts every tap, correct or not; this is the denominator of correctrate.
                assessquenumber++;
          
                searchstring = findtoken;
                choicelist.Add(choosed);
                choices["searchstring"] = searchstring;
                choices["choiceduration"] = choiceduration;
                choices["operatecorrect"] = operatecorrect;
                operate["inspections"].Add(choices);
            
                yield return null;
            }
            data["operation"].Add(operate);
            //******************************高亮显示消失
            if (assessmode == "findthesameinsamenumbermap" ||
                assessmode == "findthesameinsamelettermap" || assessmode == "findthesameinsamemap" ||
                assessmode == "findthesamenumber" || assessmode == "findthesameletter" || assessmode == "findthesame")
            {
                boxeslist2[locationlist[op]].GetComponent<Image>().raycastTarget = true;
                boxeslist2[locationlist[op]].GetComponent<Image>().sprite = bgnormal;
            }
            //************************************************
            op++;
            // One search per answer token: 15 or 16 in modes 1–3, one in modes 4–9 and 26 in modes
            // 10–12.
            if (op >= aslist.Count)
            {
                finished = true;
            }
            yield return null;
        }
        RecordOperate(data);
        // Each box is activated before its Text is read because GetComponentInChildren without
        // includeInactive skips inactive objects. Clearing the text also keeps stale tokens from
        // matching the hint search in later sub-questions.
        for (var i = 0; i < boxeslist2.Count; i++)
        {
            boxeslist2[i].gameObject.SetActive(true);
            boxeslist2[i].GetComponent<Image>().sprite = bgnormal;
            boxeslist2[i].GetComponentInChildren<Text>().text = string.Empty;
            boxeslist2[i].gameObject.SetActive(false);
        }
        yield return null;
    }
}
