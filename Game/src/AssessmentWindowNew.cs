/*
 * Collects the tester's gender and age into PlayerPrefs under AssessTesterGender and
 * AssessTesterAges, which the assessment controllers read. Pressing the enter button loads the
 * scene passed to Show, and the button becomes interactable once both keys exist. Awake stores the
 * instance that GetInstance returns, so only the latest object is reachable. When no gender is
 * stored, Start writes male as the default, so after Start the age key alone decides entry.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class AssessmentWindowNew : MonoBehaviour
{
    static AssessmentWindowNew _instance;
    /// <summary>
    /// 界面节点
    /// </summary>
    public GameObject BGPanel;
    public Image GenderMale;
    public Image GenderFemale;
    public RectTransform ageselecter;
    public Button enterbtn;
    public Sprite malelight;
    public Sprite malefade;
    public Sprite femalelight;
    public Sprite femalefade;
    Sprite btnnormal;
    Sprite btnhighlight;
    Color32 normaltextcolor;
    Color32 highlightbtncolor;
    Color32 normalbtncolor;
    /// <summary>
    /// 当前场景名
    /// </summary>
    string scenename;

    public static AssessmentWindowNew GetInstance()
    {
        return _instance;
    }

    private void Awake()
    {
        _instance = this;
    }
    private void Start()
    {
        btnnormal = Global.LoadSprite("Textures/bgcircleframe");
        btnhighlight = Global.LoadSprite("Textures/bgcirclerect");
        normaltextcolor = new Color32(151,151,151,255);
        normalbtncolor = new Color32(236,236,236,255);
        highlightbtncolor = new Color32(255,105,80,255);
        // A stored gender is redisplayed through ChooseGender, which also stores it again.
        if (PlayerPrefs.HasKey("AssessTesterGender"))
        {
            if(PlayerPrefs.GetString("AssessTesterGender")=="male")
            {
                ChooseGender(1);
            }
            else if(PlayerPrefs.GetString("AssessTesterGender")=="female")
            {
                ChooseGender(2);
            }
        }
        else
        {
            SetOrignalShowGender();
        }

        // Entry needs a gender and an age.
        if (PlayerPrefs.HasKey("AssessTesterGender") && PlayerPrefs.HasKey("AssessTesterAges"))
        {
            // Start only ever enables the button; Show is where it is disabled when a key is
            // missing.
            enterbtn.interactable = true;
        }
    }


    #region 对外接口
    /// <summary>
    /// 关闭
    /// </summary>
    public void Close()
    {
        BGPanel.SetActive(false);
    }
    /// <summary>
    /// 打开
    /// </summary>
    public void Show(string sn)
    {
        scenename = sn;
        BGPanel.SetActive(true);
        // Reopening the window redisplays the saved gender and recomputes whether entry is
        // allowed.
        if (PlayerPrefs.HasKey("AssessTesterGender"))
        {
            if (PlayerPrefs.GetString("AssessTesterGender") == "male")
            {
                ChooseGender(1);
            }
            else if (PlayerPrefs.GetString("AssessTesterGender") == "female")
            {
                ChooseGender(2);
            }
        }

        if (PlayerPrefs.HasKey("AssessTesterGender") && PlayerPrefs.HasKey("AssessTesterAges"))
        {
            enterbtn.interactable = true;
        }
        else
        {
            enterbtn.interactable = false;
        }
    }

    public void EnterPress()
    {
        // Uses the scene name stored by Show, so Show must run before this button is pressed.
        UnityEngine.SceneManagement.SceneManager.LoadScene(scenename);
    }
    public void ChooseGender(int val)
    {
        // Resets to the male display and stores male first, so any value other than 1 or 2 leaves
        // male stored.
        SetOrignalShowGender();
        if (val == 1)
        {
            GenderMale.sprite = malelight;
            GenderFemale.sprite = femalefade;
            PlayerPrefs.SetString("AssessTesterGender", "male");
        }
        else if (val == 2)
        {
            GenderMale.sprite = malefade;
            GenderFemale.sprite = femalelight;
            PlayerPrefs.SetString("AssessTesterGender", "female");
        }
        if (PlayerPrefs.HasKey("AssessTesterGender") && PlayerPrefs.HasKey("AssessTesterAges"))
        {
            enterbtn.interactable = true;
        }
    }
    void SetOrignalShowGender()
    {
        GenderMale.sprite = malelight;
        GenderFemale.sprite = femalefade;
        PlayerPrefs.SetString("AssessTesterGender", "male");
    }
    void SetOrignalShowAges()
    {
    }
    /// <summary>
    /// int.Parse throws on text that is empty or not a number, and then no age is saved. The assessment
    /// controllers read the age with GetInt.
    /// </summary>
    public void EditAges(string a)
    {
        int age = int.Parse(a);
        PlayerPrefs.SetInt("AssessTesterAges", age);
        if (PlayerPrefs.HasKey("AssessTesterGender") && PlayerPrefs.HasKey("AssessTesterAges"))
        {
            enterbtn.interactable = true;
        }
    }
    #endregion
}
