using UnityEngine;

/// <summary>
/// Page stay event of a page: DoPageStay is called when the home page shows again, and logs how long
/// since the last stay was recorded.
/// </summary>
public class PageEvent : MonoBehaviour {
	public string pagename;
	private float lasttime = 0;

	public void DoPageStay() {
		Utils.print(LogLevel.DEBUG, "PageStay {0}: {1}", pagename, Time.time - lasttime);
		lasttime = Time.time;
	}
}
