/*
 * Runs a flick-response drill: one arrow is shown with a colour and a direction, and the player
 * flicks along it when it is blue or against it when it is orange. Awake picks where arrows come
 * from. With no stored trainID they follow the questions list in the GameController result JSON;
 * otherwise each arrow is random. InitArrow sets up an arrow, plays PopOut and starts the timer.
 * The four flick handlers, wired to InputGesture events, judge each flick and broadcast a score
 * record with its response time, then either move to the next arrow or shake and keep the current
 * one.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class Arrow : MonoBehaviour
{
    public Image arrow;

    #region 输出训练数据

    /// <summary>
    /// Tick count at which the current timing began; set when an arrow appears and reset after
    /// every judged flick.
    /// </summary>
    private long startTime;

    /// <summary>
    /// Milliseconds from startTime to the flick, derived from DateTime ticks of 100 ns each.
    /// </summary>
    private int responseTime;

    #endregion

    private enum ArrowColor
    {
        Blue,
        Orange,
        Unknown
    }

    private enum ArrowDirection
    {
        Up,
        Left,
        Down,
        Right,
        Unknown
    }

    /// <summary>
    /// True when PlayerPrefs holds no trainID; arrows then follow resultData's questions in order
    /// instead of being random.
    /// </summary>
    private bool isPK;
    /// <summary>
    /// Incremented at the end of every InitArrow call in both modes, but only read in PK mode.
    /// </summary>
    private int questionIndex = 0;

    /// <summary>
    /// 1 gives a blue arrow and any other value gives orange, in both modes.
    /// </summary>
    private int colorIndex = 0;
    /// <summary>
    /// 1 to 4 map to Up, Right, Down and Left, clockwise from up; the same value drives the
    /// rotation.
    /// </summary>
    private int directionIndex = 0;

    private Image blueArrow;
    private Image orangeArrow;

    /// <summary>
    /// Unknown matches none of the flick rules, so any flick judged before InitArrow sets these
    /// counts as wrong.
    /// </summary>
    private ArrowColor arrowColor = ArrowColor.Unknown;
    private ArrowDirection arrowDirection = ArrowDirection.Unknown;

    private Animation anim;

    private InputGesture inputGesture;

    /// <summary>
    /// One object is reused for every broadcast, with its three keys overwritten on each flick.
    /// </summary>
    private JsonData scoreData = new JsonData();
    private JsonData resultData = new JsonData();

    private void Awake()
    {
        // An empty or missing trainID selects PK mode, which takes its questions from the
        // GameController result.
        isPK = string.IsNullOrEmpty(PlayerPrefs.GetString("trainID"));
        if (isPK)
        {
            resultData = GameController.GetInstance().result;
        }

        blueArrow = Resources.Load<Image>("Images/BlueArrow");
        orangeArrow = Resources.Load<Image>("Images/OrangeArrow");

        anim = arrow.GetComponent<Animation>();

        inputGesture = GetComponent<InputGesture>();
        // OnDestroy removes these again; removing a handler that InitArrow already detached is a
        // no-op for C# events.
        inputGesture.OnFlickUp += OnFlickUp;
        inputGesture.OnFlickDown += OnFlickDown;
        inputGesture.OnFlickLeft += OnFlickLeft;
        inputGesture.OnFlickRight += OnFlickRight;
    }

    private void OnDestroy()
    {
        inputGesture.OnFlickUp -= OnFlickUp;
        inputGesture.OnFlickDown -= OnFlickDown;
        inputGesture.OnFlickLeft -= OnFlickLeft;
        inputGesture.OnFlickRight -= OnFlickRight;
    }

    private void Start()
    {
        InitArrow();
    }

    void InitArrow()
    {
        if (isPK)
        {
            // Once every question is used, the arrow is hidden and the flick handlers are
            // detached, so the drill stops taking input.
            if (questionIndex < resultData["questions"].Count)
            {
                // 'same' picks the colour and 'dir' the direction; a 'dir' outside 1 to 4 leaves
                // arrowDirection as it was.
                colorIndex = (int)resultData["questions"][questionIndex]["same"];
                directionIndex = (int)resultData["questions"][questionIndex]["dir"];

                switch (directionIndex)
                {
                    case 1:
                        arrowDirection = ArrowDirection.Up;
                        break;
                    case 2:
                        arrowDirection = ArrowDirection.Right;
                        break;
                    case 3:
                        arrowDirection = ArrowDirection.Down;
                        break;
                    case 4:
                        arrowDirection = ArrowDirection.Left;
                        break;
                }

                if (colorIndex.Equals(1))
                {
                    arrowColor = ArrowColor.Blue;
                    arrow.sprite = Resources.Load<Sprite>("Images/BlueArrow");
                }
                else
                {
                    arrowColor = ArrowColor.Orange;
                    arrow.sprite = Resources.Load<Sprite>("Images/OrangeArrow");
                }

                arrow.color = new Color32(255, 255, 255, 255);
                // The rotation is a clockwise quarter turn per step: dir 1 gives 0°, dir 2 gives
                // -90°, and dir 4 gives -270° for Left.
                arrow.rectTransform.eulerAngles = new Vector3(0, 0, -90 * (directionIndex - 1));

                // A shake still running from a wrong flick is stopped so that PopOut plays on its
                // own.
                if (anim.IsPlaying("SquareShake"))
                {
                    anim.Stop("SquareShake");
                }

                anim.Play("PopOut");
                startTime = System.DateTime.Now.Ticks;
            }
            else
            {
                arrow.gameObject.SetActive(false);

                inputGesture.OnFlickUp -= OnFlickUp;
                inputGesture.OnFlickDown -= OnFlickDown;
                inputGesture.OnFlickLeft -= OnFlickLeft;
                inputGesture.OnFlickRight -= OnFlickRight;
            }
        }
        else
        {
            // Integer Range excludes its maximum, so colour is 0 or 1 and direction is 1 to 4.
            colorIndex = UnityEngine.Random.Range(0, 2);
            directionIndex = UnityEngine.Random.Range(1, 5);
            switch (directionIndex)
            {
                case 1:
                    arrowDirection = ArrowDirection.Up;
                    break;
                case 2:
                    arrowDirection = ArrowDirection.Right;
                    break;
                case 3:
                    arrowDirection = ArrowDirection.Down;
                    break;
                case 4:
                    arrowDirection = ArrowDirection.Left;
                    break;
            }

            if (colorIndex.Equals(1))
            {
                arrowColor = ArrowColor.Blue;
                arrow.sprite = Resources.Load<Sprite>("Images/BlueArrow");
            }
            else
            {
                arrowColor = ArrowColor.Orange;
                arrow.sprite = Resources.Load<Sprite>("Images/OrangeArrow");
            }

            arrow.color = new Color32(255, 255, 255, 255);
            arrow.rectTransform.eulerAngles = new Vector3(0, 0, -90 * (directionIndex - 1));

            if (anim.IsPlaying("SquareShake"))
            {
                anim.Stop("SquareShake");
            }

            anim.Play("PopOut");

            startTime = System.DateTime.Now.Ticks;
        }

        questionIndex++;
    }

    void OnFlickUp()
    {
        // Flicks are ignored while PopOut plays, so input during the entrance neither scores nor
        // changes the arrow.
        if (!anim.IsPlaying("PopOut"))
        {
            // An up flick is correct for a blue arrow pointing up or an orange arrow pointing
            // down.
            if (arrowColor == ArrowColor.Blue && arrowDirection == ArrowDirection.Up ||
                arrowColor == ArrowColor.Orange && arrowDirection == ArrowDirection.Down)
            {
                #region 输出训练数据

                // Ticks divided by 10000 gives milliseconds: 15,000,000 elapsed ticks report 1500.
                responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000L);

                // Restarting the timer here means a retry on the same arrow is timed from this
                // flick, not from when the arrow appeared.
                startTime = System.DateTime.Now.Ticks;

                scoreData["correct"] = true;
                scoreData["resptime"] = responseTime;
                scoreData["timestamp"] = Global.ComTime();
                BroadcastManager.GetInstance().BroadCast("sendScoreData", scoreData);

                #endregion

                // Only a correct flick advances to a new arrow.
                InitArrow();
            }
            else
            {
                #region 输出训练数据

                responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000L);

                startTime = System.DateTime.Now.Ticks;

                scoreData["correct"] = false;
                scoreData["resptime"] = responseTime;
                scoreData["timestamp"] = Global.ComTime();
                BroadcastManager.GetInstance().BroadCast("sendScoreData", scoreData);

                #endregion

                // After a wrong flick the arrow stays and shakes, and the player may flick again.
                SoundManager.GetInstance().Vibration();
                anim.Play("SquareShake");
            }
        }
    }

    void OnFlickDown()
    {
        if (!anim.IsPlaying("PopOut"))
        {
            // A down flick is correct for blue pointing down or orange pointing up.
            if (arrowColor == ArrowColor.Blue && arrowDirection == ArrowDirection.Down ||
                arrowColor == ArrowColor.Orange && arrowDirection == ArrowDirection.Up)
            {
                #region 输出训练数据

                responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000L);

                startTime = System.DateTime.Now.Ticks;

                scoreData["correct"] = true;
                scoreData["resptime"] = responseTime;
                scoreData["timestamp"] = Global.ComTime();
                BroadcastManager.GetInstance().BroadCast("sendScoreData", scoreData);

                #endregion

                InitArrow();
            }
            else
            {
                #region 输出训练数据

                responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000L);

                startTime = System.DateTime.Now.Ticks;

                scoreData["correct"] = false;
                scoreData["resptime"] = responseTime;
                scoreData["timestamp"] = Global.ComTime();
                BroadcastManager.GetInstance().BroadCast("sendScoreData", scoreData);

                #endregion

                SoundManager.GetInstance().Vibration();
                anim.Play("SquareShake");
            }
        }
    }

    void OnFlickLeft()
    {
        if (!anim.IsPlaying("PopOut"))
        {
            // A left flick is correct for blue pointing left or orange pointing right.
            if (arrowColor == ArrowColor.Blue && arrowDirection == ArrowDirection.Left ||
                arrowColor == ArrowColor.Orange && arrowDirection == ArrowDirection.Right)
            {
                #region 输出训练数据

                responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000L);

                startTime = System.DateTime.Now.Ticks;

                scoreData["correct"] = true;
                scoreData["resptime"] = responseTime;
                scoreData["timestamp"] = Global.ComTime();
                BroadcastManager.GetInstance().BroadCast("sendScoreData", scoreData);

                #endregion

                InitArrow();
            }
            else
            {
                #region 输出训练数据

                responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000L);

                startTime = System.DateTime.Now.Ticks;

                scoreData["correct"] = false;
                scoreData["resptime"] = responseTime;
                scoreData["timestamp"] = Global.ComTime();
                BroadcastManager.GetInstance().BroadCast("sendScoreData", scoreData);

                #endregion

                SoundManager.GetInstance().Vibration();
                anim.Play("SquareShake");
            }
        }
    }

    void OnFlickRight()
    {
        if (!anim.IsPlaying("PopOut"))
        {
            // A right flick is correct for blue pointing right or orange pointing left.
            if (arrowColor == ArrowColor.Blue && arrowDirection == ArrowDirection.Right ||
                arrowColor == ArrowColor.Orange && arrowDirection == ArrowDirection.Left)
            {
                #region 输出训练数据

                responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000L);

                startTime = System.DateTime.Now.Ticks;

                scoreData["correct"] = true;
                scoreData["resptime"] = responseTime;
                scoreData["timestamp"] = Global.ComTime();
                BroadcastManager.GetInstance().BroadCast("sendScoreData", scoreData);

                #endregion

                InitArrow();
            }
            else
            {
                #region 输出训练数据

                responseTime = (int)((System.DateTime.Now.Ticks - startTime) / 10000L);

                startTime = System.DateTime.Now.Ticks;

                scoreData["correct"] = false;
                scoreData["resptime"] = responseTime;
                scoreData["timestamp"] = Global.ComTime();
                BroadcastManager.GetInstance().BroadCast("sendScoreData", scoreData);

                #endregion

                SoundManager.GetInstance().Vibration();
                anim.Play("SquareShake");
            }
        }
    }
}
