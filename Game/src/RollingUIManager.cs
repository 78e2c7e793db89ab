/*
 * Hosts a slide-up picker panel for one profile field at a time. ShowSelector records the target
 * Text and the field name. Show then copies the matching list from LoginManager, picks the entry
 * equal to the Text (or the first entry, written back) and initialises both wheel groups with
 * cycling on. DoShowAnimation and DoHideAnimation slide the panel between y = -height and 0, and
 * isShow becomes true only when a show completes. While the panel is shown, Update watches group2
 * and, when it comes to rest on a new entry, copies that entry into the Text and into the matching
 * field of manager.user.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RollingUIManager : MonoBehaviour
{
	public RectTransform parenttrans;
	public RectTransform trans;
	public RollingUIGroup group1;
	public RollingUIGroup group2;
	public bool horizontal;

	private List<string> showlist;
	private bool isShow;
    private RectTransform tran;
    private string state;
    private string laststr;
    public Text curtext;
    private LoginManager manager;
	
	private float anitime = 0.2f;

    private static Dictionary<string, int> mt;

    private static Dictionary<string, int> mu;

    public bool ShowState
    {
		get { return isShow; }
	}

	void Start()
	{
		Init ();
	}

	private void Init()
	{
        if (horizontal) {
			// Stretches trans past its anchors by 41/18 of the parent size on each side along the
			// chosen axis; e.g. parent height 180 gives offsets of -410 and 410.
			trans.offsetMin = new Vector2 (-parenttrans.rect.width / 18f * 41, 0);
			trans.offsetMax = new Vector2 (parenttrans.rect.width / 18f * 41, 0);
		} 
		else {
			trans.offsetMin = new Vector2 (0, -parenttrans.rect.height / 18f * 41);
			trans.offsetMax = new Vector2 (0, parenttrans.rect.height / 18f * 41);
		}
        tran = GetComponent<RectTransform>();
        // The first LoginManager found in the scene supplies both the lists and the user record.
        manager = FindObjectOfType<LoginManager>();

		for (int i = 0; i < group1.rolluis.Length; i++) {
			group1.rolluis[i].SetSize();
		}
	}

	private void ShowSelectArea(List<string> list, int index, bool iscycle)
	{
		group1.Init (list, index, iscycle);
		group2.Init (list, index, iscycle);
	}

    public void ShowSelector(string element, Text cur)
    {
        this.curtext = cur;
        state = element;
        // laststr starts at the shown value, so Update writes only when the wheel settles on
        // something different.
        laststr = cur.text;
        StartCoroutine(Show(element));
    }

    public void HideSelector(BaseEventData e)
    {
        HideSelector();
    }

    public void ClosePressed(BaseEventData e)
    {
        SoundManager.GetInstance().Click();
    }

    public void HideSelector()
    {
        StartCoroutine(DoHideAnimation());
    }

    IEnumerator Show(string element)
	{
		// The slide-in starts only if the panel is not already shown; an open panel is just
		// refilled.
		if (!isShow) {
			StopAllCoroutines();
			StartCoroutine(DoShowAnimation());
		}

		showlist = new List<string>();
		int selectindex = 0;
		string val = curtext.text;
		switch (element) {
		case "age":
			for (int i = 0; i < manager.agelist.Count; i++) {
				showlist.Add(manager.agelist[i]);
			}
			break;
		case "education":
			for (int i = 0; i < manager.educationlist.Count; i++) {
				showlist.Add(manager.educationlist[i]);
			}
			break;
		case "profession":
			for (int i = 0; i < manager.professionlist.Count; i++) {
				showlist.Add(manager.professionlist[i]);
			}
			break;
        case "gender":
            for (int i = 0; i < manager.genderlist.Count; i++)
            {
                showlist.Add(manager.genderlist[i]);
            }
            break;
		default:
			break;
		}

        // An unknown field name leaves the list empty, so the groups are not re-initialised and
        // Update does nothing.
        if (showlist.Count > 0)
        {
            // A shown value that is not in the list is replaced by the first entry.
            if (!showlist.Contains(val))
            {
                selectindex = 0;
                val = showlist[0];
                curtext.text = val;
            }
            else
            {
                selectindex = showlist.IndexOf(val);
            }

            ShowSelectArea(showlist, selectindex, true);
        }

        yield return null;
	}

	IEnumerator DoShowAnimation()
	{
		float t = 0;
		float lt = 0;
        float of = 0;
        // Each frame adds its share of anitime times the height, so the full height is covered in
        // anitime; e.g. 0.05 s frames over 0.2 s move 25% each. The loop also stops early once y
        // reaches 0.
        while (t < anitime && tran.anchoredPosition.y < 0)
		{
			yield return null;
			
			t += Time.deltaTime;

			if (t > anitime)
			{
				t = anitime;
			}
			of = t - lt;
			lt = t;
            tran.anchoredPosition += new Vector2(0f, of / anitime * tran.rect.height);
            tran.anchoredPosition = new Vector2(0f, Mathf.Min(0, tran.anchoredPosition.y));
		}
        // Snaps exactly to 0 in case the loop ended on a partial step.
        tran.anchoredPosition = new Vector2(0f, 0);
        isShow = true;
        yield return null;
	}

	IEnumerator DoHideAnimation()
	{
		// Cleared first so Update stops syncing as soon as hiding begins.
		isShow = false;

		float t = 0;
		float lt = 0;
        float of = 0;
        while (t < anitime && tran.anchoredPosition.y > - tran.rect.height)
		{
			yield return null;
			
			t += Time.deltaTime;
			
			if (t > anitime)
			{
				t = anitime;
			}

            of = t - lt;
			lt = t;
            tran.anchoredPosition += new Vector2(0f, - of / anitime * tran.rect.height);
            tran.anchoredPosition = new Vector2(0f, Mathf.Max(-tran.rect.height, tran.anchoredPosition.y));
		}
        tran.anchoredPosition = new Vector2(0f, -tran.rect.height);

        yield return null;
	}

    void Update()
    {
        // Acts only while group2 has no drag, fling or ease running, so entries passed on the way
        // are not written.
        if (isShow && group2.Stop && showlist.Count > 0)
        {
            if (string.IsNullOrEmpty(laststr))
            {
                laststr = curtext.text;
            }

            if (laststr != group2.Text)
            {
                laststr = group2.Text;

                // Text outside the list falls back to the first entry.
                if (!showlist.Contains(laststr))
                {
                    laststr = showlist[0];
                }

                curtext.text = laststr;
                switch (state)
                {
                    case "gender":
                        manager.user.gender = laststr;
                        break;
                    case "age":
                        manager.user.age = laststr;
                        break;
                    case "education":
                        manager.user.education = laststr;
                        break;
                    case "profession":
                        manager.user.profession = laststr;
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
