/*
 * Shows or hides a flashing image in response to the "showFlashImage" broadcast, pulsing its alpha
 * from 0 to 1 and back in a loop until the broadcast turns it off.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using LitJson;

public class FlashImageController : MonoBehaviour {
	const float fadetime = 0.5f;
	public Image flashImage;
	void Awake (){
		BroadcastManager.GetInstance().register ("FlashImageController","showFlashImage",showFlashImage);
	}
	void OnDestroy (){
		BroadcastManager.GetInstance().unregister ("FlashImageController","showFlashImage");
	}
	private void showFlashImage(JsonData data){
		if (data != null) {
			var isFlash = (bool)data ["isFlash"];
			if (isFlash) {
				flashImage.gameObject.SetActive (true);
				// The coroutine is started by name so that the string-based StopCoroutine below
				// can stop it; one pulse takes fadetime in plus fadetime out, one second in all.
				StartCoroutine ("flashh");
			} else {
				StopCoroutine ("flashh");
				flashImage.gameObject.SetActive (false);
			}
		}
	}
	/// <summary>
	/// Loops until StopCoroutine ends it.
	/// </summary>
	IEnumerator flashh(){
		bool finish = false;
		while (!finish) {
			flashImage.CrossFadeAlpha (1,fadetime,false);
			yield return new WaitForSeconds (fadetime);
			flashImage.CrossFadeAlpha (0,fadetime,false);
			yield return new WaitForSeconds (fadetime);
		}
	}
}
