/*
 * Shows the end-of-game names and avatars of both sides. Names are polled from PlayerPrefs each
 * frame until a non-empty value appears, and avatars arrive through the two SetHead events. Those
 * handlers are attached in Awake and detached in OnDestroy, so they only act while this component
 * exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameEndController : MonoBehaviour
{
    public Image playerHead;                //用户头像
    public Image enemyHead;                 //敌人头像
    public Text playerName;                 //用户名称
    public Text enemyName;                  //敌人名称

    /// <summary>
    /// Set once the matching name has been shown, which stops further PlayerPrefs reads for that
    /// side.
    /// </summary>
    bool getPlayerName;
    bool getEnemyName;

    private void Awake()
    {
        SetHead.GetInstance().onHeadImageReturn += setPlayerHead;
        SetHead.GetInstance().onEnemyHeadReturn += setEnemyHead;
    }

    private void OnDestroy()
    {
        SetHead.GetInstance().onHeadImageReturn -= setPlayerHead;
        SetHead.GetInstance().onEnemyHeadReturn -= setEnemyHead;
    }
    void Update()
    {
        if (!getPlayerName)
        {
            if (!string.IsNullOrEmpty(PlayerPrefs.GetString("playerName")))
            {
                getPlayerName = true;
                playerName.text = PlayerPrefs.GetString("playerName");
            }
        }

        if (!getEnemyName)
        {
            if (!string.IsNullOrEmpty(PlayerPrefs.GetString("enemyName")))
            {
                getEnemyName = true;
                enemyName.text = PlayerPrefs.GetString("enemyName");
            }
        }
    }

    /// <summary>
    /// 设置玩家头像.
    /// </summary>
    void setPlayerHead(Sprite head)
    {
        // A null sprite is ignored, so the image keeps whatever sprite it already had.
        if (head != null)
        {
            playerHead.sprite = head;           
        }
    }

    /// <summary>
    /// 设置敌人头像.
    /// </summary>
    void setEnemyHead(Sprite headImage)
    {
        if (headImage != null)
        {
            enemyHead.sprite = headImage;
        }
    }
}
