/*
 * Fills a list from the first "GameData" broadcast only; inited makes later broadcasts return at
 * once. Clicking a row stores that game's gmid as trainID in PlayerPrefs and opens the training
 * page.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

public class TrainInfoController : MonoBehaviour {
	
	private SlidePanelForFreeList listmanager;
	private List<JsonData> saveddata = new List<JsonData>();
	private bool inited;
	
	// Use this for initialization
	void Awake () {
		listmanager = GetComponent<SlidePanelForFreeList>();
		listmanager.OnClick += Click;
		
		BroadcastManager.GetInstance().register(name, "GameData", RefreshInfo);
	}

	void OnDestroy(){
		BroadcastManager.GetInstance().unregister(name, "GameData");
	}
	
	void RefreshInfo(JsonData data){
		if(inited){
			return;
		}
		
		List<JsonData> info = new List<JsonData>();
		for(int i=0;i<data["games"].Count;i++){
			info.Add(data["games"][i]);
		}
		// Reversed so that the last game in the reply is row 0; Click indexes saveddata in this
		// same order.
		info.Reverse();
		saveddata.Clear();
		saveddata.AddRange(info.ToArray());
		listmanager.RefreshInfo(info);
		inited = true;
	}
	void Click(int index)
	{
		if (index < saveddata.Count && index >= 0)
		{
			PlayerPrefs.SetString("trainID", saveddata[index]["gmid"].ToString());
			SceneManager.GetInstance().ToBeginTrainingPage();
		}
	}
}
