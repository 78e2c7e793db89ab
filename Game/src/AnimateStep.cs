/*
 * A component grouping one animation step: a description, a step duration, and serialized lists of
 * each action kind, so actions can be filled in from the Unity inspector.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AnimateStep:MonoBehaviour
{
    public string actiondescribe;
    public float actiontime;
    public List<Action_Move> moveaction = new List<Action_Move>();
    public List<Action_Rotate> rotateaction = new List<Action_Rotate>();
    public List<Action_Scale> scaleaction = new List<Action_Scale>();
    public List<Action_Fade> fadeaction = new List<Action_Fade>();
    public List<Action_Active> activeaction = new List<Action_Active>();
    public List<Action_Message> messageaction = new List<Action_Message>();
}
