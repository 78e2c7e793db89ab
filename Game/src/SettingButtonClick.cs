/*
 * Ties a slide button to one key of the "SettingData" broadcast. The key comes from the
 * CustomerDefinedStyle property named by PropertyName, or from DefaultPropertyValue when that
 * property is absent. A click submits that key through BFEventHandler.
 */
using UnityEngine;
using LitJson;

public class SettingButtonClick : MonoBehaviour 
{
	public SlideButton mybutton;
	public string PropertyName = string.Empty;
	public string DefaultPropertyValue = string.Empty;

	string elementname = string.Empty;

	void Start()
	{
		CustomerDefinedStyle obj = GetComponent<CustomerDefinedStyle> ();
		if (obj != null)
		{
			string jstr = DefaultPropertyValue;
			if (obj.hasProperty (PropertyName)) 
			{
				jstr = obj.getProperty (PropertyName);
			}
			// elementname remains empty when the object has no CustomerDefinedStyle.
			elementname = jstr;
		}

		BroadcastManager.GetInstance ().register (gameObject.name, "SettingData", SetButtonState);
	}

	public void OnMyClick()
	{
		GetComponent<BFEventHandler> ().OnCustomerSubmit (elementname);		
	}

	void SetButtonState(JsonData j)
	{
		if (j != null) 
		{
			// A missing key reads as false, so the button switches off. SetState is called only
			// when the state actually differs.
			bool state = Utils.getKeyValue<bool>(j,elementname,false);
			if (mybutton.state != state) 
			{
				mybutton.SetState (state);
			}
		}
	}

	void OnDestroy()
	{
		BroadcastManager.GetInstance ().unregister (gameObject.name, "SettingData");
	}
}
