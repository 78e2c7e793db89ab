/*
 * Shows the player's rank from the GameRankData broadcast, along with the share of players at or
 * below that rank. The share appears as a percentage and as a radial fill that grows once
 * MainPageAnimation has stopped animating.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using LitJson;

public class StatisticRank : MonoBehaviour
{

	public Text rankt;
	public Text percentaget;
	public Image fillimg;


	// Use this for initialization
	void Start ()
	{
		rankt.text = "排名 ：--";
		percentaget.text = "0%";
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
		int rank = Utils.getKeyValue<int> (data, "rank", 0);
		// A missing or non-positive rank resets the display to placeholders and an empty fill.
		if (rank <= 0) {
			rank = 0;
			rankt.text = "排名 ：--";
			percentaget.text = "0%";
			fillimg.fillAmount = 0;
		} else {
			rankt.text = "排名 ：" + rank;
			
			int total = Utils.getKeyValue<int> (data, "total", 1);
			if (total == 0) {
				total = 1;
			}
			// The share counts the player's own place. Rank 1 of 50 gives 1.0, or "100%", and rank
			// 50 of 50 gives 0.02, or "2%".
			float percent = (total - rank + 1) * 1f / total;
			float pc = (total - rank + 1) * 100f / total;
			percentaget.text = pc.ToString ("F0") + "%";
			fillimg.fillAmount = 0;
			// Any earlier fill coroutine is stopped, so two animations do not write fillAmount at
			// once.
			StopAllCoroutines ();
			StartCoroutine (SetClockAnimation (percent));
		}
	}
	
	private IEnumerator SetClockAnimation (float perofwin)
	{

		while (MainPageAnimation.GetInstance().Animating) {
			yield return null;
		}

		float offset = 0;
		while (offset < perofwin) {
			// The fill rises by 1 per second and is clamped to the target.
			offset += (Time.deltaTime * 1);
			if (offset > perofwin) {
				offset = perofwin;
			}
			fillimg.fillAmount = offset;
			yield return null;
		}
		
		yield return null;
	}
}
