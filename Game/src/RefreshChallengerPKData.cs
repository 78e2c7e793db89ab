/*
 * Listens for "ChallengerPKData" and shows the entry count of its "list" array. It also shows the
 * percentage of those entries whose "result" equals -1.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class RefreshChallengerPKData : MonoBehaviour 
{
	public Text winpercentage;
	public Text challegenubmer;
	string keyword = "ChallengerPKData";

	void Awake()
	{
		
		BroadcastManager.GetInstance ().register (gameObject.name, keyword, SetData);
	}

	void OnDestroy()
	{
		BroadcastManager.GetInstance ().unregister (gameObject.name, keyword);
	}

	void SetData(JsonData data) 
	{
	
		// An empty list shows 0% and skips the division by zero.
		if (data["list"].Count<1) {
			winpercentage.text = "0%";
		} else {
			int count = 0;
			for (int i = 0; i < data["list"].Count; i++) {
				if ((int)data["list"][i]["result"]==-1)
					count++;
			}
			// Integer truncation applies: 2 matches out of 3 gives 66.67, which is shown as 66%.
			int percentage = (int)(count * 100.0f / data ["list"].Count);
			winpercentage.text = percentage + "%";
		}

		challegenubmer.text = "" + data["list"].Count;
	}
}
