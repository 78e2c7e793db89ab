/*
 * Pages a ranking list in a SlidePanelForFreeList in one of two modes held in liststate: mode 0
 * pages around row guids, and mode 1 requests with an empty guid. Slides, "ChangeRankStyle" and
 * "RankPage" ask LoginManager for rank data and set operateindex (1 for a top slide, -1 otherwise)
 * and refresh. RefreshPageInfo uses those flags to merge the "RankData" reply into saveddata. The
 * merge waits until MainPageAnimation stops animating and the 0.5 s slide timer has run out.
 * Clicking a row broadcasts ShowRankWindow with that row.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class RankInfoController : MonoBehaviour {
	
	private SlidePanelForFreeList listmanager;
	private List<JsonData> saveddata = new List<JsonData>();
	private bool refresh;
	private bool timeout = true;
	private int operateindex = -1;
	private bool getting;
	private int liststate;
	
	
	// Use this for initialization
	void Awake () {
		listmanager = GetComponent<SlidePanelForFreeList>();
		listmanager.OnSlideTop += GetInfoUp;
		listmanager.OnSlideBottom += GetInfoDown;
		listmanager.OnClick += Click;

		BroadcastManager.GetInstance().register(name, "ChangeRankStyle", ChangeState); 
		BroadcastManager.GetInstance().register(name, "RankData", RefreshInfo);
		BroadcastManager.GetInstance().register(name, "RankPage", RefreshPage);
	}

	void OnDestroy(){
		BroadcastManager.GetInstance().unregister(name, "ChangeRankStyle"); 
		BroadcastManager.GetInstance().unregister(name, "RankData"); 
		BroadcastManager.GetInstance().unregister(name, "RankPage"); 
	}
	
	void GetInfoDown(){
		if(getting){
			return;
		}
		operateindex = -1;
		getting = true;
		// saveddata must hold at least one row. Eleven entries are requested after the last guid;
		// since refresh is false, RefreshPageInfo drops the first one and appends ten.
		string guid = saveddata[saveddata.Count-1]["guid"].ToString();
		LoginManager.GetInstance().GetRankData(guid, 11, -1);
		timeout = false;
		StartCoroutine(DoTimer(0.5f));
		refresh = false;
	}
	
	void GetInfoUp(){
		if(getting){
			return;
		}
		operateindex = 1;
		getting = true;
		// In mode 0 the top slide pages from the first row with direction 1, and the reply goes in
		// front. In mode 1 it reloads the first ten with an empty guid, which replaces the list.
		if(liststate.Equals(0)){
			string guid = saveddata[0]["guid"].ToString();
			LoginManager.GetInstance().GetRankData(guid, 10, 1);
		}else if(liststate.Equals(1)){
			LoginManager.GetInstance().GetRankData(string.Empty, 10, -1);
		}
		timeout = false;
		StartCoroutine(DoTimer(0.5f));
		refresh = false;
	}
	
	IEnumerator DoTimer(float t){
		float timer = 0;
		while(!timeout){
			timer+=Time.deltaTime;
			if(timer>=t){
				timeout = true;
			}
			yield return null;
		}
		yield break;
	}
	
	void ChangeState(JsonData data){
		saveddata.Clear();
		operateindex = -1;
		listmanager.OriginalUIs();
		// Switching style clears the rows and reloads the first page: mode 0 starts at the
		// signed-in user's guid.
		liststate = (int)data["style"];
		if(liststate.Equals(0)){
			LoginManager.GetInstance().GetRankData(LoginManager.GetInstance().user.guid, 10, -1);
		}else if(liststate.Equals(1)){
			LoginManager.GetInstance().GetRankData(string.Empty, 10, -1);
		}
		refresh = true;
		listmanager.Sliding(0);
	}
	
	void RefreshPage(JsonData data)
	{
		saveddata.Clear();
		operateindex = -1;
		listmanager.OriginalUIs();
		if (liststate.Equals(0))
		{
			LoginManager.GetInstance().GetRankData(LoginManager.GetInstance().user.guid, 10, -1);
		}
		else if (liststate.Equals(1))
		{
			LoginManager.GetInstance().GetRankData(string.Empty, 10, -1);
		}
		refresh = true;
		// A hidden page stops its 0.5 s timer, so the refresh on return does not wait for it.
		timeout = true;
	}
	
	void RefreshInfo(JsonData data){
		if(!isActiveAndEnabled){
			return;
		}
		getting = false;
		List<JsonData> contents = new List<JsonData>();
		// A null, empty or missing ranklist leaves saveddata and the list unchanged.
		if(data!=null && data.ToJson()!=string.Empty && data["ranklist"]!=null && data["ranklist"].Count>0 ){
			for(int i=0;i<data["ranklist"].Count;i++){
				JsonData ob = data["ranklist"][i];
				contents.Add(ob);
			}
			StartCoroutine(RefreshPageInfo(contents));
		}
	}
	
	IEnumerator RefreshPageInfo(List<JsonData> info){
		while(MainPageAnimation.GetInstance().Animating){
			yield return null;
		}
		
		while(!timeout){
			yield return null;
		}
		
		if(liststate.Equals(0)){
			if(operateindex.Equals(1)){
                // Example: saveddata A,B and reply X,Y become Y,X,A,B, because the reply is
                // reversed before going in front.
                List<JsonData> tmp = new List<JsonData>();
                tmp.AddRange(info.ToArray());
                tmp.Reverse();
                tmp.AddRange(saveddata.ToArray());
                saveddata.Clear();
                saveddata.AddRange(tmp.ToArray());
			}else if(operateindex.Equals(-1)){
				// refresh is true only after ChangeState or RefreshPage, whose first reply is kept
				// whole; replies to slides lose their first entry.
				if(!refresh){
					info.Remove(info[0]);
				}
				saveddata.AddRange(info.ToArray());
			}
		}else if(liststate.Equals(1)){
			if(operateindex.Equals(1)){
				saveddata.Clear();
				saveddata.AddRange(info.ToArray());
			}else if(operateindex.Equals(-1)){
				if(!refresh){
					info.Remove(info[0]);
				}
				saveddata.AddRange(info.ToArray());
			}
		}
		
		listmanager.RefreshInfo(saveddata);
		listmanager.CheckOverState();
		
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		yield return null;
	}
	
	void Click(int index){
		if(index<saveddata.Count && index>=0){
			BroadcastManager.GetInstance().BroadCast("ShowRankWindow", saveddata[index]);
		}
	}
}
