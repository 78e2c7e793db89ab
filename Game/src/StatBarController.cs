/*
 * Shows the two-player status bar: heads, scores, correct/wrong marks, a time value and a progress
 * bar splitting the two scores. Awake subscribes to SetHead's head events and registers five
 * BroadcastManager channels, and OnDestroy undoes every one of them. The score and time handlers
 * store values in fields, and Update copies those fields into the texts each frame. The progress
 * bar and the state marks are driven directly by the handlers.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatBarController : MonoBehaviour
{
    /// <summary>
    /// 我的头像
    /// </summary>
    public Image playerHead;

    /// <summary>
    /// 我的是否正确状态
    /// </summary>
    public Image playerState;

    /// <summary>
    /// 我的分数
    /// </summary>
    public Text playerScore;

    /// <summary>
    /// 对方头像
    /// </summary>
    public Image enemyHead;

    /// <summary>
    /// 对方是否正确状态
    /// </summary>
    public Image enemyState;

    /// <summary>
    /// 对方分数
    /// </summary>
    public Text enemyScore;

    /// <summary>
    /// 游戏时间
    /// </summary>
    public Text timeText;

    /// <summary>
    /// ProgressBar is moved horizontally by progressBarControll; ProgressTransform plays the
    /// ProgressBarTransparent animation when either side answers correctly.
    /// </summary>
    public RectTransform ProgressBar;
    public Image ProgressTransform;

    /// <summary>
    /// 本地得分
    /// </summary>
    private int pScore;

    /// <summary>
    /// 对方得分
    /// </summary>
    private int eScore;

    /// <summary>
    /// 时间
    /// </summary>
    private int time;

    void Awake()
    {
        SetHead.GetInstance().onHeadImageReturn += setPlayerHead;
        SetHead.GetInstance().onEnemyHeadReturn += setEnemyHead;
        // Each channel is registered under the StatBarController name, which OnDestroy uses to
        // unregister it.
        BroadcastManager.GetInstance().register("StatBarController", "initStatBar", initStatBar);
        BroadcastManager.GetInstance().register("StatBarController", "showTime", showTime);
        BroadcastManager.GetInstance().register("StatBarController", "showPlayerScore", showPlayerScore);
        BroadcastManager.GetInstance().register("StatBarController", "showEnemyScore", showEnemyScore);
        BroadcastManager.GetInstance().register("StatBarController", "showPeerOffline", showPeerOffline);
    }

    void OnDestroy()
    {
        SetHead.GetInstance().onHeadImageReturn -= setPlayerHead;
        SetHead.GetInstance().onEnemyHeadReturn -= setEnemyHead;
        BroadcastManager.GetInstance().unregister("StatBarController", "initStatBar");
        BroadcastManager.GetInstance().unregister("StatBarController", "showTime");
        BroadcastManager.GetInstance().unregister("StatBarController", "showPlayerScore");
        BroadcastManager.GetInstance().unregister("StatBarController", "showEnemyScore");
        BroadcastManager.GetInstance().unregister("StatBarController", "showPeerOffline");
    }

    void Update()
    {
        playerScore.text = pScore + "";
        enemyScore.text = eScore + "";
        // Values under 10 get a leading zero, so 7 shows as 07 and 12 as 12.
        if (time >= 10)
        {
            timeText.text = time + "";
        }
        else {
			timeText.text = "0"+time;
        }

    }

    /// <summary>
    /// 设置自己头像
    /// </summary>
    private void setPlayerHead(Sprite head)
    {
        if (head != null)
        {
            playerHead.sprite = head;
        }
    }

    /// <summary>
    /// 设置对手头像
    /// </summary>
    private void setEnemyHead(Sprite headImage)
    {
        if (headImage != null)
        {
            enemyHead.sprite = headImage;
        }
    }

    /// <summary>
    /// 初始化状态栏
    /// </summary>
    private void initStatBar(LitJson.JsonData data)
    {
        if (data != null)
        {
            // Only the scores are reset; time keeps its last value until showTime arrives. With
            // both scores at zero, progressBarControll centres the bar.
            pScore = 0;
            eScore = 0;
            progressBarControll();
        }
    }

    /// <summary>
    /// 显示时间
    /// </summary>
    /// <param name="data">时</param>
    private void showTime(LitJson.JsonData data)
    {
        if (data != null)
        {
            // The payload must hold an int under time; a null payload is logged and the old value
            // stays.
            int t = (int)data["time"];
            this.time = t;
        }
        else {
            Utils.print(LogLevel.DEBUG, "ShowTimeData doesn't exist");
        }
    }

    /// <summary>
    /// 显示我自己得分
    /// </summary>
    /// <param name="data">正/误</param>
    private void showPlayerScore(LitJson.JsonData data)
    {
        if (data != null)
        {
            // The payload carries the full score, not a delta, plus a correct flag that picks the
            // Correct or Wrong sprite.
            int score = (int)data["score"];
            bool correct = (bool)data["correct"];
            this.pScore = score;
            progressBarControll();
            playerStateAnimation(correct);
        }
        else {
            Utils.print(LogLevel.DEBUG, "ScoreData doesn't exist");
        }
    }

    /// <summary>
    /// 显示他人得分
    /// </summary>
    /// <param name="data">正/误</param>
    private void showEnemyScore(LitJson.JsonData data)
    {
        if (data != null)
        {
            int score = (int)data["score"];
            bool correct = (bool)data["correct"];
            this.eScore = score;
            progressBarControll();
            enemyStateAnimation(correct);
        }
        else {
            Utils.print(LogLevel.DEBUG, "ScoreData doesn't exist");
        }
    }

    /// <summary>
    /// 设置敌人头像
    /// </summary>
    private void showPeerOffline(LitJson.JsonData data)
    {
        if (data != null)
        {
            // Only alpha changes: Color32 alpha 100 of 255, about 0.39 after conversion to Color,
            // dims the opponent head while keeping its colour.
            Color32 src = new Color32();
            src = enemyHead.color;
            Color dest = new Color32(src.r, src.g, src.b, 100);
            enemyHead.color = dest;
        }
    }

    public void progressBarControll()
    {
        float progressNum;
        // progressNum is the player's share of the total: 30 to 10 gives 0.75, and a 0 to 0 start
        // falls back to 0.5 to avoid dividing by zero.
        if (pScore + eScore != 0)
        {
            progressNum = (float)pScore / ((float)pScore + (float)eScore);
        }
        else
        {
            progressNum = 0.5f;
        }

        // The x target runs from minus half the bar width at share 0 to plus half at share 1; with
        // width 400 and share 0.75, gox is -200 + 300 = 100.
        float gox = -(ProgressBar.rect.width / 2) + ProgressBar.rect.width * progressNum;

        ProgressBar.localPositionTo(0.1f, new Vector3(gox, ProgressBar.localPosition.y, 0.0f));
    }

    private void playerStateAnimation(bool result)
    {
        if (result)
        {
            playerState.sprite = Resources.Load<Sprite>("Images/Correct");
            // A correct answer from either side also plays the progress bar animation.
            progressBarTransparent();
        }
        else
        {
            playerState.sprite = Resources.Load<Sprite>("Images/Wrong");
        }
        // Stopping a running StatPopOut first makes each new answer restart the pop from its
        // beginning.
        if (playerState.GetComponent<Animation>().IsPlaying("StatPopOut"))
        {
            playerState.GetComponent<Animation>().Stop();
        }
        playerState.GetComponent<Animation>().Play("StatPopOut");
    }

    private void enemyStateAnimation(bool result)
    {
        if (result)
        {
            enemyState.sprite = Resources.Load<Sprite>("Images/Correct");
            progressBarTransparent();
        }
        else
        {
            enemyState.sprite = Resources.Load<Sprite>("Images/Wrong");
        }
        if (enemyState.GetComponent<Animation>().IsPlaying("StatPopOut"))
        {
            enemyState.GetComponent<Animation>().Stop();
        }
        enemyState.GetComponent<Animation>().Play("StatPopOut");
    }

    private void progressBarTransparent()
    {
        if (ProgressTransform.GetComponent<Animation>().IsPlaying("ProgressBarTransparent"))
        {
            ProgressTransform.GetComponent<Animation>().Stop();
        }
        ProgressTransform.GetComponent<Animation>().Play("ProgressBarTransparent");
    }

}
