/*
 * Drives one ball of a paddle game. After spawning it blinks twice, then gravity is applied.
 * Hitting a paddle bounces it upward at an angle set by where it struck and adds a point. Entering
 * any trigger subtracts a point, spawns a particle effect near the bottom, and removes the ball.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JuggleBall : MonoBehaviour {
    [HideInInspector]
    public DoubleJuggle dj;
    public GameObject ps;
    RectTransform rec;
    Rigidbody2D rigid;
    UnityEngine.UI.Image img;

    public float speed = 10f;
    private float SHAKETIME = 0.15f;
    private float WAITTIME = 0.5f;
    void Awake()
    {
        dj = GameObject.Find("1032").GetComponent<DoubleJuggle>();
        ps = Resources.Load<GameObject>("PreLoad/Prefabs/JuggleParticle");
        rec = GetComponent<RectTransform>();
        rigid = GetComponent<Rigidbody2D>();
        img = GetComponent<UnityEngine.UI.Image>();
    }

    IEnumerator Start()
    {
        Init();
        // The image toggles off and on twice at 0.15 s per change, then after a further 0.5 s
        // gravityScale becomes 0.6, 1.1 s after Start began.
        yield return new WaitForSeconds(SHAKETIME);
        img.enabled = false;
        yield return new WaitForSeconds(SHAKETIME);
        img.enabled = true;
        yield return new WaitForSeconds(SHAKETIME);
        img.enabled = false;
        yield return new WaitForSeconds(SHAKETIME);
        img.enabled = true;
        yield return new WaitForSeconds(WAITTIME);
        rigid.gravityScale = 0.6f;
    }

    void Init()
    {
        rec.sizeDelta = new Vector2(65f, 65f);
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        //判定碰撞物体
        if (col.gameObject.name.StartsWith("Pad"))
        {
            // Gives the ball's offset from the paddle centre as a fraction of paddle width. A ball
            // 20 units right of centre on a 100-wide paddle gives 0.2, so the direction (0.2, 1)
            // normalises to about (0.196, 0.981), always upward.
            float x = hitFactor(
                transform.position,
                col.transform.position,
                col.collider.bounds.size.x);

            Vector2 dir = new Vector2(x, 1).normalized;

            GetComponent<Rigidbody2D>().velocity = dir * speed;
            dj.addScore();
        }
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        dj.subScore();
        //添加一个失去球时的场景
        Vector3 targetPos = new Vector3(GetComponent<RectTransform>().localPosition.x, -GameObject.Find("1032").GetComponent<RectTransform>().rect.height * 0.49f, -10f);
        GameObject g = Instantiate(ps, targetPos, Quaternion.identity) as GameObject;
        g.transform.SetParent(GameObject.Find("1032").transform, false);
        Destroy(g, 3f);
        Destroy(gameObject, 1f);
    }

    float hitFactor(Vector2 ballPos, Vector2 racketPos,
                float racketWidth)
    {
        // ascii art:
        //
        // 1  -0.5  0  0.5   1  <- x value
        // ===================  <- racket
        //
        return (ballPos.x - racketPos.x) /
               racketWidth;
    }
}
