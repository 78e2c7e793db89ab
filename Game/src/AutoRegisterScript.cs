/*
 * On start, registers this GameObject with the scene's SceneManager under the attached style's
 * "pagename" property, or an empty name.
 */
using UnityEngine;

public class AutoRegisterScript : MonoBehaviour {
	// Use this for initialization
	void Start () {
		CustomerDefinedStyle cds = GetComponent<CustomerDefinedStyle> ();
		string pageName = string.Empty;
		if(cds.hasProperty("pagename")) {
			pageName = cds.getProperty ("pagename");
		}
		FindObjectOfType<SceneManager> ().RegisterPage (pageName, this.gameObject);
	}

}
