/*
 * Plays the object's SpriteAnimationWrapTexture every time the object is enabled.
 */
using UnityEngine;

public class PlayOnEnable : MonoBehaviour {

	void OnEnable()
    {
        GetComponent<SpriteAnimationWrapTexture>().Play();
    }
}
