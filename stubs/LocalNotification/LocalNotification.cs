// Stand-in for the Android local-notification plugin (global namespace): records the scheduled and cancelled
// repeating notifications instead of handing them to the device.
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
	public class Scheduled
	{
		public long delay, timeout;
		public string title, message;
		public Color32 bgColor;
		public bool sound, vibrate, lights;
	}

	/// <summary>The repeating notifications now scheduled, by id.</summary>
	public static readonly Dictionary<int, Scheduled> Notifications = new Dictionary<int, Scheduled>();
	public static readonly List<int> Cancelled = new List<int>();

	public static void SendRepeatingNotification(int id, long delay, long timeout, string title, string msg, Color32 bgColor, bool sound, bool vibrate, bool lights)
	{
		Notifications[id] = new Scheduled { delay = delay, timeout = timeout, title = title, message = msg, bgColor = bgColor, sound = sound, vibrate = vibrate, lights = lights };
		Debug.Log("LocalNotification " + id + " every " + timeout + " s after " + delay + " s: " + title + " / " + msg);
	}

	public static void CancelNotification(int id)
	{
		Notifications.Remove(id);
		Cancelled.Add(id);
		Debug.Log("LocalNotification cancel " + id);
	}
}
