/*
 * Runs the butterfly-catching rounds. Each round spawns three to seven butterflies, records the
 * start time and forwards a butterfly press to the NetShooter while the round is open. Every
 * "symbolfinish" broadcast from a vanishing mark counts down shootCountLeft. At zero the round
 * closes and missed butterflies get a dash mark; if any were missed, all butterflies gather into a
 * circle. Four seconds later the butterflies are destroyed and a new round starts.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class CatchButterfly : MonoBehaviour
{
    public GameObject ButterflyPrefabRed;
    public GameObject ButterflyPrefabBlue;
    public GameObject ButterflyPrefabYellow;
    public GameObject DragonflyPrefab;

    private RectTransform rec;
    List<Butterfly> bfs = new List<Butterfly>();
    private NetShooter netShooter;

    [SerializeField] private float SHOOTSPEED;
    [SerializeField] private float SHOOTWAITTIME;

    private bool finish;
    private int shootCountLeft;
    /// <summary>
    /// Number of butterflies in the current round; bfs is indexed 0 to COUNT-1, matching
    /// Butterfly.Index.
    /// </summary>
    private int COUNT;
    [HideInInspector] public bool canTouch = true;

    /// <summary>
    /// Circle radius as a fraction of width; Init turns it into units, 210 for a 640-wide panel.
    /// </summary>
    private float R = 0.328125f;

    public long startTime;

    void Awake()
    {
        rec = GetComponent<RectTransform>();
        // Registered in Awake so the count is listening before any mark can be destroyed.
        BroadcastManager.GetInstance().register("CatchButterfly", "symbolfinish", OnSymbolFinish);
    }


    // Use this for initialization
    void Start()
    {
        Init();
        showQuestion();
    }

    void Init()
    {
        netShooter = GetComponentInChildren<NetShooter>();
        R = rec.rect.width * R;
        //初始化
        for (int i = 0; i < 2; i++)
        {
            // The two dragonflies are made once and survive every round refresh.
            GameObject go = Instantiate(DragonflyPrefab);
            go.transform.SetParent(this.rec, false);
        }
    }

    void showQuestion()
    {
        //蝴蝶随机出现，出现的个数也是随机变化的
        COUNT = UnityEngine.Random.Range(3, 8);
        shootCountLeft = COUNT;
        //重置标志位
        finish = false;
        //初始化蝴蝶
        bfs.Clear();
        for (int i = 0; i < COUNT; i++)
        {
            GameObject go = Instantiate(ButterflyPrefabBlue);
            go.transform.SetParent(this.rec, false);
            go.GetComponent<Butterfly>().Index = i;
            go.GetComponent<Butterfly>().onReturnPosition += OnReturnPosition;
            bfs.Add(go.GetComponent<Butterfly>());
        }

        //开始时间
        startTime = DateTime.Now.Ticks;
    }

    void OnReturnPosition(Vector2 targetPos, int index)
    {
        // Shot speed scales with panel width against a 640 base, so a 1280-wide panel fires twice
        // as fast.
        float factor = rec.rect.width / 640f;
        if (canTouch == true && finish == false)
        {
            netShooter.ShootNet(targetPos, index, SHOOTSPEED * factor, SHOOTWAITTIME);
        }
    }

    ///<summary>
    ///***刷新题目
    ///</summary>
    IEnumerator refreshQuestions()
    {
        yield return new WaitForSeconds(4f);
        for (int i = 0; i < bfs.Count; i++)
        {
            Destroy(bfs[i].gameObject);
        }

        showQuestion();
    }


    void OnSymbolFinish(JsonData d)
    {
        shootCountLeft--;
        // The dash marks made at the close also broadcast when they vanish, which drives the
        // counter below zero. Only showQuestion's reset can make it reach zero again.
        if (shootCountLeft == 0)
        {
            finish = true;
            bool flag = finishCheck();
            if (flag == true)
            {
                rotateAroundCentre();
            }
            StartCoroutine(refreshQuestions());
        }

    }

    bool finishCheck()
    {
        bool flag = false;
        for (int i = 0; i < COUNT; i++)
        {
            if (bfs[i].isHitted == false)
            {
                flag = true;
                bfs[i].finishCreateSymbols();
            }
        }

        return flag;
    }

    void rotateAroundCentre()
    {
        // The spacing angle is 2π/COUNT. Using sin for x and cos for y puts the first butterfly at
        // the top, with the rest following clockwise; COUNT 4 gives (0,R), (R,0), (0,-R), (-R,0).
        float jiaodu = (float)(2 * Math.PI / COUNT);
        for (int i = 0; i < COUNT; i++)
        {
            Vector2 targetPos = new Vector2(Mathf.Sin(jiaodu * i), Mathf.Cos(jiaodu * i)) * R;
            bfs[i].around(targetPos);
        }
    }

}
