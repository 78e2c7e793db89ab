/*
 * Starts the first clip on load, then plays a one-shot clip on each press and release, logging
 * each.
 */
using UnityEngine;

public class Audiom : MonoBehaviour
{

    public AudioSource aus;
    public AudioClip[] clips;
    // Start is called before the first frame update
    void Start()
    {
        
        aus.clip = clips[0];
        aus.Play();

    }

    public void pressdown()
    {
        Utils.print(LogLevel.WARNING,"down");
        aus.PlayOneShot(clips[0],1f);
    }
    public void pressup()
    {
        Utils.print(LogLevel.WARNING, "up");
        // Needs at least two clips, or this index throws.
        aus.PlayOneShot(clips[1],1f);
    }
}
