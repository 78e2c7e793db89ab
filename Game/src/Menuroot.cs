using UnityEngine;

public class Menuroot : MonoBehaviour {
    // Use this for initialization
    void Start () {
        // Each Start overwrites MenuRoot, so the last Menuroot to start wins.
        SceneManager.GetInstance().MenuRoot = this.gameObject;
	}
}
