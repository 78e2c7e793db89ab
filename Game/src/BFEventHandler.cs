using UnityEngine;

/// <summary>
/// Event handler of a described element: a submit carries the element's name, which for the settings
/// switches is the setting it turns over (sound, music, vibration, physicalnotification).
/// </summary>
public class BFEventHandler : MonoBehaviour {
	public void OnCustomerSubmit(string element) {
		LoginManager.GetInstance().UpdateUserSetting(element);
	}
}
