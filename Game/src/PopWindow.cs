/*
 * Base class for popups. It holds the callback and the used flag and offers virtual show, hide and
 * choose methods for subclasses to override. While the object is enabled, a HidePopWin broadcast,
 * keyed by the GameObject name, calls the parameterless SetHide. AutoClose does the same after a
 * delay.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class PopWindow : MonoBehaviour {

	public string key;
	public bool used;
	public PopCallback _pop_callback;

	/// <summary>
	/// 设置回调
	/// </summary>
	public void SetPopCallback(PopCallback callback){
		_pop_callback = callback;
		
	}
	
	/// <summary>
	/// 回调
	/// </summary>
	public void onPop(JsonData data){
		// A popup shown without a callback closes silently.
		if (_pop_callback != null) {
			_pop_callback(data);
		}

	}

	public void OnEnable ()
	{
		BroadcastManager.GetInstance ().register (this.name, "HidePopWin", HidePopWin);
	}

	public void OnDisable ()
	{
		BroadcastManager.GetInstance ().unregister (this.name, "HidePopWin");
	}

	public virtual void SetShow (JsonData data,PopCallback callback)
	{
	}

	public virtual void SetHide ()
	{
	}
	public virtual void SetHide (int index)
	{
	}

	public virtual void Choose ()
	{
	}
	
	public virtual void Choose (int index)
	{
	}

	public void Pressed ()
	{
		SoundManager.GetInstance ().Click ();
	}
	
	/// <summary>
	/// Counts frame time until t seconds have passed, then calls the parameterless SetHide.
	/// Subclasses decide what result that reports.
	/// </summary>
	public IEnumerator AutoClose (float t)
	{
		float l = 0;
		while (l < t) {
			yield return null;
			l += Time.deltaTime;
		}
		
		SetHide ();
	}

	private void HidePopWin (JsonData data)
	{
		SetHide ();
	}


}
