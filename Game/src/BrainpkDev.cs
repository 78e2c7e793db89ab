using UnityEngine;
using UnityEngine.UI;

public class BrainpkDev : MonoBehaviour {
	
	public Text brainpk;
	
	// Use this for initialization
	void Start () {
		// Only Debug builds replace the label's text; other targets keep its existing text.
		if (Global.Target.Equals (Global.BuildTarget.Debug)) {
			brainpk.text = "BrainPK.Dev";
		}
	}
}
