/*
 * Resets a guide animation to its starting state: on Start, and again on End, every action in the
 * six lists of preparestep has Prepare called on it, in the order move, rotate, scale, fade,
 * active, message.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameGuideAnimation1 : MonoBehaviour
{
    public AnimateStep preparestep;
    public List<AnimateStep> steps = new List<AnimateStep>();

    void Start()
    {
        Prepare();
    }

    void Prepare()
    {
        for (int i = 0; i < preparestep.moveaction.Count; i++)
        {
            preparestep.moveaction[i].Prepare();
        }
        for (int i = 0; i < preparestep.rotateaction.Count; i++)
        {
            preparestep.rotateaction[i].Prepare();
        }
        for (int i = 0; i < preparestep.scaleaction.Count; i++)
        {
            preparestep.scaleaction[i].Prepare();
        }
        for (int i = 0; i < preparestep.fadeaction.Count; i++)
        {
            preparestep.fadeaction[i].Prepare();
        }
        for (int i = 0; i < preparestep.activeaction.Count; i++)
        {
            preparestep.activeaction[i].Prepare();
        }
        for (int i = 0; i < preparestep.messageaction.Count; i++)
        {
            preparestep.messageaction[i].Prepare();
        }
    }

    void Pause()
    {
        // Setting the global time scale to zero halts every time-scaled update in the game, not
        // only this animation, until something restores it.
        Time.timeScale = 0;
    }

    void End()
    {
        Prepare();
    }
}
