/*
 * Draws two six-value polygons from player data that arrives through the broadcast manager, one
 * for each player. drawSpider1 and drawSpider2 each build start values from playerext.prop and end
 * values from the next level's bar entry in the cached LevelData JSON. When that data is missing,
 * start values default to 200 and end values to 260. drawSpider2 also reads level1 and the arrays
 * stored by drawSpider1, so the result depends on drawSpider1 running first. The polygons are
 * drawn by the DrawSpiderAndTextNew component on the same object after a 0.2 s delay.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class DrawSpiders : MonoBehaviour {
    private DrawSpiderAndTextNew draw;
    public RectTransform spiderBackground;
    private int level1;
    private int level2;
    private float[] valin1;                 //初值 
    private float[] valin2;                 //初值
    private float[] maxval1;                //终值
    private float[] maxval2;                //终值

    /// <summary>
    /// Registration here is paired with the unregister calls in OnDestroy, which use the same event
    /// and key names.
    /// </summary>
    void Awake()
    {
        draw = GetComponent<DrawSpiderAndTextNew>();

        BroadcastManager.GetInstance().register("DrawSpiders", "drawSpider1", drawSpider1);
        BroadcastManager.GetInstance().register("DrawSpiders", "drawSpider2", drawSpider2);
    }

    void OnDestroy()
    {
        BroadcastManager.GetInstance().unregister("DrawSpiders", "drawSpider1");
        BroadcastManager.GetInstance().unregister("DrawSpiders", "drawSpider2");
    }

    /// <summary>
    /// Hides the background by zeroing its scale, waits 0.2 s, then calls scaleTo with 0.1 and
    /// Vector3.one to bring it back to unit scale.
    /// </summary>
    IEnumerator Start()
    { 
        spiderBackground.localScale = Vector3.zero;
        yield return new WaitForSeconds(0.2f);
        spiderBackground.scaleTo(0.1f, Vector3.one);
    }

    private void drawSpider1(JsonData data)
    {
        if (data == null)
        {
            return;
        }
        // New arrays are made on every call, so a player with no prop block is drawn from these
        // defaults.
        valin1 = new float[6] { 200f, 200f, 200f, 200f, 200f, 200f };
        maxval1 = new float[6] { 260f, 260f, 260f, 260f, 260f, 260f };
        if (data["playerext"].Keys.Contains("prop"))
        {
            level1 = (int)data["playerext"]["level"];
            // The axis order is fixed: 0 speed, 1 focus, 2 flexi, 3 psolving, 4 calc, 5 memory.
            // The end values below use the same order, and both arrays must match index for index.
            valin1[0] = Global.convert(data["playerext"]["prop"]["speed"], 200f);
            valin1[1] = Global.convert(data["playerext"]["prop"]["focus"], 200f);
            valin1[2] = Global.convert(data["playerext"]["prop"]["flexi"], 200f);
            valin1[3] = Global.convert(data["playerext"]["prop"]["psolving"], 200f);
            valin1[4] = Global.convert(data["playerext"]["prop"]["calc"], 200f);
            valin1[5] = Global.convert(data["playerext"]["prop"]["memory"], 200f);

            string levelData = PlayerPrefs.GetString("LevelData");
            if (!string.IsNullOrEmpty(levelData))
            {
                JsonData info = JsonMapper.ToObject(levelData);
                // End values come from the entry one past the player's level; for example, level 3
                // reads levels[4].bar. If no LevelData is stored, the 260 defaults stay.
                int l1 = level1;
                maxval1[0] = Global.convert(info["levels"][l1 + 1]["bar"]["speed"], 200f);
                maxval1[1] = Global.convert(info["levels"][l1 + 1]["bar"]["focus"], 200f);
                maxval1[2] = Global.convert(info["levels"][l1 + 1]["bar"]["flexi"], 200f);
                maxval1[3] = Global.convert(info["levels"][l1 + 1]["bar"]["psolving"], 200f);
                maxval1[4] = Global.convert(info["levels"][l1 + 1]["bar"]["calc"], 200f);
                maxval1[5] = Global.convert(info["levels"][l1 + 1]["bar"]["memory"], 200f);
            }
            // Both branches start the same coroutine; without a prop block the 200/260 defaults
            // are drawn.
            StartCoroutine(drawspider1(valin1, maxval1, 0.2f));
        }
        else
        {
            StartCoroutine(drawspider1(valin1, maxval1, 0.2f));
        } 
    }

    private void drawSpider2(JsonData data)
    {
        if (data == null)
        {
            return;
        }
        valin2 = new float[6] { 200f, 200f, 200f, 200f, 200f, 200f };
        maxval2 = new float[6] { 260f, 260f, 260f, 260f, 260f, 260f };
        if (data["playerext"].Keys.Contains("prop"))
        {
            level2 = (int)data["playerext"]["level"];
            valin2[0] = Global.convert(data["playerext"]["prop"]["speed"], 200f);
            valin2[1] = Global.convert(data["playerext"]["prop"]["focus"], 200f);
            valin2[2] = Global.convert(data["playerext"]["prop"]["flexi"], 200f);
            valin2[3] = Global.convert(data["playerext"]["prop"]["psolving"], 200f);
            valin2[4] = Global.convert(data["playerext"]["prop"]["calc"], 200f);
            valin2[5] = Global.convert(data["playerext"]["prop"]["memory"], 200f);

            string levelData = PlayerPrefs.GetString("LevelData");
            if(!string.IsNullOrEmpty(levelData)){
                JsonData info = JsonMapper.ToObject(levelData);
                int l2 = level2;
                maxval2[0] = Global.convert(info["levels"][l2 + 1]["bar"]["speed"], 200f);
                maxval2[1] = Global.convert(info["levels"][l2 + 1]["bar"]["focus"], 200f);
                maxval2[2] = Global.convert(info["levels"][l2 + 1]["bar"]["flexi"], 200f);
                maxval2[3] = Global.convert(info["levels"][l2 + 1]["bar"]["psolving"], 200f);
                maxval2[4] = Global.convert(info["levels"][l2 + 1]["bar"]["calc"], 200f);
                maxval2[5] = Global.convert(info["levels"][l2 + 1]["bar"]["memory"], 200f);
            }
            // When logged in, the players' levels decide the end values. If player 1 is lower,
            // player 1 is redrawn against player 2's end values, and player 2 uses them too. If
            // player 1 is higher, player 2 is drawn against player 1's end values. If the levels
            // are equal, both read the same levels entry, so player 2 uses its own.
            if (LoginManager.GetInstance().LoginState)
            {
                if (level1 < level2)
                {
                    StartCoroutine(drawspider1(valin1, maxval2, 0.2f));
                    StartCoroutine(drawspider2(valin2, maxval2, 0.2f));
                }
                else if (level1 > level2)
                {
                    StartCoroutine(drawspider2(valin2, maxval1, 0.2f));
                }
                else
                {
                    StartCoroutine(drawspider2(valin2, maxval2, 0.2f));
                } 
            }
            else
            {
                // When logged out, both polygons are drawn against player 2's end values, and
                // player 1's is redrawn as well.
                StartCoroutine(drawspider1(valin1, maxval2, 0.2f));
                StartCoroutine(drawspider2(valin2, maxval2, 0.2f));
            }
        }
        else
        { 
            // With no prop block, player 2 keeps its 200 defaults and is drawn against player 1's
            // end values.
            StartCoroutine(drawspider2(valin2, maxval1, 0.2f));
        }
    }

    /// <summary>
    /// Both helpers wait 0.2 s, then pass anitime through. drawspider1 calls DrawPolygon and
    /// drawspider2 calls DrawAnotherPolygon on the same component.
    /// </summary>
    private IEnumerator drawspider1(float[] values, float[] maxvalue, float anitime)
    {
        yield return new WaitForSeconds(0.2f);
        draw.DrawPolygon(values, maxvalue, anitime);
    }

    private IEnumerator drawspider2(float[] values, float[] maxvalue, float anitime)
    {
        yield return new WaitForSeconds(0.2f);
        draw.DrawAnotherPolygon(values, maxvalue, anitime);
    }
}
