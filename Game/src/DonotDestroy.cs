/*
 * Keeps this object alive across scene loads once Start runs.
 */
using UnityEngine;

public class DonotDestroy : MonoBehaviour {

	void Start()
	{
		GameObject.DontDestroyOnLoad(this);
	}
}
