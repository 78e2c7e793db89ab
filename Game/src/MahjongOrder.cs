using System.Collections.Generic;
using UnityEngine;

public class MahjongOrder : MonoBehaviour {
    GridManager gm;
    Sprite backS;
    public int row;
    public int col;
    private List<int> spriteIndexList = new List<int>();
    float width;
    float height;
	// Use this for initialization
	void Awake ()
    {
        gm = GetComponentInChildren<GridManager>();
        backS = Global.LoadSprite("Images/1033/bg");
	}
	
	void Start ()
    {
        Init();
        InitData();
	}

    void Init()
    {
        // Tiles are 18.75% of screen width wide and 1.5 times that tall, e.g. 202.5 by 303.75 on a
        // 1080-wide screen.
        width = Screen.width * 0.1875f;
        height = width * 1.5f;
        for (int i = 0; i < 33; i++)
        {
            spriteIndexList.Add(i);
        }
    }

    void InitData()
    {
    }

    //创建数据
    void createQuestion()
    {
        //打乱原有列表数据
        spriteIndexList = shuffle(spriteIndexList);
    }

    //打乱数据
    List<int> shuffle(List<int> myList)
    {
        int temp;
        int intTemp = 0;
        // Each position is swapped with a random index drawn from the whole list; the list is
        // changed in place and the same instance is returned.
        for (int i = 0; i < myList.Count; i++)
        {
            temp = Random.Range(0, myList.Count);
            if (temp != i)
            {
                intTemp = myList[i];
                myList[i] = myList[temp];
                myList[temp] = intTemp;
            }
        }
        return myList;
    }
}
