/*
 * Shows one grade icon: SetShow loads the sprite named from the level index padded to two digits
 * (7 gives g07) and keeps that index, which GradeSelecter reads back when it wraps icons.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using LitJson;
using System;

public class GradeUI : MonoBehaviour {

    private int gradeindex;

    private Image myimage;

    public int Index
    {
        get { return gradeindex; }
        set { gradeindex = value; }
    }

    private void Awake()
    {
        myimage = this.GetComponent<Image>();
    }

    public void SetShow(JsonData data, int index)
    {
        myimage.sprite = Global.LoadSprite("GradeIcons/g" + index.ToString("D2"));
        gradeindex = index;

    }
}
