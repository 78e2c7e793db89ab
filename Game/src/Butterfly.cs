/*
 * Controls one butterfly in the catching game, built on FlyObject, which supplies its
 * RectTransform, target position, speed and movement helpers. Each frame it either wanders,
 * choosing a new random target whenever it arrives, or, once around has been called, flies to a
 * given point and then circles. A press reports its position and Index through onReturnPosition.
 * createSymbols and finishCreateSymbols spawn a mark above it, and createSymbols also broadcasts a
 * score record with the reaction time measured from CatchButterfly's startTime.
 */
using LitJson;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class Butterfly : FlyObject
{
    public delegate void ReturnPosition(Vector2 position, int index);//通知回调

    public Sprite right;
    public Sprite wrong;
    public Sprite henggang;
    public event ReturnPosition onReturnPosition;
    public int Index { get; set; }
    public bool isHitted { get; set; }
    private BoxCollider2D bc;
    private bool isInPos;
    private bool isAround;
    /// <summary>
    /// Milliseconds from the round's start to this hit or miss.
    /// </summary>
    private int responseTime;

    /// <summary>
    /// Fraction of the parent's width; Init replaces it with the absolute side length.
    /// </summary>
    private float size = 0.171875f;
    public override void Start()
    {
        base.Start();
        Init();
    }

    private void Init()
    {
        // For a 640-wide parent this gives 110 units per side, and the collider covers only the
        // central half, 55 by 55.
        size = this.transform.parent.GetComponent<RectTransform>().rect.width * size;
        rec.sizeDelta = new Vector2(size, size);
        bc = GetComponent<BoxCollider2D>();
        bc.size = rec.sizeDelta * 0.5f;
        // A random delay of up to one second keeps the wing animations of several butterflies out
        // of step.
        Invoke("Wing", UnityEngine.Random.Range(0f, 1f));
    }

    private void Update()
    {
        CheckPosition();
    }

    //检查位置，当到达某一位置时触发一次地逻辑
    void CheckPosition()
    {
        if (isAround)
        {
            Vector3 pos;
            pos = new Vector3(0, -(UnityEngine.Screen.height - this.transform.parent.GetComponent<RectTransform>().rect.height) / 2, 0);
            base.LookAtPoint(this.transform.parent.GetComponent<RectTransform>().position);
            // Once the target is reached the flag stays set, so later frames keep circling.
            isInPos |= rec.anchoredPosition == targetPos;
            if (isInPos)
            {
                RotateAroundCenter();
            }
            else
            {
                MoveTowardTarget(moveSpeed);
            }
        }
        else
        {
            if (rec.anchoredPosition == targetPos)
            {
                //停止移动时
                RandomTargetPosition();
            }
            else
            {
                //正在移动时
                base.AdjustAngle();
                base.MoveTowardTarget(moveSpeed);
            }
        }
    }

    public void around(Vector2 targetP)
    {
        isAround = true;
        targetPos = targetP;
        // Speed is set so the distance to the target is covered in 1.2 seconds; for example, 240
        // units gives 200 per second.
        moveSpeed = Vector2.Distance(targetPos, rec.anchoredPosition) / 1.2f;
    }

    public override void OnPointerDown(BaseEventData data)
    {
        // Passes the current position and Index to the listener, which CatchButterfly uses to aim
        // the net.
        onReturnPosition(rec.anchoredPosition, Index);
    }

    void Wing()
    {
        Animator animator = this.GetComponent<Animator>();
        animator.SetTrigger("Wing");
    }

    public void createSymbols()
    {
        Vector2 targetPos = rec.anchoredPosition;
        GameObject obj = Instantiate(SymbolPrefab);
        obj.transform.SetParent(this.transform.parent, false);
        RectTransform rect = obj.GetComponent<RectTransform>();
        ButterflySymbol script = obj.GetComponent<ButterflySymbol>();
        script.butterRec = this.rec;
        // The offset is half of each height, so the mark sits just on top of the butterfly.
        float delt = (rec.rect.height + rect.rect.height) / 2;
        targetPos = new Vector2(targetPos.x, targetPos.y + delt);
        rect.anchoredPosition = targetPos;

        JsonData eventData = new JsonData();
        long startTime = this.GetComponentInParent<CatchButterfly>().startTime;
        // Only the first call for a butterfly counts as correct and marks it hit; any later call
        // records a wrong answer and vibrates.
        if (!isHitted)
        {
            //记录反应时间
            responseTime = (int)((DateTime.Now.Ticks - startTime) / 10000);
            eventData["correct"] = true;
            eventData["resptime"] = responseTime;
            eventData["timestamp"] = Global.ComTime();
            BroadcastManager.GetInstance().BroadCast("sendScoreData", eventData);
            isHitted = true;
            script.Sp = right;
        }
        else
        {
            responseTime = (int)((DateTime.Now.Ticks - startTime) / 10000);
            eventData["correct"] = false;
            eventData["resptime"] = responseTime;
            eventData["timestamp"] = Global.ComTime();
            BroadcastManager.GetInstance().BroadCast("sendScoreData", eventData);
            //给予震动提示
            SoundManager.GetInstance().Vibration();
            script.Sp = wrong;
        }

    }


    public void finishCreateSymbols()
    {
        Vector2 targetPos = rec.anchoredPosition;
        GameObject obj = Instantiate(SymbolPrefab);
        obj.transform.SetParent(this.transform.parent, false);
        RectTransform rect = obj.GetComponent<RectTransform>();
        ButterflySymbol script = obj.GetComponent<ButterflySymbol>();
        script.butterRec = this.rec;
        float delt = (rec.rect.height + rect.rect.height) / 2;
        targetPos = new Vector2(targetPos.x, targetPos.y + delt);
        rect.anchoredPosition = targetPos;
        // Butterflies already hit keep the prefab's own sprite on this mark; only missed ones get
        // the dash sprite.
        if (!isHitted)
        {
            script.Sp = henggang;
        }
    }





}
