/*
 * Plays the result screen for a three-game match. On a "showResult" broadcast it reads both sides'
 * per-game scores and game names from PlayerPrefs. A coroutine then labels each game, scales the
 * radar images against the highest single score and counts the score labels and running totals up.
 * Last, it drops a crown on the winner. showResult fills the fields that the coroutines read, so
 * it must run before showAnimation. All animations start in the same frame, and the crown waits
 * two seconds.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class RadarController : MonoBehaviour
{
    /// <summary>
    /// Duration passed to each scaleTo call in showRadar.
    /// </summary>
    const float ANIMATIONTIME = 1.0f;      //动画时间
    const float WAITTIME = 1.5f;           //等待时间

    public Image player1;                        //玩家的分数雷达图1
    public Image player2;                        //玩家的分数雷达图2
    public Image player3;                        //玩家的分数雷达图3
    public Image enemy1;                         //敌人的分数雷达图1
    public Image enemy2;                         //敌人的分数雷达图2
    public Image enemy3;                         //敌人的分数雷达图3
    public Image crown1;                         //皇冠1
    public Image crown2;                         //皇冠2

    public Text textprefab;                 //数字预设

    public Text totalScore1;                //玩家的总分
    public Text totalScore2;                //敌人的总分

    public RectTransform targettran;     //目标物体

    public Text gamename1;                  //游戏名称1
    public Text gamename2;                  //游戏名称2
    public Text gamename3;                  //游戏名称3

    public Image nametag1;                  //名称背景1(loading中是无边框的)
    public Image nametag2;                  //名称背景2
    public Image nametag3;                  //名称背景3

    private int playerScore1;               //玩家游戏1的分数
    private int playerScore2;               //玩家游戏2的分数
    private int playerScore3;               //玩家游戏3的分数
    private int playerScore;                //玩家游戏总分

    private int enemyScore1;                //敌人游戏1的分数
    private int enemyScore2;                //敌人游戏2的分数
    private int enemyScore3;                //敌人游戏3的分数
    private int enemyScore;                 //敌人游戏总分

    /// <summary>
    /// Largest of the six per-game scores; every radar image is scaled against it.
    /// </summary>
    private int maxScore;                   //分数中的最高分
    private string name1;                   //游戏1名称
    private string name2;                   //游戏2名称
    private string name3;                   //游戏3名称

    private void Awake()
    {
        BroadcastManager.GetInstance().register(this.GetType().Name, "showResult", showResult);
    }

    private void OnDestroy()
    {
        BroadcastManager.GetInstance().unregister(this.GetType().Name, "showResult");
    }

    /// <summary>
    /// 显示结果
    /// </summary>
    void showResult(JsonData data)
    {
        // The payload itself is not read and only triggers the screen. Missing PlayerPrefs keys
        // read as 0 for scores and as empty strings for names.
        if (data != null)
        {
            playerScore1 = PlayerPrefs.GetInt("pScore1");
            playerScore2 = PlayerPrefs.GetInt("pScore2");
            playerScore3 = PlayerPrefs.GetInt("pScore3");
            enemyScore1 = PlayerPrefs.GetInt("eScore1");
            enemyScore2 = PlayerPrefs.GetInt("eScore2");
            enemyScore3 = PlayerPrefs.GetInt("eScore3");
            playerScore = playerScore1 + playerScore2 + playerScore3;
            enemyScore = enemyScore1 + enemyScore2 + enemyScore3;

            // Player scores come first, then enemy scores; getMaxScore looks at all six.
            int[] scores = { playerScore1, playerScore2, playerScore3, enemyScore1, enemyScore2, enemyScore3 };
            maxScore = getMaxScore(scores);
            name1 = PlayerPrefs.GetString("gameName1");
            name2 = PlayerPrefs.GetString("gameName2");
            name3 = PlayerPrefs.GetString("gameName3");

            StartCoroutine(showAnimation());
        }
    }

    /// <summary>
    /// 显示动画
    /// </summary>
    IEnumerator showAnimation()
    {
        // Defers the drawing by one frame after showResult.
        yield return null;
        #region 第一个游戏
        setNameTexts(1, name1);
        setScoreTexts(1, playerScore1, enemyScore1);
        showRadar(1, playerScore1, enemyScore1);
        // Each total text gets one count-up per game, running from the previous sum to the new
        // one. For example, player scores 30, 20 and 50 give ranges 0–30, 30–50 and 50–100. All
        // six of these count-ups start in the same frame.
        StartCoroutine(numberIncrease(totalScore1, 0, playerScore1, 1f));
        StartCoroutine(numberIncrease(totalScore2, 0, enemyScore1, 1f));
        #endregion
        #region 第二个游戏
        setNameTexts(2, name2);
        setScoreTexts(2, playerScore2, enemyScore2);
        showRadar(2, playerScore2, enemyScore2);
        StartCoroutine(numberIncrease(totalScore1, playerScore1, playerScore1 + playerScore2, 1f));
        StartCoroutine(numberIncrease(totalScore2, enemyScore1, enemyScore1 + enemyScore2, 1f));
        #endregion
        #region 第三个游戏
        setNameTexts(3, name3);
        setScoreTexts(3, playerScore3, enemyScore3);
        showRadar(3, playerScore3, enemyScore3);
        StartCoroutine(numberIncrease(totalScore1, playerScore1 + playerScore2, playerScore, 1f));
        StartCoroutine(numberIncrease(totalScore2, enemyScore1 + enemyScore2, enemyScore, 1f));
        #endregion

        #region 显示皇冠
        // A tie counts as a player win, so crown1 falls when the totals are equal.
        if (playerScore >= enemyScore)
        {
            StartCoroutine(showCrown(true));
        }
        else
        {
            StartCoroutine(showCrown(false));
        }
        #endregion
    }

    /// <summary>
    /// 显示雷达图
    /// </summary>
    void showRadar(int index, float pScore, float eScore)
    {
        // Both scales stay 0 when the game's two scores sum to 0. Otherwise each scale is its
        // score over maxScore, e.g. 40 and 80 with a maximum of 80 give 0.5 and 1.
        float pvalue = 0;
        float evalue = 0;
        if (Math.Abs(pScore + eScore) > Mathf.Epsilon)
        {
            pvalue = pScore / maxScore;
            evalue = eScore / maxScore;
        }
        // Index 1 to 3 selects that game's player and enemy images; any other value changes
        // nothing.
        switch (index)
        {
            case 1:
                player1.rectTransform.scaleTo(ANIMATIONTIME, Vector3.one * pvalue);
                enemy1.rectTransform.scaleTo(ANIMATIONTIME, Vector3.one * evalue);
                break;
            case 2:
                player2.rectTransform.scaleTo(ANIMATIONTIME, Vector3.one * pvalue);
                enemy2.rectTransform.scaleTo(ANIMATIONTIME, Vector3.one * evalue);
                break;
            case 3:
                player3.rectTransform.scaleTo(ANIMATIONTIME, Vector3.one * pvalue);
                enemy3.rectTransform.scaleTo(ANIMATIONTIME, Vector3.one * evalue);
                break;
        }
    }

    /// <summary>
    /// 设置名称文本
    /// </summary>
    void setNameTexts(int index, string value)
    {
        // The index picks one of three tags. Overflow mode lets a long name be drawn past the
        // label width instead of wrapping.
        switch (index)
        {
            case 1:
                nametag1.gameObject.SetActive(true);
                gamename1.fontSize = (int)Global.dp2px(11f);  
                gamename1.horizontalOverflow = HorizontalWrapMode.Overflow;
                gamename1.text = value;
                break;
            case 2:
                nametag2.gameObject.SetActive(true);
                gamename2.fontSize = (int)Global.dp2px(11f);
                gamename2.horizontalOverflow = HorizontalWrapMode.Overflow;
                gamename2.text = value;
                break;
            case 3:
                nametag3.gameObject.SetActive(true);
                gamename3.fontSize = (int)Global.dp2px(11f);
                gamename3.horizontalOverflow = HorizontalWrapMode.Overflow;
                gamename3.text = value;
                break;
        }
    }

    /// <summary>
    /// 设置分数文本
    /// </summary>
    void setScoreTexts(int index, int value1, int value2)
    {
        // Creates two new labels on every call, the player's on the left and the enemy's on the
        // right of targettran's centre. pos is half of targettran's width and serves as the
        // radius.
        float pos = targettran.rect.width / 2;
        Text text1 = Instantiate(textprefab);
        Text text2 = Instantiate(textprefab);
        text1.transform.SetParent(targettran, false);
        text2.transform.SetParent(targettran, false);
        text1.rectTransform.localScale = Vector3.one;
        text2.rectTransform.localScale = Vector3.one;

        text1.rectTransform.sizeDelta = new Vector2(Global.dp2px(40), Global.dp2px(20));
        text2.rectTransform.sizeDelta = new Vector2(Global.dp2px(40), Global.dp2px(20));
        text1.fontSize = (int)Global.dp2px(12);
        text2.fontSize = (int)Global.dp2px(12);
        switch (index)
        {
            case 1:
                text1.color = new Color32(255, 105, 80, 255);
                text2.color = new Color32(255, 105, 80, 255);
                // Game 1 uses the upper pair of vertices of a regular hexagon of radius pos, at
                // (±pos/2, pos·√3/2). Each label is pushed outward by half its own size so it
                // clears the vertex. With a width of 200, pos is 100 and the player's vertex is
                // (-50, 86.6) before that push.
                text1.rectTransform.anchoredPosition = new Vector2(-pos / 2 - text1.rectTransform.rect.width / 2, pos * Mathf.Sqrt(3) / 2 + text1.rectTransform.rect.height / 2);
                text2.rectTransform.anchoredPosition = new Vector2(pos / 2 + text2.rectTransform.rect.width / 2, pos * Mathf.Sqrt(3) / 2 + text2.rectTransform.rect.height / 2);
                break;
            case 2:
                text1.color = new Color32(127, 86, 146, 255);
                text2.color = new Color32(127, 86, 146, 255);
                // Game 2 uses the middle pair of vertices, (±pos, 0).
                text1.rectTransform.anchoredPosition = new Vector2(-pos - text1.rectTransform.rect.width / 2, 0);
                text2.rectTransform.anchoredPosition = new Vector2(pos + text2.rectTransform.rect.width / 2, 0);
                break;
            case 3:
                text1.color = new Color32(82, 205, 216, 255);
                text2.color = new Color32(82, 205, 216, 255);
                // Game 3 mirrors game 1 below the centre, at (±pos/2, -pos·√3/2).
                text1.rectTransform.anchoredPosition = new Vector2(-pos / 2 - text1.rectTransform.rect.width / 2, -pos * Mathf.Sqrt(3) / 2 - text1.rectTransform.rect.height / 2);
                text2.rectTransform.anchoredPosition = new Vector2(pos / 2 + text2.rectTransform.rect.width / 2, -pos * Mathf.Sqrt(3) / 2 - text2.rectTransform.rect.height / 2);
                break;
        }

        // Both labels count up from 0 over one second.
        StartCoroutine(numberIncrease(text1, 0, value1, 1f));
        StartCoroutine(numberIncrease(text2, 0, value2, 1f));
    }

    /// <summary>
    /// 获取数组中最大值
    /// </summary>
    int getMaxScore(int[] scores)
    {
        // Reads exactly indices 0 to 5, so the array must hold at least six scores; with fewer it
        // throws IndexOutOfRangeException.
        int max = scores[0];
        for (int i = 0; i < 6; i++)
        {
            if (max < scores[i])
            {
                max = scores[i];
            }
        }
        return max;
    }

    /// <summary>
    /// 分数增长动画
    /// </summary>
    IEnumerator numberIncrease(Text target, float startValue, float endValue, float time)
    {
        // If endValue is below startValue the loop never runs and the text is left unchanged. If
        // the two are equal, the first pass writes the end value and stops.
        float cval = startValue;

        // Increments at a rate of (end − start)/time per second and clamps at the end value. The
        // loop ends in the frame that writes the end value. Example: 0 to 120 over 1 s at 60 fps
        // adds 2 per frame.
        while (cval <= endValue)
        {
            cval = cval + ((endValue - startValue) / time) * Time.deltaTime;
            if (cval >= endValue)
            {
                cval = endValue;
            }
            // The cast truncates, so 119.9 shows as 119 until the last pass writes the end value
            // exactly.
            int val = (int)cval;
            target.text = val.ToString();
            if (cval >= endValue)
            {
                yield break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// 显示皇冠
    /// </summary>
    IEnumerator showCrown(bool isWin)
    {
        // The winner's crown plays CrownFall two seconds after the counters start, after the
        // one-second count-ups have finished.
        yield return new WaitForSeconds(2f);
        if (isWin)
        {
            crown1.GetComponent<Animation>().Play("CrownFall");
        }
        else
        {
            crown2.GetComponent<Animation>().Play("CrownFall");
        }
    }
}
