// Stands in for the Android device's notification service behind the notifications plugin: it keeps the
// scheduled notifications in AndroidNotificationService.Scheduled for a test to read, and prints what it is sent.
using System;
using System.Collections.Generic;
using UnityEngine;

public class ScheduledNotification
{
	public int id;
	public string title;
	public string body;
	public TimeSpan delay;
	public bool repeating;
	public TimeSpan interval;
}

public static class AndroidNotificationService
{
	public static List<ScheduledNotification> Scheduled = new List<ScheduledNotification>();

	// A notification with the id of one already scheduled replaces it, as on the device.
	public static void Schedule(int id, string title, string body, TimeSpan delay, bool repeating, TimeSpan interval)
	{
		Scheduled.RemoveAll(n => n.id == id);
		Scheduled.Add(new ScheduledNotification { id = id, title = title, body = body, delay = delay, repeating = repeating, interval = interval });
		Debug.Log("[Notifications] schedule " + id + " in " + delay + (repeating ? " every " + interval : "") + ": " + title + " / " + body);
	}

	public static void Cancel(int id)
	{
		Scheduled.RemoveAll(n => n.id == id);
		Debug.Log("[Notifications] cancel " + id);
	}

	public static void CancelAll()
	{
		Scheduled.Clear();
		Debug.Log("[Notifications] cancel all");
	}

	// Clears the notifications shown in the tray; scheduled ones stay.
	public static void ClearAll()
	{
		Debug.Log("[Notifications] clear all shown");
	}
}
