/*
 * Holds one local notification's settings as NotificationBuilder fills them;
 * AndroidNotifications.scheduleNotification passes its id, title, body, delay, repeating and
 * interval to the device's notification service.
 */
using System;

namespace Velnotia.Notifications
{
	/// <summary>
	/// A built local notification, as NotificationBuilder left it.
	/// </summary>
	public class Notification
	{
		public int id;
		public string title;
		public string body;
		public TimeSpan delay;
		public bool repeating;
		public TimeSpan interval;
		public long[] vibrate;
		public bool alertOnlyOnce;
		public bool autoCancel;
		public string smallIcon;
		public string largeIcon;
		public string sound;
		public string group;
		public string color;
		public string ticker;
		public int defaults;
	}
}
