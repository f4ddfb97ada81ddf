using System;

namespace Velnotia.Notifications
{
	/// <summary>
	/// Collects a local notification's settings; every setter returns the builder so calls chain,
	/// and build() gives the Notification to schedule.
	/// </summary>
	public class NotificationBuilder
	{
		Notification notification = new Notification();

		public NotificationBuilder(int _id, string _title, string _body)
		{
			notification.id = _id;
			notification.title = _title;
			notification.body = _body;
		}

		public NotificationBuilder setId(int id)
		{
			notification.id = id;
			return this;
		}

		public NotificationBuilder setTitle(string title)
		{
			notification.title = title;
			return this;
		}

		public NotificationBuilder setBody(string body)
		{
			notification.body = body;
			return this;
		}

		public NotificationBuilder setDelay(TimeSpan delay)
		{
			notification.delay = delay;
			return this;
		}

		public NotificationBuilder setRepeating(bool repeating)
		{
			notification.repeating = repeating;
			return this;
		}

		public NotificationBuilder setInterval(TimeSpan interval)
		{
			notification.interval = interval;
			return this;
		}

		/// <summary>
		/// An empty pattern gives a notification without vibration.
		/// </summary>
		public NotificationBuilder setVibrate(long[] vibrate)
		{
			notification.vibrate = vibrate;
			return this;
		}

		public NotificationBuilder setAlertOnlyOnce(bool alertOnlyOnce)
		{
			notification.alertOnlyOnce = alertOnlyOnce;
			return this;
		}

		public NotificationBuilder setAutoCancel(bool autoCancel)
		{
			notification.autoCancel = autoCancel;
			return this;
		}

		public NotificationBuilder setSmallIcon(string smallIcon)
		{
			notification.smallIcon = smallIcon;
			return this;
		}

		public NotificationBuilder setLargeIcon(string largeIcon)
		{
			notification.largeIcon = largeIcon;
			return this;
		}

		public NotificationBuilder setSound(string sound)
		{
			notification.sound = sound;
			return this;
		}

		public NotificationBuilder setGroup(string group)
		{
			notification.group = group;
			return this;
		}

		/// <summary>
		/// An html colour such as "#FFA4B4".
		/// </summary>
		public NotificationBuilder setColor(string color)
		{
			notification.color = color;
			return this;
		}

		public NotificationBuilder setTicker(string ticker)
		{
			notification.ticker = ticker;
			return this;
		}

		/// <summary>
		/// -1 takes every default of the device (sound, vibration, lights).
		/// </summary>
		public NotificationBuilder setDefaults(int defaults)
		{
			notification.defaults = defaults;
			return this;
		}

		public Notification build()
		{
			return notification;
		}
	}
}
