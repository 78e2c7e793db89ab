/*
 * Shows a badge with the count of messages whose "status" is 0 when a broadcast arrives on
 * keyword. The badge image and count are hidden when there are none.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class RefreshMessageInfo : MonoBehaviour
{
	public Image bimage;
	public Text number;
	public string keyword = "HomePageMessage";

	// Use this for initialization
	void Awake ()
	{
		BroadcastManager.GetInstance().register(gameObject.name, keyword, SetShow);
	}

	void SetShow(JsonData data)
	{
		// Updates are skipped while this object, the badge image or the count text is inactive, so
		// an inactive badge keeps its previous state.
		if (!isActiveAndEnabled)
			return;
		if (bimage == null || !bimage.gameObject.activeSelf)
			return;
		if (number==null || !number.gameObject.activeSelf)
			return;

		// A null payload, an empty serialization or a missing "messages" entry leaves the badge
		// unchanged.
		if (data == null || data.ToJson()==string.Empty || data["messages"]==null)
		{
			return;
		}
		int isnew=0;
		for (int i = 0; i < data["messages"].Count; i++) {
			if ((int)data ["messages"] [i] ["status"] == 0) {
				isnew++;
			}
		}
		// Both the image and the text are toggled together, and the text is cleared when the count
		// is zero.
		if (isnew!=0) {
			bimage.enabled = true;
			number.enabled = true;
			number.text = isnew.ToString();
		} else {
			bimage.enabled = false;
			number.enabled = false;
			number.text = string.Empty;
		}
	}

	void OnDestroy () 
	{
		BroadcastManager.GetInstance ().unregister (gameObject.name, keyword);
	}
}
