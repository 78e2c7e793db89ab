/*
 * Plays a scripted tutorial made of timed steps, each bundling move, rotate, scale, fade, activate
 * and message actions. Awake builds the step list from scene objects by name and subscribes to two
 * broadcasts. Prepare puts the scene into its starting pose through the preparation step. Play
 * then runs DoAction, which launches every action of a step as its own coroutine, waits out the
 * step's duration and moves on. A replay request stops all running coroutines first, so an old
 * pass and a new one never overlap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class GameGuideAnimation : MonoBehaviour
{
    /// <summary>
    /// Every AnimateStep in the scene, gathered in Awake as a pool in which step names are looked
    /// up.
    /// </summary>
    private List<AnimateStep> action = new List<AnimateStep>();
    public AnimateStep preparestep;
    /// <summary>
    /// Steps set in the inspector stay first, and Awake appends the ones named in actionsteps after
    /// them.
    /// </summary>
    public List<AnimateStep> steps = new List<AnimateStep>();
    /// <summary>
    /// Comma-separated step object names such as "A,B". Empty entries, for example from a trailing
    /// comma, are dropped.
    /// </summary>
    public string actionsteps;
    public bool autoloop;

    bool isTrain;

    void Awake()
    {
        // FindObjectsOfType returns only active objects, so a step that is inactive at Awake
        // cannot be found by name.
        AnimateStep[] list = FindObjectsOfType<AnimateStep>();
        for (int i = 0; i < list.Length; i++)
        {
            action.Add(list[i]);
        }
        char[] delimiterChars = {','};
        string[] names = actionsteps.Split(delimiterChars, System.StringSplitOptions.RemoveEmptyEntries);
        // The outer loop over names keeps the order given in actionsteps. A name that matches
        // several objects adds each of them, and a repeated name adds its step again.
        for (int i = 0; i < names.Length; i++)
        {
            foreach (AnimateStep g in action)
            {
                if (g.name.Equals(names[i]))
                {
                    steps.Add(g);
                }
            }
        }
        // Registered under this object's name, so OnDestroy must unregister with that same name.
        BroadcastManager.GetInstance().register(name, "PlayGameInfo", PlayAnimation);
        BroadcastManager.GetInstance().register(name, "setIsTrain", setTrain);
    }

    void OnDestroy()
    {
        BroadcastManager.GetInstance().unregister(name, "PlayGameInfo");
        BroadcastManager.GetInstance().unregister(name, "setIsTrain");
    }
    void Start()
    {
        print(Time.time);
        // Prepare always runs here. Playback starts in Start only if setIsTrain arrived before
        // Start.
        Prepare();
        if (isTrain)
        {
            Play();
        }
    }

    void setTrain(JsonData data)
    {
        isTrain = true;
    }
    void PlayAnimation(JsonData data)
    {
        // Stopping first ends any previous pass and its per-action coroutines, which would
        // otherwise keep moving the same objects.
        StopAllCoroutines();
        Prepare();
        Play();
    }
    /// <summary>
    /// Calls Prepare on every action of preparestep in the fixed order move, rotate, scale, fade,
    /// active, message.
    /// </summary>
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

    void Play()
    {
        // Resets the time scale because Pause sets it to 0, and the step wait in DoAction counts
        // scaled deltaTime.
        Time.timeScale = 1;
        StartCoroutine(DoAction());
    }

    IEnumerator DoAction()
    {
        for (int i = 0; i < steps.Count; i++)
        {
            float showtime = 0;
            for (int j = 0; j < steps[i].moveaction.Count; j++)
            {
                // An action's duration is capped by its step. With a step actiontime of 2, an
                // action of 0 or 3 becomes 2, while 1 stays 1. The value is written back, so it
                // carries into later loops.
                if (steps[i].moveaction[j].actiontime.Equals(0) || steps[i].moveaction[j].actiontime > steps[i].actiontime)
                {
                    steps[i].moveaction[j].actiontime = steps[i].actiontime;
                }
                for (int k = 0; k < steps[i].moveaction[j].actionobjs.Length; k++)
                {
                    // Each target object gets its own coroutine, so all actions in a step run in
                    // parallel.
                    StartCoroutine(steps[i].moveaction[j].DoAnimation(steps[i].moveaction[j].actionobjs[k].GetComponent<RectTransform>(), steps[i].moveaction[j].actiontime));
                }
            }
            for (int j = 0; j < steps[i].rotateaction.Count; j++)
            {
                if (steps[i].rotateaction[j].actiontime.Equals(0) || steps[i].rotateaction[j].actiontime > steps[i].actiontime)
                {
                    steps[i].rotateaction[j].actiontime = steps[i].actiontime;
                }
                for (int k = 0; k < steps[i].rotateaction[j].actionobjs.Length; k++)
                {
                    StartCoroutine(steps[i].rotateaction[j].DoAnimation(steps[i].rotateaction[j].actionobjs[k].GetComponent<RectTransform>(), steps[i].rotateaction[j].actiontime));
                }
            }
            for (int j = 0; j < steps[i].scaleaction.Count; j++)
            {
                if (steps[i].scaleaction[j].actiontime.Equals(0) || steps[i].scaleaction[j].actiontime > steps[i].actiontime)
                {
                    steps[i].scaleaction[j].actiontime = steps[i].actiontime;
                }
                for (int k = 0; k < steps[i].scaleaction[j].actionobjs.Length; k++)
                {
                    StartCoroutine(steps[i].scaleaction[j].DoAnimation(steps[i].scaleaction[j].actionobjs[k].GetComponent<RectTransform>(), steps[i].scaleaction[j].actiontime));
                }
            }
            for (int j = 0; j < steps[i].fadeaction.Count; j++)
            {
                if (steps[i].fadeaction[j].actiontime.Equals(0) || steps[i].fadeaction[j].actiontime > steps[i].actiontime)
                {
                    steps[i].fadeaction[j].actiontime = steps[i].actiontime;
                }
                for (int k = 0; k < steps[i].fadeaction[j].actionobjs.Length; k++)
                {
                    // Image is preferred over Text, and objects with neither are skipped for
                    // fades.
                    if (steps[i].fadeaction[j].actionobjs[k].GetComponent<Image>() != null)
                    {
                        StartCoroutine(steps[i].fadeaction[j].DoAnimation(steps[i].fadeaction[j].actionobjs[k].GetComponent<Image>(), steps[i].fadeaction[j].actiontime));
                    }
                    else if (steps[i].fadeaction[j].actionobjs[k].GetComponent<Text>() != null)
                    {
                        StartCoroutine(steps[i].fadeaction[j].DoAnimation(steps[i].fadeaction[j].actionobjs[k].GetComponent<Text>(), steps[i].fadeaction[j].actiontime));
                    }
                }
            }
            for (int j = 0; j < steps[i].activeaction.Count; j++)
            {
                if (steps[i].activeaction[j].actiontime.Equals(0) || steps[i].activeaction[j].actiontime > steps[i].actiontime)
                {
                    steps[i].activeaction[j].actiontime = steps[i].actiontime;
                }
                for (int k = 0; k < steps[i].activeaction[j].actionobjs.Length; k++)
                {
                    StartCoroutine(steps[i].activeaction[j].DoAnimation(steps[i].activeaction[j].actionobjs[k], steps[i].activeaction[j].actiontime));
                }
            }
            for (int j = 0; j < steps[i].messageaction.Count; j++)
            {
                if (steps[i].messageaction[j].actiontime.Equals(0) || steps[i].messageaction[j].actiontime > steps[i].actiontime)
                {
                    steps[i].messageaction[j].actiontime = steps[i].actiontime;
                }
                for (int k = 0; k < steps[i].messageaction[j].actionobjs.Length; k++)
                {
                    StartCoroutine(steps[i].messageaction[j].DoAnimation(steps[i].messageaction[j].actionobjs[k].GetComponent<Text>(), steps[i].messageaction[j].actiontime));
                }
            }
            // Waits out the step by summing scaled frame times. For example, a 1 s step at 60 fps
            // takes about 60 frames, and at timeScale 0 the wait does not advance.
            while (showtime < steps[i].actiontime)
            {
                showtime += Time.deltaTime;
                yield return null;
            }
        }
        yield return null;
        End();

    }

    /// <summary>
    /// Freezes scaled time, which stalls the step wait in DoAction until Play resets the scale.
    /// </summary>
    void Pause()
    {
        Time.timeScale = 0;
    }

    void End()
    {
        print(Time.time);
        // With autoloop set, each pass starts a new coroutine from the one that is finishing, so
        // the tutorial repeats after a single frame.
        if (autoloop)
        {
            Prepare();
            Play();
        }
    }
}
