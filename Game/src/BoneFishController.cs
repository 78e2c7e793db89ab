/*
 * Drives one falling food item, a fish or a bone, inside a UI panel and judges it when it touches
 * the cat or the dog. Move sizes the item from its parent, then a coroutine slides it straight
 * down toward the parent's bottom edge while it spins. A 2D trigger contact reads the target's
 * canEat flag and reports through OnTriggerEnter whether the catch was right. It may also play the
 * target's reaction animation, and then it stops and destroys the item. FoodType has to be set
 * after Awake, because its setter writes the sprite onto the Image fetched there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BoneFishController : MonoBehaviour
{
    private RectTransform rec;
    private RectTransform parentRec;
    private Image foodImage;
    private BoxCollider2D colli;
    private string foodType;
    public Sprite fish, bone;

    //碰触事件
    public delegate void TriggerEnter(bool result, string type);
    /// <summary>
    /// Raised with true when the contact counts as correct, along with the target's label "cat" or
    /// "dog".
    /// </summary>
    public event TriggerEnter OnTriggerEnter;

    public string FoodType
    {
        get
        {
            return foodType;
        }
        set
        {
            foodType = value;
            // Any value other than "fish" shows the bone sprite, but the trigger logic only acts
            // on exactly "fish" or "bone".
            if (value == "fish")
            {
                foodImage.sprite = fish;
            }

            else
            {
                foodImage.sprite = bone;
            }
        }
    }

    #region Unity回调函数

    void Awake()
    {
        rec = this.GetComponent<RectTransform>();
        foodImage = this.GetComponent<Image>();
        colli = this.GetComponent<BoxCollider2D>();
    }

    private void Init()
    {
        parentRec = this.transform.parent.gameObject.GetComponent<RectTransform>();
        // The item is a square whose side is 9% of the parent's width, so a 720-wide parent gives
        // 64.8 by 64.8; the collider is then matched to that size.
        rec.sizeDelta = new Vector2(parentRec.rect.width * 0.09f, parentRec.rect.width * 0.09f);
        colli.size = rec.sizeDelta;
    }


    #endregion

    //用户入口
    public void Move(float time)
    {
        // Init must run before the coroutine, which reads parentRec on its first step.
        Init();
        StartCoroutine(moveAnimation(time));
    }

    //停下
    public void Stop()
    {
        StopAllCoroutines();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Any collider not named "cat" takes the dog branch and is expected to carry a
        // CatDogController. The correct cases are the held cat getting fish, the held dog getting
        // a bone, and an animal that is not held receiving the other animal's food. Only the wrong
        // cases and the held correct case play an animation.
        if (other.gameObject.name.Equals("cat"))
        {
            if (other.GetComponent<CatDogController>().canEat)
            {
                if (FoodType == "fish")
                {
                    OnTriggerEnter(true, "cat");
                    other.GetComponent<CatDogController>().playAnimation(true);
                }
                else if (FoodType == "bone")
                {
                    OnTriggerEnter(false, "cat");
                    other.GetComponent<CatDogController>().playAnimation(false);
                }
            }
            else
            {
                if (FoodType == "fish")
                {
                    OnTriggerEnter(false, "cat");
                    other.GetComponent<CatDogController>().playAnimation(false);
                }
                else if (FoodType == "bone")
                {
                    OnTriggerEnter(true, "cat");
                }
            }
        }
        else
        {
            if (other.GetComponent<CatDogController>().canEat)
            {
                if (FoodType == "bone")
                {
                    OnTriggerEnter(true, "dog");
                    other.GetComponent<CatDogController>().playAnimation(true);
                }
                else if (FoodType == "fish")
                {
                    OnTriggerEnter(false, "dog");
                    other.GetComponent<CatDogController>().playAnimation(false);
                }
            }
            else
            {
                if (FoodType == "bone")
                {
                    OnTriggerEnter(false, "dog");
                    other.GetComponent<CatDogController>().playAnimation(false);
                }
                else if (FoodType == "fish")
                {
                    OnTriggerEnter(true, "dog");
                }
            }
        }
        // Stopping the coroutines before Destroy ends the fall at once.
        Stop();
        Destroy(this.gameObject);
    }

    //移动动画协程
    IEnumerator moveAnimation(float time)
    {
        bool finish = false;
        // Speed is chosen so the full parent height is covered in time seconds; for example,
        // height 1000 and time 4 give 250 units per second.
        float vel = parentRec.rect.height / time;
        Vector2 initPos = rec.anchoredPosition;
        float pos_Y = initPos.y;
        // Spin is 200 to 600 degrees per second, clockwise or counterclockwise depending on the
        // parity of a random integer.
        float rotateVel = 400f * Random.Range(0.5f, 1.5f);
        Vector3 rotate = Random.Range(0, 1000) % 2 == 0 ? Vector3.forward : Vector3.back;

        while (!finish)
        {
            if (rec.anchoredPosition.y > -parentRec.rect.height / 2f)
            {
                // The position written here is the one stepped on the previous frame. As a result,
                // the first frame shows the start point, and the bottom test at the top of the
                // loop sees the bottom one frame after it is reached.
                rec.anchoredPosition = new Vector2(initPos.x, pos_Y);
                pos_Y = Mathf.MoveTowards(pos_Y, -parentRec.rect.height / 2f, Time.deltaTime * vel);
                rec.RotateAround(rec.position, rotate, Time.deltaTime * rotateVel);
            }
            else
            {
                finish = true;
            }

            yield return null;
        }

    }


}
