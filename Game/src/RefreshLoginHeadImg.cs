/*
 * Replaces the portrait with the "headimguri" image whenever a "LoginPage" broadcast arrives.
 */
using LitJson;
using UnityEngine;

public class RefreshLoginHeadImg : MonoBehaviour {
	public PictureFromUrl portrait;

	// Use this for initialization
	private void Awake() {
		BroadcastManager.GetInstance().register(gameObject.name, "LoginPage", SetShow);
	}


	private void SetShow(JsonData data) {
		// The image is loaded only into a portrait that exists, is enabled and whose object is
		// active.
		if (portrait != null && portrait.enabled && portrait.gameObject.activeSelf) {
			portrait.SetPicture(data["headimguri"].ToString());
		}
	}

	private void OnDestroy() {
		BroadcastManager.GetInstance().unregister(gameObject.name, "LoginPage");
	}
}
