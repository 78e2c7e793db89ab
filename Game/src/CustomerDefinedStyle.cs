using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Named style properties set in the inspector (names and values at the same index) that the scripts on
/// the same object read, such as a page's "pagename" or a field's "keyword" and "element".
/// </summary>
public class CustomerDefinedStyle : MonoBehaviour {
	public List<string> propertyNames = new List<string>();
	public List<string> propertyValues = new List<string>();

	public bool hasProperty(string name) {
		return propertyNames.Contains(name);
	}

	public string getProperty(string name) {
		int i = propertyNames.IndexOf(name);
		return i < 0 ? string.Empty : propertyValues[i];
	}
}
