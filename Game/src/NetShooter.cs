/*
 * Launcher near the bottom of its parent that fires nets toward a point and then runs a cooldown.
 * ShootNet spawns a net carrying the target's Index and starts a coroutine. That coroutine blocks
 * touch on the parent CatchButterfly, fills a frame image over the wait time, then re-enables
 * touch and stamps startTime.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;

public class NetShooter : MonoBehaviour
{
    public GameObject NetPrefab;
    private RectTransform rec;
    public Image filledFrame;
    public Image net;
    private CatchButterfly cbf;

    private float size = 0.21875f;

    private void Start()
    {
        Init();
    }

    private void Init()
    {
        rec = GetComponent<RectTransform>();
        cbf = GetComponentInParent<CatchButterfly>();
        size = transform.parent.GetComponent<RectTransform>().rect.width * size;
        rec.sizeDelta = new Vector2(size, size);
        // Offset down from its anchor by 43% of the parent's height.
        rec.anchoredPosition = new Vector2(0, -0.43f * transform.parent.GetComponent<RectTransform>().rect.height);
    }

    public void ShootNet(Vector2 pos, int index,float speed, float waitTime)
    {
        shoot(pos, index, speed);
        ShooterAnimation(waitTime);
    }

    private void shoot(Vector2 pos, int index,float speed)
    {
        GameObject go = Instantiate(NetPrefab, rec.anchoredPosition, Quaternion.identity) as GameObject;
        go.transform.SetParent(rec.parent, false);
        Vector2 start = rec.anchoredPosition;
        Vector2 end = pos;
        // Only the direction of end - start is used; the net's speed is always the given speed.
        Vector2 vel = end - start;
        go.GetComponent<NetController>().Index = index;
        go.GetComponent<NetController>().Shoot(vel.normalized * speed);
    }

    private void ShooterAnimation(float waitTime)
    {
        StartCoroutine(shooterAnimation(waitTime));
    }

    private IEnumerator shooterAnimation(float wait)
    {
        cbf.canTouch = false;
        net.color = new Color32(255,255,255,100);
        float delta = 0.0f;
        while (delta <= 1.0f)
        {
            // The fill grows by 1/wait per second, so with wait 2 the frame fills in about two
            // seconds.
            delta += 1.0f / wait * Time.deltaTime;
            filledFrame.fillAmount = delta;
            yield return null;
        }
        net.color = Color.white;
        cbf.canTouch = true;
        cbf.startTime = DateTime.Now.Ticks;
    }
}
