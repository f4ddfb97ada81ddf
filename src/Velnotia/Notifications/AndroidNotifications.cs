using System;
using UnityEngine;

namespace Velnotia.Notifications
{
	/// <summary>
	/// Hands the game's local notifications to the device's notification service.
	/// </summary>
	public static class AndroidNotifications
	{
		public static void scheduleNotification(Notification n)
		{
			AndroidNotificationService.Schedule(n.id, n.title, n.body, n.delay, n.repeating, n.interval);
		}

		public static void cancelNotification(int id)
		{
			AndroidNotificationService.Cancel(id);
		}

		/// <summary>
		/// Cancels every pending notification.
		/// </summary>
		public static void cancelAll()
		{
			AndroidNotificationService.CancelAll();
		}

		/// <summary>
		/// Removes the notifications already shown from the device's tray.
		/// </summary>
		public static void clearAll()
		{
			AndroidNotificationService.ClearAll();
		}

		/// <summary>
		/// A builder for the notification of that name authored in the DataHolder asset, or null
		/// when there is no such notification.
		/// </summary>
		public static NotificationBuilder GetNotificationBuilderByName(string name)
		{
			DataHolder data = Resources.Load("Velnotia/DataHolder", typeof(DataHolder)) as DataHolder;
			if (data == null)
			{
				return null;
			}
			foreach (NotificationInstance instance in data.notifications)
			{
				if (instance.name == name)
				{
					return new NotificationBuilder(instance.id, instance.title, instance.body).setDelay(TimeSpan.FromSeconds(instance.delaySeconds));
				}
			}
			return null;
		}
	}
}
