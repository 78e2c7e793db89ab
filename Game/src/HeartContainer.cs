/*
 * Draws a row of heart images under this object and marks the first N as filled, the rest as
 * empty. The hearts are built from the prefab on the first SetPhysicalShow call, and each show
 * call reloads both sprites through Global.LoadSprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeartContainer : MonoBehaviour
{
    public GameObject heartprefab;

    GameObject[] hearts;

    int totalhealth = 6;

    string fillheartname = "Textures/iconfillheart";
    string emptyheartname = "Textures/iconemptyheart";

    void InitHearts()
    {
        hearts = new GameObject[totalhealth];
        for (int i=0;i<totalhealth;i++)
        {
            hearts[i] = Instantiate(heartprefab);
            hearts[i].transform.SetParent(transform, false);
            // Each heart gets an equal horizontal slice of the parent through its anchors; with 6
            // hearts, heart 2 spans x from 2/6 (about 0.333) to 3/6 (0.5) over the full height.
            hearts[i].GetComponent<RectTransform>().anchorMax = new Vector2((i + 1) * 1.0f / totalhealth, 1);
            hearts[i].GetComponent<RectTransform>().anchorMin = new Vector2(i * 1.0f / totalhealth, 0);
            hearts[i].GetComponent<Image>().type = Image.Type.Simple;
            hearts[i].GetComponent<Image>().preserveAspect = true;
        }
    }

    public void SetPhysicalShow(int val)
    {
        // The hearts are built lazily, so the heart prefab must be assigned before the first call.
        if (hearts == null)
        {
            InitHearts();
        }
        for (int i = 0; i < hearts.Length; i++)
        {
            // A value of zero or less leaves every heart empty; a value of at least 6 fills them
            // all.
            if (i < val)
            {
                hearts[i].GetComponent<Image>().sprite = Global.LoadSprite(fillheartname);
            }
            else
            {
                hearts[i].GetComponent<Image>().sprite = Global.LoadSprite(emptyheartname);
            }
        }
    }
}
