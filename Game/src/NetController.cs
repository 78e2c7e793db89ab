/*
 * Net projectile that sizes itself to its parent and spins while it flies. It removes itself when
 * it hits the butterfly with its own Index, or after five seconds.
 */
using UnityEngine;

public class NetController : MonoBehaviour
{
    private RectTransform rec;
    private BoxCollider2D bc;
    private Rigidbody2D rb;
    public int Index { get; set; }
    private float rotateSpeed = 300f;
    private float size = 0.2f;
    private void Awake()
    {
        rec = GetComponent<RectTransform>();
        bc = GetComponent<BoxCollider2D>();
        rb = GetComponent<Rigidbody2D>();
    }
    private void Start()
    {
        Init();
        Destroy(gameObject, 5f);
    }

    private void Update()
    {
        rec.Rotate(Vector3.right, rotateSpeed * Time.deltaTime);
    }

    private void Init()
    {
        // The 0.2 factor is overwritten by the result, 20% of the parent's width, and the collider
        // is matched to that square.
        size = transform.parent.GetComponent<RectTransform>().rect.width * size;
        rec.sizeDelta = new Vector2(size, size);
        bc.size = rec.sizeDelta;
    }

    public void Shoot(Vector2 vel)
    {
        rb.velocity = vel;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        Butterfly bf = other.GetComponent<Butterfly>();
        int index = bf.Index;
        // Nets that touch a butterfly with a different Index fly on through it.
        if (index == Index)
        {
            bf.createSymbols();
            Destroy(gameObject);
        }
    }
}
