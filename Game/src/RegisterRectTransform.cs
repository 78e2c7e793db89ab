/*
 * Registers this object's RectTransform with GameController under registerName when Start runs.
 */
using UnityEngine;

public class RegisterRectTransform : MonoBehaviour {
    public string registerName = string.Empty;
	// Use this for initialization
	void Start () {
        GameController.GetInstance().register(registerName,GetComponent<RectTransform>());
    }
}
