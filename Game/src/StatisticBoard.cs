/*
 * Fills the best-result panel from the GameRankData broadcast. Score, average response time and
 * accuracy all come from the best object, and each shows "--" until data arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class StatisticBoard : MonoBehaviour
{

	public Text scoret;
	public Text actimet;
	public Text accuratet;

	// Use this for initialization
	void Start ()
	{
		scoret.text = "--";
		actimet.text = "--";
		accuratet.text = "--";
	}


	void Awake ()
	{
		BroadcastManager.GetInstance ().register (this.name, "GameRankData", SetShow);
	}

	void OnDestroy ()
	{
		BroadcastManager.GetInstance ().unregister (this.name, "GameRankData");
	}


	private void SetShow (JsonData data)
	{
		float score = (float)Utils.getKeyValue<double> (data ["best"], "score", 0);
		scoret.text = score.ToString ();
		
		float actime = (float)Utils.getKeyValue<double> (data ["best"], "avgResponseTime", 0);
		// The value is displayed with an "s" suffix after dividing by 1000, so 1234 shows as
		// "1.23s".
		actime /= 1000;
		actimet.text = actime.ToString ("F2") + "s";

		int right = Utils.getKeyValue<int> (data ["best"], "correctCount", 0);
		int total = Utils.getKeyValue<int> (data ["best"], "totalCount", 1);
		// A zero total is replaced by 1 to avoid dividing by zero. An absent total already
		// defaults to 1.
		total = total == 0 ? 1 : total;

		// 7 right out of 9 gives 77.8, shown as "78%".
		float a = right * 100f / total;
		accuratet.text = a.ToString ("F0") + "%";

	}
}
