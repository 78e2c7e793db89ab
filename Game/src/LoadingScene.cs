/*
 * Shows a connecting label and, from Start, loads the PKPage scene asynchronously in a coroutine
 * that yields until the load completes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadingScene : MonoBehaviour {

    public Text connecting;

    AsyncOperation async;

    void Awake()
    {
        connecting.text = "正在连线";
        // The size is converted from a density-independent 16 by Global.dp2px, then truncated to
        // an int.
        connecting.fontSize = (int)Global.dp2px(16);
    }

	// Use this for initialization
	void Start () 
    {
        StartCoroutine(loadScene());
	}

    IEnumerator loadScene() 
    {
        async = Application.LoadLevelAsync("PKPage");
        yield return async;
    }
}
