/*
 * Slides two containers in and out of view in response to broadcast messages, over two diagonally
 * rotated panels. The handlers are registered on Awake and removed on OnDestroy, and each one
 * starts a MoveAnimation coroutine that moves a container's anchored position to a target in 0.2
 * seconds. Only playerSlideIn calls Init, which lays out the panels and parks both containers just
 * off-screen. The top container rests one height above its anchor and the bottom container one
 * height below. The disable message deactivates the whole object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ObliquePanelAnimation : MonoBehaviour
{
    public RectTransform toppanel;
    public RectTransform bottompanel;
    public RectTransform topcontainer;
    public RectTransform bottomcontainer;

    private RectTransform parenttran;

    private const float ANIMATIONTIME = 0.2f;


    private bool nn = true;
    private bool mm = true;

    void Awake()
    {

        // Every handler is registered under the owner "Oblique", and OnDestroy removes the same
        // owner and name pairs.
        BroadcastManager.GetInstance().register("Oblique", "playerSlideIn", playerSlideIn);
        BroadcastManager.GetInstance().register("Oblique", "playerSlideOut", playerSlideOut);
        BroadcastManager.GetInstance().register("Oblique", "enemySlideIn", enemySlideIn);
        BroadcastManager.GetInstance().register("Oblique", "enemySlideOut", enemySlideOut);

        BroadcastManager.GetInstance().register("Oblique", "disableOblique", disableSelf);
    }

    void OnDestroy()
    {
        BroadcastManager.GetInstance().unregister("Oblique", "playerSlideIn");
        BroadcastManager.GetInstance().unregister("Oblique", "playerSlideOut");
        BroadcastManager.GetInstance().unregister("Oblique", "enemySlideIn");
        BroadcastManager.GetInstance().unregister("Oblique", "enemySlideOut");


        BroadcastManager.GetInstance().unregister("Oblique", "disableOblique");
    }

    void Update()
    {
        if (Time.time >= 1 && nn == true)
        {
            nn = false;

        }
        if (Time.time >= 4 && mm == true)
        {
            mm = false;
        }
    }

    private void disableSelf(LitJson.JsonData d)
    {
        gameObject.SetActive(false);
    }

    private void Init()
    {
        // The panel sizes come from the parent's current rect. Run before layout has finished, the
        // height and width can be zero and the panels collapse.
        parenttran = GetComponent<RectTransform>();
        float h = parenttran.rect.height;
        float w = parenttran.rect.width;

        // The pivots sit at opposite middle edges, so both panels, rotated to 300 degrees about
        // the same centre point, extend to opposite sides of one slanted line.
        toppanel.pivot = new Vector2(1, 0.5f);
        bottompanel.pivot = new Vector2(0, 0.5f);

        toppanel.eulerAngles = new Vector3(0, 0, 300);
        toppanel.anchoredPosition = Vector2.zero;
        // Width and height both come from the parent's height h and width w, using the sine and
        // tangent of 60 degrees and the sine of 30 degrees; the bottom panel gets the same size.
        toppanel.sizeDelta = new Vector2(((h / 2 + w / 2 / Mathf.Tan(Mathf.PI / 3)) * Mathf.Sin(Mathf.PI / 3)), (h - w / Mathf.Tan(Mathf.PI / 3)) * Mathf.Sin(Mathf.PI / 6) + w / Mathf.Sin(Mathf.PI / 3));


        bottompanel.eulerAngles = new Vector3(0, 0, 300);
        bottompanel.anchoredPosition = Vector2.zero;
        bottompanel.sizeDelta = new Vector2((h / 2 + w / 2 / Mathf.Tan(Mathf.PI / 3)) * Mathf.Sin(Mathf.PI / 3), (h - w / Mathf.Tan(Mathf.PI / 3)) * Mathf.Sin(Mathf.PI / 6) + w / Mathf.Sin(Mathf.PI / 3));


        // The containers are offset by their own height, one up and one down. Each slide-out
        // target uses the same value, so in and out are mirror moves.
        topcontainer.anchoredPosition = new Vector2(0, topcontainer.rect.height);
        bottomcontainer.anchoredPosition = new Vector2(0, -bottomcontainer.rect.height);
    }

    void playerSlideIn(LitJson.JsonData data)
    {

        // The layout is reset and both containers are parked off-screen before the top container
        // slides in.
        Init();
        StartCoroutine(MoveAnimation(topcontainer, new Vector2(0, 0), ANIMATIONTIME));
    }
    void enemySlideIn(LitJson.JsonData data)
    {

        StartCoroutine(MoveAnimation(bottomcontainer, Vector2.zero, ANIMATIONTIME));
    }

    void playerSlideOut(LitJson.JsonData data)
    {
        StartCoroutine(MoveAnimation(topcontainer, new Vector2(0, topcontainer.rect.height), ANIMATIONTIME));
    }
    void enemySlideOut(LitJson.JsonData data)
    {

        StartCoroutine(MoveAnimation(bottomcontainer, new Vector2(0, -bottomcontainer.rect.height), ANIMATIONTIME));
    }

    IEnumerator MoveAnimation(RectTransform rt, Vector2 target, float length)
    {
        bool finish = false;
        // The velocity is fixed per second when the coroutine starts. For a container 100 units
        // high moving from y=100 to 0 over 0.2 s, ys is -500, so a frame of 0.02 s moves it 10
        // units.
        float xs = (target.x - rt.anchoredPosition.x) / length;
        float ys = (target.y - rt.anchoredPosition.y) / length;
        float pasttime = 0;
        Vector2 newpos = rt.anchoredPosition;
        while (!finish)
        {
            yield return null;
            pasttime += Time.deltaTime;
            // Once the elapsed time reaches the length, the container snaps exactly to the target
            // and the loop ends, so uneven frame times never leave it short or past the target.
            if (pasttime < length)
            {
                newpos = new Vector2(rt.anchoredPosition.x + xs * Time.deltaTime, rt.anchoredPosition.y + ys * Time.deltaTime);


            }
            else
            {
                newpos = target;
                finish = true;
            }
            rt.anchoredPosition = newpos;
        }
    }
}
