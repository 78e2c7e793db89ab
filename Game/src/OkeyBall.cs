/*
 * Ball that logs the name of anything it collides with and destroys that object 0.1 s later.
 */
using UnityEngine;

public class OkeyBall : MonoBehaviour {
    void OnCollisionEnter2D(Collision2D col)
    {
        print(col.gameObject.name);
        Destroy(col.gameObject, 0.1f);
    }
    private float hitFactor(Vector2 ballPos, Vector2 racketPos, float racketWidth)
    {
        return (ballPos.x - racketPos.x) / racketWidth;
    }
}
