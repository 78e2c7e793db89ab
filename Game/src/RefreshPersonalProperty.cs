/*
 * Draws two charts from "PropertyData". The first is a six-axis polygon comparing the current
 * property values with targets. The second is a seven-day line chart of "exp". The values pass
 * through Global.convert with 200 and are handed to DrawSpiderAndTextNew and
 * DrawLineAreaAndTextNew on the same object. A "DrawProperty" broadcast redraws the line chart for
 * one named property, using JSON stored in PlayerPrefs rather than the broadcast payload.
 */
using UnityEngine;
using LitJson;

public class RefreshPersonalProperty : MonoBehaviour 
{
	string keyword = "PropertyData";

	void Awake()
	{
		BroadcastManager.GetInstance ().register (gameObject.name, keyword, SetData);
		BroadcastManager.GetInstance ().register (gameObject.name, "DrawProperty", DrawProperty);
	}

	void OnDestroy()
	{
		BroadcastManager.GetInstance ().unregister (gameObject.name, keyword);
		BroadcastManager.GetInstance ().unregister (gameObject.name, "DrawProperty");
	}

	void SetData(JsonData data) 
	{
		// An empty serialized payload exits before any indexing.
		if (string.IsNullOrEmpty(data.ToJson()))
		{
			return;
		}

		float[] value = new float[6];
		value [0] = Global.convert (data ["prop"] ["speed"], 200f);
		value [1] = Global.convert ((data ["prop"] ["focus"]), 200f);	
		value [2] = Global.convert ((data ["prop"] ["flexi"]), 200f);	
		value [3] = Global.convert ((data ["prop"] ["psolving"]), 200f);	
		value [4] = Global.convert ((data ["prop"] ["calc"]), 200f);	
		value [5] = Global.convert ((data ["prop"] ["memory"]), 200f);
		float[] targetvalue = new float[6];
		int max = 0;
		string levelstring = PlayerPrefs.GetString ("LevelData");
		if (!string.IsNullOrEmpty (levelstring)) {
			int usrlevel = (int)data ["level"];
			JsonData ld = JsonMapper.ToObject (levelstring);
			// next is clamped to the last index. With 10 levels, user level 9 gives 9, not 10.
			int next = Mathf.Min (usrlevel + 1, ld["levels"].Count - 1);
			// Targets come from the next level's bar entry in the stored LevelData; the top level
			// has no next entry and uses its own.
			targetvalue [0] = Global.convert (ld["levels"][next] ["bar"] ["speed"], 200);	
			targetvalue [1] = Global.convert (ld["levels"][next] ["bar"] ["focus"], 200);	
			targetvalue [2] = Global.convert (ld["levels"][next] ["bar"] ["flexi"], 200);	
			targetvalue [3] = Global.convert (ld["levels"][next] ["bar"] ["psolving"], 200);	
			targetvalue [4] = Global.convert (ld["levels"][next] ["bar"] ["calc"], 200);	
			targetvalue [5] = Global.convert (ld["levels"][next] ["bar"] ["memory"], 200);	
		} else {
			// Without stored level data, every target is the largest value floored to a multiple
			// of 200. For example, a maximum of 530 gives 400.
			for (int i = 0; i < value.Length; i++) {
				if (max < value [i]) {
					max = (int)value [i];
				}
			}
			max = Mathf.FloorToInt (max * 1.0f /200)*200;
			for (int i = 0; i < value.Length; i++) {
				targetvalue [i] = max;
			}
		}

		DrawSpiderAndTextNew drawer = GetComponent<DrawSpiderAndTextNew> ();
		if (drawer != null) 
		{
			drawer.DrawPolygon(value, targetvalue,0.6f);
		}

		//get 7day data
		float[] value1 = new float[7];
		string[] date = new string[7];
		for (int i = 0;i < date.Length;i++)
		{
			if(LoginManager.GetInstance().LoginState)
			{
				// Index i reads recent[6 - i], so the seventh recent entry goes first and
				// recent[0] goes last.
				date [i] = System.DateTime.ParseExact (data ["recent"] [date.Length-1-i] ["date"].ToString (), "yyyy-MM-dd",null).ToString ("MM.dd");
			}
			else
			{
				// When logged out, dates are synthesized from today in UTC, from six days ago at i
				// = 0 to today at i = 6.
				date[i] = System.DateTime.UtcNow.Date.AddDays(i-date.Length+1).ToString("MM.dd");
			}
			if (data ["recent"] [date.Length-1-i] ["prop"].Keys.Contains ("exp"))
				value1 [i] = Global.convert((data ["recent"] [date.Length-1-i] ["prop"] ["exp"]),200f);
			else
				value1 [i] = 200;
		}
		// The y-axis maximum is at least 100 and rises to the largest day value.
		int max1 = 100;
		for (int i = 0;i < value1.Length;i++)
		{
			if (max1 < value1 [i])
				max1 = (int)value1 [i];
		}
		DrawLineAreaAndTextNew area = GetComponent<DrawLineAreaAndTextNew> ();
		if (area != null) 
		{
			area.SetValues (value1, max1, date);
		}
	}

	void DrawProperty(JsonData data)
	{
		string propertyname = data ["property"].ToString();
		float[] value1 = new float[7];
		string[] date = new string[7];
		string storestring = string.Empty;
		// The logged-in state selects which PlayerPrefs key supplies the data. Both must hold JSON
		// with "recent" and "prop".
		if (LoginManager.GetInstance ().LoginState) {
			storestring = PlayerPrefs.GetString ("PropertyData");
		} else {
			storestring = PlayerPrefs.GetString ("DefaultPropertyData");
		}
		JsonData propdata = JsonMapper.ToObject (storestring);
		for (int i = 0;i < date.Length;i++)
		{
			if(LoginManager.GetInstance().LoginState)
			{
				date [i] = System.DateTime.ParseExact (propdata ["recent"] [date.Length-1-i] ["date"].ToString (), "yyyy-MM-dd",null).ToString ("MM.dd");
			}
			else
			{
				date[i] = System.DateTime.UtcNow.Date.AddDays(i-date.Length+1).ToString("MM.dd");
			}
			if (propdata ["recent"] [date.Length - 1 - i] ["prop"].Keys.Contains (propertyname))
				value1 [i] = Global.convert ((propdata ["recent"] [date.Length - 1 - i] ["prop"] [propertyname]),200f);
			else
				value1 [i] = 200;
		}

		float[] value2 = new float[7];
		// Day values are rebuilt backwards from the current total in "prop". Each earlier day
		// equals the later day minus that later day's recent value, after removing 200 for non-exp
		// properties. For example, a total of 1000 with day 6 at 250 gives day 5 at 950.
		float sum = Global.convert((propdata ["prop"] [propertyname]),200f);
		value2 [value1.Length - 1] = sum;
		for (int i = value1.Length-2;i >= 0;i--)
		{
			if(propertyname.Equals("exp"))
				sum -= value1 [i + 1];
			else
				sum -= (value1 [i + 1]-200);
			value2 [i] = sum;
		}

		int max1 = 100;
		for (int i = 0;i < value1.Length;i++)
		{
			// The maximum is taken over the reconstructed totals in value2, not over the raw day
			// values.
			if (max1 < value2 [i])
				max1 = (int)value2 [i];
		}
		DrawLineAreaAndTextNew area = GetComponent<DrawLineAreaAndTextNew> ();
		if (area != null) 
		{
			area.SetValues (value2, max1, date);
		}
	}
}
