/*
 * Start fills the input field with a string read back from a JsonData object. se keeps its
 * argument in al and prints it.
 */
using UnityEngine;
using LitJson;
using cn.sharesdk.unity3d;
using UnityEngine.UI;

public class asdffg : MonoBehaviour 
{
	public InputField ip;
	string al;
	// Use this for initialization
	void Start () 
	{
		JsonData j = new JsonData ();
		j["a"] = "sadfg";
		ip.text = j ["a"].ToString ();
	}

	public void se(string msg)
	{
		al = msg;
		print (al);
	}
}
